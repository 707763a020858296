using System;
using System.Windows.Forms;

namespace InterfaceManager
{
    public partial class frmMain : Form
    {
        string _product = string.Empty;
        string _templatePath; // Custom template folder. Set via command line

        /// <summary>
        /// Constructor. Main form: Print Manager address and port, and the screens to open.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            _templatePath = string.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="templatePath">Custom host template folder, set via command line</param>
        public frmMain(string templatePath)
        {
            InitializeComponent();
            _templatePath = templatePath;
        }

        private void btnTemplates_Click(object sender, EventArgs e)
        {
            ShowScreens(NEXT_FORM_STATE.TEMPLSTORE);
        }

        private void btnImages_Click(object sender, EventArgs e)
        {
            ShowScreens(NEXT_FORM_STATE.IMGSTORE);
        }

        private void btnTestPrint_Click(object sender, EventArgs e)
        {
            ShowScreens(NEXT_FORM_STATE.TEMPLPRINT);
        }

        private void btnQueues_Click(object sender, EventArgs e)
        {
            ShowScreens(NEXT_FORM_STATE.QUEUES);
        }

        private void btnPrinters_Click(object sender, EventArgs e)
        {
            ShowScreens(NEXT_FORM_STATE.PRINTERS);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the chosen screen, then each screen the closed one names in nextForm, until one
        /// leads back to this form.
        /// </summary>
        /// <param name="state">First screen to open</param>
        private void ShowScreens(NEXT_FORM_STATE state)
        {
            Form screen = null;
            int port;

            try
            {
                string ipAddr = tbIPAddr.Text.Trim();
                if (string.IsNullOrEmpty(ipAddr))
                {
                    tbIPAddr.Focus();
                    throw new ArgumentException("Print Manager IP Address has not been entered");
                }
                if (!int.TryParse(tbPort.Text.Trim(), out port) || port <= 0)
                {
                    tbPort.Focus();
                    throw new ArgumentException("Invalid Print Manager Port");
                }

                Hide();
                while (true)
                {
                    switch (state)
                    {
                        case NEXT_FORM_STATE.TEMPLSTORE:
                            screen = new frmTemplateStore(ipAddr, port, _product, _templatePath);
                            break;
                        case NEXT_FORM_STATE.IMGSTORE:
                            screen = new frmImageStore(ipAddr, port, _product);
                            break;
                        case NEXT_FORM_STATE.TEMPLPRINT:
                            screen = new frmTemplatePrint(ipAddr, port, _product);
                            break;
                        case NEXT_FORM_STATE.QUEUES:
                            screen = new frmQueues(ipAddr, port, _product, false);
                            break;
                        case NEXT_FORM_STATE.PRINTERS:
                            screen = new frmPrinters(ipAddr, port, _product, false);
                            break;
                        default:
                            return;
                    }

                    // A screen closed by an error path does not write nextForm, so it leads back
                    // here.
                    Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
                    screen.ShowDialog();
                    screen.Dispose();
                    screen = null;
                    state = (NEXT_FORM_STATE)Properties.Settings.Default.nextForm;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager");
            }
            finally
            {
                if (screen != null)
                {
                    screen.Dispose();
                }
                if (!IsDisposed)
                {
                    Show();
                }
            }
        }
    }
}
