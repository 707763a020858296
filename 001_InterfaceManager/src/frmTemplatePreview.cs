using System;
using System.Windows.Forms;

namespace InterfaceManager
{
    public partial class frmTemplatePreview : Form
    {
        /// <summary>
        /// Constructor. Shows a template's text read-only.
        /// </summary>
        /// <param name="title">Template file path or template name</param>
        /// <param name="data">Template text</param>
        /// <param name="product">Product name</param>
        public frmTemplatePreview(string title, string data, string product)
        {
            InitializeComponent();

            if (!String.IsNullOrEmpty(product))
            {
                Text = string.Format("{0}: {1}", product, title);
            }
            else
            {
                Text = title;
            }
            tbTemplate.Text = data;
            tbTemplate.Select(0, 0);
        }

        /// <summary>
        /// Close Form event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
