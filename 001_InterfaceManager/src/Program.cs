/*
 * Starts the application on a frmMain form, passing only the first command-line argument when one
 * is given, and shows the message of any exception thrown.
 */
using System;
using System.Windows.Forms;

namespace InterfaceManager {

    static class Program {
        [STAThread]
        static void Main(string[] args) {
            try {
                Application.EnableVisualStyles();
                // This must run before any window is created, so it comes before the form.
                Application.SetCompatibleTextRenderingDefault(false);
                if(args.Length == 0) {
                    Application.Run(new frmMain());
                } else {
                    Application.Run(new frmMain(args[0]));
                }
            } catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
