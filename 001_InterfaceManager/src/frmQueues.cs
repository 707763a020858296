/*
 * Shows the queues of a print manager reached at a stored address and port, and the settings of
 * the queue picked in a combo box. The constructor only stores the address and port and may set
 * the title. On load the queue list is fetched once to fill the combo, and the first entry is
 * selected. Each selection change fetches the list again and fills the detail labels from the
 * entry whose name matches. Any failure in either fetch shows the message and closes the form.
 */
using System;
using System.Windows.Forms;
using PMInterface;

namespace InterfaceManager
{
    public partial class frmQueues : Form
    {
        /// <summary>
        /// Set once in the constructor. Each call to `PMInterface.PrintMgr.Interface` opens with
        /// these values.
        /// </summary>
        private int _port = 0;
        private string _ipAddr = string.Empty;
        
        public frmQueues(string ipAddr, int port, string product, bool configXML)
        {
            InitializeComponent();

            // The title changes only when `configXML` is true; otherwise the designer title stays.
            // For example, product "X" gives "X: Print Manager Queues".
            if (configXML)
            {
                if (string.IsNullOrEmpty(product))
                {
                    this.Text = "Print Manager Queues";
                }
                else
                {
                    this.Text = "" + product + ": Print Manager Queues";
                }
            }

            _ipAddr = ipAddr;
            _port = port;

        
        }

        private void frmQueues_Load(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface interf = null;
            QUEUE_DETAIL[] qd = null;

            try
            {
                interf = new PMInterface.PrintMgr.Interface(_ipAddr, _port);

                // `RequestQueues` fills `qd` through `ref` and returns the count. The loop goes by
                // that count, not by `qd.Length`.
                int iQueues = interf.RequestQueues(ref qd);

                for (int x = 0; x < iQueues; x++)
                {
                    cboQueues.Items.Add(qd[x].queueName);
                }

                // With no queues, index 0 is out of range and the throw lands in the catch, which
                // closes the form. Moving from -1 to 0 also raises `SelectedIndexChanged`, so the
                // details are fetched here and again by the direct call below.
                cboQueues.SelectedIndex = 0;
                LabelClear();
                cboQueues_SelectedIndexChanged(this, new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager");
                this.Close();
            }
            finally
            {
                interf = null;
                qd = null;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Stores `MAIN` as the next form state and saves it before closing. The error paths
            // close the form without touching this setting.
            InterfaceManager.Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
            InterfaceManager.Properties.Settings.Default.Save();

            this.Close();
        }

        private void cboQueues_SelectedIndexChanged(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface interf = null;
            QUEUE_DETAIL[] qd = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Clearing first means a name with no match leaves only the label prefixes, not
                // values from the previous queue.
                LabelClear();

                interf = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                // The list is fetched again on every selection rather than reused from load. The
                // first entry whose name equals the combo text wins, because of the break.
                int iQueues = interf.RequestQueues(ref qd);

                for (int x = 0; x < iQueues; x++)
                {
                    if (qd[x].queueName == cboQueues.Text)
                    {
                        lblContact.Text = string.Format("Contact: {0}", qd[x].contact);
                        lblContactless.Text = string.Format("Contactless: {0}", qd[x].contactless);
                        lblFilm.Text = string.Format("Film: {0}", qd[x].film);
                        lblLaminateBottom.Text = string.Format("Laminate Bot: {0}", qd[x].laminateBot);
                        lblLaminateTop.Text = string.Format("Laminate Top: {0}", qd[x].laminateTop);
                        lblMag.Text = string.Format("Mag: {0}", qd[x].mag);
                        lblMagEncodingType.Text = string.Format("Mag Enc Type: {0}", qd[x].magEncodingType);
                        lblModel.Text = string.Format("Model: {0}", qd[x].model);
                        lblPort.Text = string.Format("Port: {0}", qd[x].port);
                        lblRibbonDescr.Text = string.Format("Ribbon Descr: {0}", qd[x].ribbonDescr);
                        lblSequence.Text = string.Format("Sequence: {0}", qd[x].sequence);
                        lblSides.Text = string.Format("Sides: {0}", qd[x].sides);
                        lblURL.Text = string.Format("URL: {0}", qd[x].url);


                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager");
                this.Close();
            }
            finally
            {
                interf = null;
                qd = null;
                Cursor.Current = Cursors.Default;
            }
        }

        private void cboQueues_TextUpdate(object sender, EventArgs e)
        {
            try
            {
                bool bFound = false;

                // The typed text must equal a stored queue name exactly and case-sensitively. For
                // example, typing "Q" while the name is "Queue1" finds no match, and the text is
                // wiped on that keystroke.
                for (int x = 0; x < cboQueues.Items.Count; x++)
                {
                    if (object.Equals(cboQueues.Text, cboQueues.Items[x]))
                    {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    // These cleared labels keep a trailing space after the colon, unlike the text
                    // set by `LabelClear`.
                    cboQueues.Text = string.Empty;
                    lblContact.Text = "Contact: ";
                    lblContactless.Text = "Contactless: ";
                    lblFilm.Text = "Film: ";
                    lblLaminateBottom.Text = "Laminate Bot: ";
                    lblLaminateTop.Text = "Laminate Top: ";
                    lblMag.Text = "Mag: ";
                    lblMagEncodingType.Text = "Mag Enc Type: ";
                    lblModel.Text = "Model: ";
                    lblPort.Text = "Port: ";
                    lblRibbonDescr.Text = "Ribbon Descr: ";
                    lblSequence.Text = "Sequence: ";
                    lblSides.Text = "Sides: ";
                    lblURL.Text = "URL: ";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets each label to its prefix with no value; called before each lookup so stale details
        /// never remain.
        /// </summary>
        private void LabelClear()
        {
            lblContact.Text = "Contact:";
            lblContactless.Text = "Contactless:";
            lblFilm.Text = "Film:";
            lblLaminateBottom.Text = "Laminate Bottom:";
            lblLaminateTop.Text = "Laminate Top:";
            lblMag.Text = "Mag:";
            lblMagEncodingType.Text = "Mag Enc Type:";
            lblModel.Text = "Model:";
            lblPort.Text = "Port:";
            lblRibbonDescr.Text = "Ribbon Descr:";
            lblSequence.Text = "Sequence:";
            lblSides.Text = "Sides:";
            lblURL.Text = "URL:";
        }
    }
}
