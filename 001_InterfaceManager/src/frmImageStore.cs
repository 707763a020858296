using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace InterfaceManager
{
    public partial class frmImageStore : Form
    {
        int _port;
        string _ipAddr;
        string _product;

        /// <summary>
        /// Constructor. Defines a form for storing images in Print Manager.
        /// </summary>
        /// <param name="ipAddr">Print Manager IP address</param>
        /// <param name="port">Print Manager Port number</param>
        /// <param name="product">Product name</param>
        public frmImageStore(string ipAddr, int port, string product)
        {
            InitializeComponent();
            _product = product;

            lstPMImage.Columns.Add(String.Empty, lstPMImage.Width, HorizontalAlignment.Left);
            lstPMImage.Alignment = ListViewAlignment.Left;

            if (!String.IsNullOrEmpty(_product))
            {
                Text = string.Format("{0}: Print Manager Stored Images", product);
            }
            _ipAddr = ipAddr;
            _port = port;
        }

        /// <summary>
        /// Load Form event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void frmImageStore_Load(object sender, EventArgs e)
        {
            lblProgressSet("", Color.Navy);
            lstPMImageInit();
        }

        /// <summary>
        /// Close Form event handler. Closure moves to main form.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
            Properties.Settings.Default.Save();
            Close();
        }

        /// <summary>
        /// Button Store click event handler. Stores the image file chosen by the user.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnStore_Click(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            string filename = string.Empty;

            try
            {
                if (ofdImage.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                filename = ofdImage.FileName;

                Cursor.Current = Cursors.WaitCursor;
                lblProgressSet("Store: " + filename, Color.Navy);

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                PMInterface.RESPONSE er = pmInterface.StoreImageByFilename(filename);
                if (er.errCode != "0")
                {
                    MessageBox.Show(er.detail, "Store Image failed");
                    lblProgressSet("Store Failed: " + filename, Color.DarkRed);
                    return;
                }

                lstPMImageInit();
                lstPMImageSelectThisItem(Path.GetFileNameWithoutExtension(filename));
                lblProgressSet("Successful Store: " + Path.GetFileNameWithoutExtension(filename), Color.Navy);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Store Image");
                lblProgressSet("Store Failed: " + filename, Color.DarkRed);
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Button Delete click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            string imageName = GetImageName();

            try
            {
                if (string.IsNullOrEmpty(imageName))
                {
                    lstPMImage.Focus();
                    MessageBox.Show("Image not selected");
                    return;
                }

                if (MessageBox.Show("Are you sure you want to delete [" + imageName + "]?",
                    "Image Delete", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;
                lblProgressSet("Deleting: " + imageName, Color.Navy);
                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                PMInterface.RESPONSE er = pmInterface.DeleteImage(imageName);
                if (er.errCode != "0")
                {
                    throw new System.ArgumentException(er.detail);
                }

                picImage.Image = null;
                lstPMImageInit();
                lblProgressSet("Deleted: " + imageName, Color.Navy);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Delete Image");
                lblProgressSet("Delete Failed: " + imageName, Color.DarkRed);
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Button Preview click event handler. Shows the stored image.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnPreview_Click(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                string imageName = GetImageName();
                if (string.IsNullOrEmpty(imageName))
                {
                    MessageBox.Show("Image not selected");
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;
                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                byte[] data = pmInterface.RequestImageData(imageName);

                picImage.Image = Image.FromStream(new MemoryStream(data));
                lblProgressSet("Preview: " + imageName, Color.Navy);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Preview Image");
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Set buttons enabled properties for lstPM
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstPMImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnPreview.Enabled = btnDelete.Enabled = (lstPMImage.SelectedIndices.Count > 0);
        }

        /// <summary>
        /// Initializes PM list control.
        /// </summary>
        private void lstPMImageInit()
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                lstPMImage.Items.Clear();
                ArrayList names = new ArrayList();

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                int i = pmInterface.RequestImageList(out names);
                for (int k = 0; k < i; k++)
                {
                    lstPMImage.Items.Add(names[k].ToString());
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager: Image");
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
            }
        }

        /// <summary>
        /// Select this image
        /// </summary>
        /// <param name="imageName">Image Name.</param>
        private void lstPMImageSelectThisItem(string imageName)
        {
            for (int i = 0; i < lstPMImage.Items.Count; i++)
            {
                if (imageName == lstPMImage.Items[i].Text)
                {
                    lstPMImage.Items[i].Selected = true;
                    lstPMImage.FocusedItem = lstPMImage.Items[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Get selected Image name.
        /// </summary>
        /// <returns>image name, or empty if not available</returns>
        private string GetImageName()
        {
            if (lstPMImage.SelectedItems.Count == 0)
            {
                return "";
            }
            return lstPMImage.SelectedItems[0].Text;
        }

        /// <summary>
        /// Sets Progress Label
        /// </summary>
        /// <param name="text">Progress Label text</param>
        /// <param name="color">Progress Label color</param>
        private void lblProgressSet(string text, Color color)
        {
            lblProgress.Text = text;
            lblProgress.ForeColor = color;
            lblProgress.Refresh();
        }
    }
}
