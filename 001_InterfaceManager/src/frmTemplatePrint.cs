using System;
using System.Windows.Forms;

namespace InterfaceManager
{
    public partial class frmTemplatePrint : Form
    {
        int _port;
        string _ipAddr;
        string _product;
        string _templateName;
        string _qName;
        string _actionID = string.Empty;
        PMInterface.TEMPLATE_DETAIL[] _detail = null;

        /// <summary>
        /// Constructor. Defines a form for a test print of the template chosen in the template
        /// store, on the queue chosen there.
        /// </summary>
        /// <param name="ipAddr">Print Manager IP address</param>
        /// <param name="port">Print Manager Port number</param>
        /// <param name="product">Product name</param>
        public frmTemplatePrint(string ipAddr, int port, string product)
        {
            InitializeComponent();
            _product = product;
            _ipAddr = ipAddr;
            _port = port;
            _templateName = Properties.Settings.Default.Template;
            _qName = Properties.Settings.Default.Queue;
        }

        /// <summary>
        /// Load Form event handler. Lists the template's fields for the user to fill.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void frmTemplatePrint_Load(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (string.IsNullOrEmpty(_templateName))
                {
                    throw new ArgumentException("Template not selected");
                }
                QueuePortSet();

                Text = string.Format("{0}: Test Print: Queue: {1}",
                    String.IsNullOrEmpty(_product) ? "InterfaceManager" : _product, _qName);
                lblTemplate.Text = "Template: " + _templateName;

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                string data = pmInterface.RequestTemplateData(_templateName);
                int count = pmInterface.BuildTemplateDetailList(data, ref _detail);
                if (count == 0)
                {
                    // An unknown template comes back as the Print Manager's error reply.
                    string detail = pmInterface.GetTemplateTagText(data, "zxpf_resp/detail");
                    throw new ArgumentException(String.IsNullOrEmpty(detail) ? "No Template Data" : detail);
                }

                for (int i = 0; i < count; i++)
                {
                    dgvFields.Rows.Add(_detail[i].field, _detail[i].data);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Test Print Load");
                Close();
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Button Submit click event handler. Builds the data document from the fields and submits
        /// it to the queue.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                dgvFields.EndEdit();
                for (int i = 0; i < _detail.Length; i++)
                {
                    _detail[i].data = Convert.ToString(dgvFields.Rows[i].Cells[1].Value);
                }

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                string dataDoc = pmInterface.BuildDataDocument(_templateName, false, PMInterface.DATA_FORMAT.XML, _detail);
                PMInterface.RESPONSE er = pmInterface.SubmitDataDocument(dataDoc, PMInterface.DATA_FORMAT.XML);
                if (er.errCode != "0")
                {
                    throw new ArgumentException(er.detail);
                }

                _actionID = er.actionID;
                lblActionID.Text = "Action ID: " + _actionID;
                btnStatus.Enabled = true;
                JobStatusShow();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Test Print Submit");
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Button Status click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnStatus_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                JobStatusShow();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Job Status");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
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
        /// Shows the printing status of the submitted job.
        /// </summary>
        private void JobStatusShow()
        {
            PMInterface.JOB_STATUS_DETAIL jobStatus = new PMInterface.JOB_STATUS_DETAIL();
            PMInterface.PrintMgr.Interface pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);

            pmInterface.RequestJobStatus(false, _actionID, ref jobStatus);
            if (jobStatus.errorCode != 0)
            {
                lblStatus.Text = string.Format("Status: {0} Error {1}: {2}", jobStatus.printingStatus, jobStatus.errorCode, jobStatus.errorDetail);
            }
            else
            {
                lblStatus.Text = "Status: " + jobStatus.printingStatus;
            }
        }

        /// <summary>
        /// Switches to the port of the queue chosen in the template store.
        /// </summary>
        private void QueuePortSet()
        {
            PMInterface.QUEUE_DETAIL[] QueueArray = null;
            PMInterface.PrintMgr.Interface pmInterface = null;

            if (string.IsNullOrEmpty(_qName))
            {
                throw new ArgumentException("No Queue selected");
            }

            pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
            int ret = pmInterface.RequestQueues(ref QueueArray);
            for (int i = 0; i < ret; i++)
            {
                if (_qName == QueueArray[i].queueName && QueueArray[i].port != 0)
                {
                    _port = QueueArray[i].port;
                    return;
                }
            }
            throw new ArgumentException("Queue not found");
        }
    }
}
