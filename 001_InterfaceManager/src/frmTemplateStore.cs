using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace InterfaceManager
{
    public partial class frmTemplateStore : Form
    {
        private DialogResult _dlg = DialogResult.Cancel;
        /// <summary>
        /// Keyed by a 0-based sequence number, filled by the drop handler and consumed by the drag
        /// handler.
        /// </summary>
        Dictionary<int, string> _foundDragTemplates = new Dictionary<int, string>();
        Dictionary<int, string> _notFoundDragTemplates = new Dictionary<int, string>();
        Dictionary<int, string> _templatesToSelectInLstPM = new Dictionary<int, string>();
        bool _drag;
        int _port;
        string _ipAddr;
        string _product;
        string _templatePath; // Custom template folder. Set via command line
        string _qName;

        /// <summary>
        /// Constructor. Defines a form for storing templates in Print Manager.
        /// </summary>
        /// <param name="ipAddr">Printer IP address</param>
        /// <param name="port">Printer Port number</param>
        /// <param name="product">Product name</param>
        /// <param name="templatePath">Host template folder path</param>
        public frmTemplateStore(string ipAddr, int port, string product, string templatePath)
        {
            InitializeComponent();
            _product = product;

            // In Details view items show only inside columns, so each list gets one headerless
            // column the width of the list.
            lstHostTemplate.Columns.Add(String.Empty, lstHostTemplate.Width, HorizontalAlignment.Left);
            lstPMTemplate.Columns.Add(String.Empty, lstPMTemplate.Width, HorizontalAlignment.Left);
            lstHostTemplate.Alignment = ListViewAlignment.Left;
            lstPMTemplate.Alignment = ListViewAlignment.Left;

            if (!String.IsNullOrEmpty(_product))
            {
                Text = string.Format("{0}: Print Manager Stored Templates", product);
                // Comparison ignores case. The title set here is replaced once a queue is
                // selected.
                if (_product.ToLower() == "cardstudio")
                {
                    btnClose.Text = "Exit";
                }
            }
            _ipAddr = ipAddr;
            _port = port;
            _templatePath = templatePath;
        }

        /// <summary>
        /// Load Form event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void frmTemplateStore_Load(object sender, System.EventArgs e)
        {
            try
            {
                lblProgressSet("", Color.Navy);
                Cursor.Current = Cursors.WaitCursor;
                tbTemplateDirectory.Text = "";

                // Check for custom command line template folder
                if (!String.IsNullOrEmpty(_templatePath))
                {
                    tbTemplateDirectory.Text = _templatePath;
                }
                else if (Properties.Settings.Default.templatePath.Length != 0 
                    && Directory.Exists(Properties.Settings.Default.templatePath))
                {
                    tbTemplateDirectory.Text = Properties.Settings.Default.templatePath;
                }
                // Host list first, then Print Manager list, then queues. An exception from the
                // host list or the queue list skips any step after it and is shown by the catch
                // below. The Print Manager list reports its own errors.
                lstHostTemplateInit();
                lstPMTemplateInit();
                cboQueueInit();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Store Load");
            }
            finally { Cursor.Current = Cursors.Default; }
        }

        /// <summary>
        /// Online Help Click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void onlineHelp_Click(object sender, EventArgs e)
        {
            ActivateOnlineHelp();
        }

        /// <summary>
        /// BrowseDirectory Click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnBrowseDirectory_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog opens at the folder currently in the text box.
                fldTemplateDirectory.SelectedPath = tbTemplateDirectory.Text;
                if (fldTemplateDirectory.ShowDialog() == DialogResult.OK)
                {
                    tbTemplateDirectory.Text = fldTemplateDirectory.SelectedPath;
                    lstHostTemplateInit();
                }

                // Clear list if no directory name was selected
                if (String.IsNullOrEmpty(tbTemplateDirectory.Text))
                {
                    lstHostTemplate.Items.Clear();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Browse Directory");
            }
        }

        /// <summary>
        /// Queue_IndexChanged event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void cboQueue_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProcessQueueIndexChanged();
        }

        /// <summary>
        /// IP Addr button click handler for IP address form
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnIPAddr_Click(object sender, EventArgs e)
        {
            // _dlg is never changed in this form, so it always closes with Cancel.
            DialogResult = _dlg;
            Close();
            Cursor.Current = Cursors.Default;
            // nextForm records which button closed the form: 1 for Close or IP Addr, 3 for Images,
            // 4 for Test Print.
            Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Close Form event handler. Closure moves to main form.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Only an existing folder replaces the saved template path, so a mistyped path is
                // never persisted.
                if (tbTemplateDirectory.Text.Length != 0 
                    && Directory.Exists(tbTemplateDirectory.Text))
                {
                    Properties.Settings.Default.templatePath = tbTemplateDirectory.Text;
                }

                // The button reads "Exit" only when the product name is "cardstudio" in any letter
                // case, as set in the constructor. In that case the whole application quits
                // instead of just this form closing.
                if (btnClose.Text == "Exit")
                {
                    DialogResult dr = MessageBox.Show("Are you sure you want to exit?",
                        "Template Manager", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        Application.Exit();
                    }
                }
                else
                {
                    DialogResult = _dlg;
                    Close();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Close");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                // The finally block runs on every path: after Exit, after a "No" answer and after
                // an error.
                Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Image Managment Button Click handler. 
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnImages_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (tbTemplateDirectory.Text.Length != 0 
                    && Directory.Exists(tbTemplateDirectory.Text))
                {
                    Properties.Settings.Default.templatePath = tbTemplateDirectory.Text;
                }
                DialogResult = _dlg;
                Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.IMGSTORE;
                Properties.Settings.Default.Save();
                Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Close");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                // Repeated in finally so the value is saved even if saving the folder path throws.
                Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.IMGSTORE;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Test Print Button Click handler. 
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnTestPrint_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The Test Print target is the focused Print Manager template, or empty when none
                // is focused.
                if (lstPMTemplate.FocusedItem != null)
                {
                    Properties.Settings.Default.Template = lstPMTemplate.FocusedItem.Text;
                }
                else
                {
                    Properties.Settings.Default.Template = string.Empty;
                }
                if (tbTemplateDirectory.Text.Length != 0 
                    && Directory.Exists(tbTemplateDirectory.Text))
                {
                    Properties.Settings.Default.templatePath = tbTemplateDirectory.Text;
                }
                DialogResult = _dlg;
                Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.TEMPLPRINT;
                Properties.Settings.Default.Save();
                Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Close");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.TEMPLPRINT;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Button Store click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnStore_Click(object sender, EventArgs e)
        {
            string filename = "";
            string templateName = "";
            int i = 0;
            bool doIt = true;

            try
            {
                if (lstHostTemplate.SelectedItems.Count == 0)
                {
                    lstHostTemplate.Focus();
                    throw new ArgumentException("Template has not been selected");
                }

                _templatesToSelectInLstPM = new Dictionary<int, string>();

                // Foreach selected template in host
                foreach (ListViewItem item in lstHostTemplate.SelectedItems)
                {
                    filename = item.Text;
                    // Host items carry the file extension, while Print Manager items do not.
                    // Matching is done on the stripped name, so "Badge.xml" matches "Badge". The
                    // comparison is exact and case-sensitive.
                    templateName = RemoveExtension(filename);
                    doIt = true;

                    Cursor.Current = Cursors.WaitCursor;
                    lblProgressSet("Store: " + filename, Color.Navy);
                    // Repaints before the blocking server calls that follow.
                    Refresh();

                    // Template to store exists on host
                    bool found = false;

                    // Search for item in PM
                    for (int k = 0; k < lstPMTemplate.Items.Count; k++)
                    {
                        if (templateName == lstPMTemplate.Items[k].Text)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == true)  // Item selected already exists in PM
                    {
                        // Overwrite question
                        if (MessageBoxYesNo("Store Templates", "Do you want to overwrite " + templateName)
                            == DialogResult.No)
                        {
                            doIt = false;
                        }
                        Refresh();
                    }

                    if (doIt == true)
                    {
                        lblProgressSet("Store: " + filename, Color.Navy);

                        // Overwriting a template
                        if (found)
                        {
                            // Overwriting is a delete followed by a store. The file is read
                            // first, so an unreadable file throws before the old template is
                            // deleted. A failure in DeleteTemplate throws into the catch below
                            // and ends the whole loop.
                            FileToStr(string.Format("{0}\\{1}", tbTemplateDirectory.Text, filename));
                            DeleteTemplate(templateName);
                        }
                        Refresh();

                        string responseMessages = StoreTemplate(tbTemplateDirectory.Text, filename);
                        // Reloading from the server clears the list and its selection, which is
                        // why the reselect call follows.
                        lstPMTemplateInit();
                        // The dictionary keeps every template stored so far in this click, keyed
                        // 0, 1, 2…. The list reload above clears all selections, so each pass
                        // reselects the whole set. For example, after storing A.xml then B.xml it
                        // holds {0:"A", 1:"B"} and both stay selected.
                        _templatesToSelectInLstPM[i] = templateName;
                        i++;
                        lstPMTemplateSelectTheseItems(_templatesToSelectInLstPM);

                        if (responseMessages == string.Empty)
                        {
                            lblProgressSet("Successful Store: " + templateName, Color.Navy);
                            lstPMTemplateSelectThisItem(templateName);
                        }
                        else
                        {
                            MessageBox.Show(responseMessages, "Store Template failed");
                        }
                        Refresh();
                    }
                }
            }
            catch
            {
                lblProgressSet("Store Failed: " + lstHostTemplate.Text, Color.DarkRed);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                _templatesToSelectInLstPM = null;
            }
        }

        /// <summary>
        /// Button Delete click event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            string DeletedPMTemplate = null;
            string Message;
            DialogResult Result;
            MessageBoxButtons messageButtons;
            string templateName = "";

            try
            {
                // A focused item alone passes this check, but the loop below walks only
                // SelectedItems, so with nothing selected it does nothing.
                if (lstPMTemplate.FocusedItem == null && lstPMTemplate.SelectedItems.Count == 0)
                {
                    lstPMTemplate.Focus();
                    MessageBox.Show("Template not selected");
                    return;
                }

                // Foreach selected template in Print Manager
                foreach (ListViewItem item in lstPMTemplate.SelectedItems)
                {
                    DeletedPMTemplate = item.Text;
                    templateName = RemoveExtension(DeletedPMTemplate);

                    // If selected template is empty
                    if (string.IsNullOrEmpty(DeletedPMTemplate))
                    {
                        MessageBox.Show("Template not selected");
                        return;
                    }

                    string title = "Template Delete";
                    Message = "Are you sure you want to delete [" + DeletedPMTemplate + "]?";
                    messageButtons = MessageBoxButtons.YesNo;
                    Result = MessageBox.Show(Message, title, messageButtons);
                    if (Result == System.Windows.Forms.DialogResult.Yes)
                    {
                        lblProgressSet("Deleting: " + DeletedPMTemplate, Color.Navy);
                        Cursor.Current = Cursors.WaitCursor;

                        DeleteTemplate(DeletedPMTemplate);
                        lstPMTemplate.Items.Remove(item);

                        lstPMTemplateInit();
                        lblProgressSet("Deleted: " + templateName, Color.Navy);
                        Refresh();
                    }
                }
            }
            catch
            {
                lblProgressSet("Delete Failed: " + DeletedPMTemplate, Color.DarkRed);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                DeletedPMTemplate = null;
                templateName = null;
            }
        }

        /// <summary>
        /// Button Preview Host clieck event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnPreviewHost_Click(object sender, EventArgs e)
        {
            frmTemplatePreview previewForm = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Are we dealing with a file on host or a printer
                string filename = GetFilename();
                if (string.IsNullOrEmpty(filename))
                {
                    MessageBox.Show("File not selected");
                    return;
                }
                
                string fullname = string.Format("{0}\\{1}", tbTemplateDirectory.Text, filename);
                string data = this.FileToStr(fullname);

                // The host preview is titled with the full file path, while the Print Manager
                // preview uses the template name.
                previewForm = new frmTemplatePreview(fullname, data, _product);
                previewForm.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Preview Host");
            }
            finally
            {
                if (previewForm != null)
                {
                    previewForm.Dispose();
                    previewForm = null;
                }
                lstHostTemplate.Focus();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Button Preview PM clieck event handler.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void btnPreviewPM_Click(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            frmTemplatePreview previewForm = null;

            try
            {
                string templateName = GetTemplateName();
                if (string.IsNullOrEmpty(templateName))
                {
                    MessageBox.Show("Template not selected");
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;
                // A new interface object is created for each request, and nothing is kept between
                // calls.
                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                string data = pmInterface.RequestTemplateData(templateName);

                previewForm = new frmTemplatePreview(templateName, data, _product);
                previewForm.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Preview Print Manager");
            }
            finally
            {
                if (previewForm != null)
                {
                    previewForm.Dispose();
                    previewForm = null;
                }
                if (pmInterface != null) { pmInterface = null; }
                lstPMTemplate.Focus();
                Cursor.Current = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Set button enabled property for lstHost
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstHostTemplate_Enter(object sender, EventArgs e)
        {
            if (lstHostTemplate.SelectedIndices.Count > 0)
            {
                btnPreviewHost.Enabled = true;
            }
            else
            {
                btnPreviewHost.Enabled = false;
            }
        }

        /// <summary>
        /// Set buttons enabled property for lstHost
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstHostTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstHostTemplate.SelectedIndices.Count > 0)
            {
                btnPreviewHost.Enabled = true;
            }
            else
            {
                btnPreviewHost.Enabled = false;
            }
        }

        /// <summary>
        /// Set buttons enabled properties for lstPM
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstPMTemplate_Enter(object sender, EventArgs e)
        {
            if (lstPMTemplate.SelectedIndices.Count > 0)
            {
                btnPreviewPM.Enabled = true;
                btnDelete.Enabled = true;
            }
            else
            {
                btnPreviewPM.Enabled = false;
                btnDelete.Enabled = true;
            }
        }

        /// <summary>
        /// Set buttons enabled properties for lstPM
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstPMTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPMTemplate.SelectedIndices.Count > 0)
            {
                btnPreviewPM.Enabled = true;
                btnDelete.Enabled = true;
            }
            else
            {
                btnPreviewPM.Enabled = false;
                btnDelete.Enabled = false;
            }
        }

        /// <summary>
        /// Processes drag over event.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Drag event args</param>
        private void lstPMTemplate_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem()"))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Processes drag enter event.
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Drag event args</param>
        private void lstPMTemplate_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem()"))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Disables delete button
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstPMTemplate_Leave(object sender, EventArgs e)
        {
            // Delete stays enabled when focus moves onto the Delete button itself, so clicking it
            // still works after the list loses focus (under Mono the button is already the
            // active control but does not hold the focus yet when Leave is raised).
            if (!btnDelete.ContainsFocus && ActiveControl != btnDelete)
            {
                btnDelete.Enabled = false;
            }
        }

        /// <summary>
        /// Selects item for drag drop
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstHostTemplate_ItemDrag(object sender, ItemDragEventArgs e)
        {
            string filename = "";
            string templateName = "";
            int i = 0;

            try
            {
                // Reset before each drag so that a drop anywhere other than the Print Manager list
                // leaves this false and nothing is stored.
                _drag = false;
                // Check if no items are selected
                if (lstHostTemplate.SelectedItems.Count == 0)
                {
                    return;
                }

                // Build new array of selected items
                int index = 0;
                ListViewItem[] selectedItems = new ListViewItem[lstHostTemplate.SelectedItems.Count];
                foreach (ListViewItem item in lstHostTemplate.SelectedItems)
                {
                    selectedItems[index] = item;
                    index++;
                }

                // Check to verify we have processed some files
                if (selectedItems.Length == 0)
                {
                    return;
                }
                
                // Select Drag or Copy
                DataObject Selected = new DataObject("System.Windows.Forms.ListViewItem()", selectedItems);
                // DoDragDrop blocks until the drop ends. A drop on the Print Manager list runs
                // lstPMTemplate_DragDrop before this call returns, and that handler fills the
                // found and not-found dictionaries and sets _drag. The actual storing therefore
                // happens below, after the call returns, and not in the drop handler.
                DoDragDrop(Selected, DragDropEffects.Copy);

                // Template was dragged onto Print Manager
                if (_drag == true)
                {
                    // Create dictionary for selecting thse templates when done
                    _templatesToSelectInLstPM = new Dictionary<int, string>();

                    // Process templates that will be overwritten (if any)
                    for (int j = 0; j < _foundDragTemplates.Count; j++)
                    {
                        // The loop relies on keys 0..Count-1 being present, as assigned by the
                        // drop handler's counters.
                        _foundDragTemplates.TryGetValue(j, out filename);
                        lblProgressSet("Store Template: " + filename, Color.Navy);
                        templateName = RemoveExtension(filename);
                        if (MessageBoxYesNo("Store Templates", "Do you want to overwrite " + templateName)
                            == DialogResult.Yes)
                        {
                            Refresh();
                            FileToStr(string.Format("{0}\\{1}", tbTemplateDirectory.Text, filename));
                            DeleteTemplate(templateName);
                            Refresh();
                            string responseMessages = StoreTemplate(tbTemplateDirectory.Text, filename);
                            lstPMTemplateInit();
                            _templatesToSelectInLstPM[i] = templateName;
                            i++;
                            lstPMTemplateSelectTheseItems(_templatesToSelectInLstPM);
                            if (responseMessages == string.Empty)
                            {
                                lblProgressSet("Successful Store: " + templateName, Color.Navy);
                            }
                            else
                            {
                                MessageBox.Show(responseMessages, "Store Template failed");
                            }
                        }
                        else
                        {
                            Refresh();
                            lblProgressSet("", Color.Navy);
                        }
                    }
                    // Both dictionaries are recreated by the drop handler at the start of every
                    // drop, so clearing them here does not affect the next drag.
                    _foundDragTemplates = null;

                    // Process templates that are not being overwritten
                    for (int j = 0; j < _notFoundDragTemplates.Count; j++)
                    {
                        _notFoundDragTemplates.TryGetValue(j, out filename);
                        templateName = RemoveExtension(filename);
                        Refresh();
                        string responseMessages = StoreTemplate(tbTemplateDirectory.Text, filename);
                        lstPMTemplateInit();
                        _templatesToSelectInLstPM[i] = templateName;
                        i++;
                        lstPMTemplateSelectTheseItems(_templatesToSelectInLstPM);
                        if (responseMessages == string.Empty)
                        {
                            lblProgressSet("Successful Store: " + templateName, Color.Navy);
                        }
                        else
                        {
                            MessageBox.Show(responseMessages, "Store Template failed");
                        }
                    }
                    _notFoundDragTemplates = null;
                }
                else // Template was copied
                {
                    // No template has been read on this path, so templateName is still empty here.
                    lblProgressSet("Read Template: " + templateName, Color.Navy);
                    lblProgressSet("", Color.Navy);
                }
            }
            catch
            {
                // After a failed drag store, the list is reloaded so it shows whatever reached the
                // server before the failure.
                if (_drag == true)
                {
                    lstPMTemplateInit(); // Template was dragged
                    lblProgressSet("Store Template Failed: " + templateName, Color.DarkRed);
                }
                else
                {
                    lblProgressSet("Read Template Failed: " + templateName, Color.DarkRed);
                }
            }
            finally
            {
                _templatesToSelectInLstPM = null;
            }
        }
        
        /// <summary>
        /// Collects the templates dropped onto the Print Manager list
        /// </summary>
        /// <param name="sender">Object that signaled the event.</param>
        /// <param name="e">Standard event arguments.</param>
        private void lstPMTemplate_DragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;

            string filename = "";
            int i;
            int foundCount = 0;
            int notFoundCount = 0;

            _foundDragTemplates = new Dictionary<int, string>();
            _notFoundDragTemplates = new Dictionary<int, string>();

            ListViewItem[] draggedTemplates = (ListViewItem[])e.Data.GetData("System.Windows.Forms.ListViewItem()");
            foreach (ListViewItem item in draggedTemplates)
            {
                filename = item.Text;
                string templateName = RemoveExtension(filename.ToString());
                bool found = false;

                // Determine if lstPMTemplate has the template
                for (i = 0; i < lstPMTemplate.Items.Count; i++)
                {
                    if (templateName == lstPMTemplate.Items[i].Text)
                    {
                        found = true;
                        break;
                    }
                }

                // Collect List of templates not found and templates found
                if (found == true)
                {
                    // Keys are consecutive from 0 in each dictionary, because the drag handler
                    // reads them back by index 0..Count-1.
                    _foundDragTemplates[foundCount] = filename;
                    foundCount++;
                }
                else //  Template not found
                {
                    _notFoundDragTemplates[notFoundCount] = filename;
                    notFoundCount++;
                }
            }
            draggedTemplates = null;
            _drag = true;  // Dragged
        }

        /// <summary>
        /// Initializes host template list control.
        /// </summary>
        private void lstHostTemplateInit()
        {
            try
            {
                try
                {
                    // A missing or empty folder leaves the current list untouched and does not
                    // throw.
                    if (tbTemplateDirectory.Text.Length > 0 
                        && Directory.Exists(tbTemplateDirectory.Text))
                    {
                        string[] filenames = GetFiles(tbTemplateDirectory.Text, "*.xml");
                        IComparer fileComparer = new FileComparer(FileComparer.COMPARE_BY.Name);
                        Array.Sort(filenames, fileComparer);

                        lstHostTemplate.Items.Clear();
                        string filename;
                        string defaultDirectory = string.Empty;
                        // The prefix is built with exactly one trailing separator so it can be cut
                        // from the full paths. For example, "C:\T" becomes "C:\T\", and
                        // "C:\T\Badge.xml" is listed as "Badge.xml".
                        string lastChar = tbTemplateDirectory.Text.Substring(tbTemplateDirectory.Text.Length - 1);
                        if (lastChar != Path.DirectorySeparatorChar.ToString())
                        {
                            defaultDirectory = tbTemplateDirectory.Text + Path.DirectorySeparatorChar;
                        }
                        else
                        {
                            defaultDirectory = tbTemplateDirectory.Text;
                        }

                        for (int i = 0; i < filenames.Length; i++)
                        {
                            filename = filenames[i];
                            filename = filename.Replace(defaultDirectory, "");
                            lstHostTemplate.Items.Add(filename);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Both layers keep only the message text, so callers see an ArgumentException
                // whose message starts with "ListView Host Init: ".
                throw new ArgumentException("ListView Host Init: " + ex.Message);
            }
        }

        /// <summary>
        /// Initializes PM list control.
        /// </summary>
        private void lstPMTemplateInit()
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                lstPMTemplate.Items.Clear();
                ArrayList names = new ArrayList();

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                // The returned count bounds the loop, so it must not exceed the number of entries
                // placed in names.
                int i = pmInterface.RequestTemplateList(out names);
                {
                    for (int k = 0; k < i; k++)
                    {
                        lstPMTemplate.Items.Add(names[k].ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are shown here and not rethrown. Because the list was cleared first, a
                // failed request leaves it empty.
                MessageBox.Show(ex.Message, "Interface Manager: Template");
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
            }
        }

        /// <summary>
        /// Select these templates
        /// </summary>
        /// <param name="images">Dictionary containing templateNames.</param>
        private void lstPMTemplateSelectTheseItems(Dictionary<int, string> images)
        {
            String PMTemplate;
            try
            {
                // Focusing the list raises its Enter handler, which updates the Preview and Delete
                // buttons before items are selected.
                lstPMTemplate.Focus();

                // Keys are read as 0..Count-1. For each name only the first matching item is
                // selected, and names not in the list are ignored.
                for (int j = 0; j < images.Count; j++)
                {
                    images.TryGetValue(j, out PMTemplate);
                    for (int i = 0; i < lstPMTemplate.Items.Count; i++)
                    {
                        if (PMTemplate == lstPMTemplate.Items[i].Text)
                        {
                            lstPMTemplate.Items[i].Selected = true;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager: Template");
            }
            finally
            {
                PMTemplate = null;
            }
        }

        /// <summary>
        /// Select this template
        /// </summary>
        /// <param name="templateName">Template Name.</param>
        private void lstPMTemplateSelectThisItem(string templateName)
        {
            for (int i = 0; i < lstPMTemplate.Items.Count; i++)
            {
                if (templateName == lstPMTemplate.Items[i].Text)
                {
                    // This moves the focus rectangle only and leaves the selection unchanged.
                    lstPMTemplate.FocusedItem = lstPMTemplate.Items[i];
                    return;
                }
            }
        }

        #region Image Methods
        /// <summary>
        /// Deletes a template from Print Manager.
        /// </summary>
        /// <param name="templateName">Name of template to delete</param>
        private void DeleteTemplate(string templateName)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                // An empty name shows a message and returns without throwing, so callers carry on
                // as if the delete had happened.
                if (string.IsNullOrEmpty(templateName))
                {
                    MessageBox.Show("Template not selected");
                    return;
                }
                templateName = RemoveExtension(templateName);

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                PMInterface.RESPONSE er = pmInterface.DeleteTemplate(templateName);
                // Any errCode other than "0" is turned into an exception carrying the server's
                // detail text.
                if (er.errCode != "0")
                {
                    throw new System.ArgumentException(er.detail);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
            }
        }

        /// <summary>
        /// Move contents of file to String.
        /// </summary>
        /// <param name="filename">The path of the file to load</param>
        /// <returns>String</returns>
        public String FileToStr(String filename)
        {
            string text = "";
            StreamReader f = null;
            try
            {
                // A read failure throws, so no preview or store goes ahead with empty data.
                f = new StreamReader(filename);
                text = f.ReadToEnd();
                f.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                f = null;
            }
            return text;
        }

        /// <summary>
        /// Get files function with pipe seperator
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <param name="searchPattern">File extention(s)</param>
        public static String[] GetFiles(String path, String searchPattern)
        {
            // Several patterns can be joined with '|'. For example, "*.xml|*.txt" runs two
            // searches of the top folder only. The results are concatenated, so a file matching
            // two patterns appears twice.
            String[] Extensions = searchPattern.Split('|');
            List<String> files = new List<String>();
            foreach (String extension in Extensions)
                files.AddRange(Directory.GetFiles(path, extension, SearchOption.TopDirectoryOnly));
            files.Sort();
            return files.ToArray();
        }

        /// <summary>
        /// Get selected file name.
        /// </summary>
        /// <returns>file name, or empty if not available</returns>
        private string GetFilename()
        {
            try
            {
                // With no focused item this throws, and the catch turns that into an empty string.
                return lstHostTemplate.FocusedItem.Text;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Get selected Template name.
        /// </summary>
        /// <returns>file name, or empty if not available</returns>
        private string GetTemplateName()
        {
            try
            {
                return lstPMTemplate.FocusedItem.Text;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Message Box Yes/No dialog box
        /// </summary>
        /// <param name="caption">Dialog box title</param>
        /// <param name="message">Dialog box message</param>
        private DialogResult MessageBoxYesNo(string caption, string message)
        {
            DialogResult dlgResult = DialogResult.No;
            
            try
            {
                MessageBoxButtons messageButtons = MessageBoxButtons.YesNo;
                dlgResult = MessageBox.Show(message, caption, messageButtons);
            }
            catch
            {
                // A failed dialog counts as "No", so the overwrite is skipped.
                dlgResult = DialogResult.No;
            }
            return dlgResult;
        }

        /// <summary>
        /// Remove extension.
        /// </summary>
        /// <param name="str">Filename with extension</param>
        /// <returns>Filename without extension</returns>
        public string RemoveExtension(string str)
        {
            string name = str;
            try
            {
                // This also drops any directory part, and only the last extension is removed:
                // "Badge.v2.xml" gives "Badge.v2". A name with no extension comes back unchanged,
                // and if GetFileNameWithoutExtension throws, the input is returned unchanged.
                name = Path.GetFileNameWithoutExtension(str);
            }
            catch
            {
                name = str;
            }
            return name;
        }

        /// <summary>
        /// Stores a host template file in Print Manager.
        /// </summary>
        /// <param name="path">Host template folder path</param>
        /// <param name="filename">Template file name</param>
        /// <returns>Error detail, or empty on success</returns>
        private string StoreTemplate(string path, string filename)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            string templateDataBuffer = null;
            string responseMessages = string.Empty;;

            try
            {
                // Strip off the last "\" if present
                string fullname = string.Empty;
                // An empty path makes Substring(-1) throw, which ends up as the wrapped exception
                // below. The join uses exactly one backslash: "C:\T\" + "A.xml" and "C:\T" +
                // "A.xml" both give "C:\T\A.xml".
                string lastChar = path.Substring(path.Length - 1);
                if (lastChar == "\\")
                {
                    fullname = path + filename;
                }
                else
                {
                    fullname = string.Format("{0}\\{1}", path, filename);
                }

                // Store 
                templateDataBuffer = FileToStr(fullname);
                string templateName = RemoveExtension(filename);
                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                PMInterface.RESPONSE er = pmInterface.StoreTemplate(templateName, templateDataBuffer);
                // Unlike DeleteTemplate, a server error here is returned as text rather than
                // thrown. An errCode of "0" means success and an empty string is returned.
                if (er.errCode != "0")
                {
                    responseMessages = er.detail;
                }
            }
            catch (System.Exception ex)
            {
                // Every failure, whatever its type, reaches callers as an ArgumentNullException
                // whose message starts with "StoreTemplates: ".
                throw new System.ArgumentNullException("StoreTemplates: " + ex.Message);
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                templateDataBuffer = null;
            }
            return responseMessages;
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
            // All server calls run on the UI thread. Refreshing the label forces it to repaint
            // before the next blocking call.
            lblProgress.Refresh();
        }

        /// <summary>
        /// Initializes Queue list control
        /// </summary>
        private void cboQueueInit()
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            PMInterface.QUEUE_DETAIL[] QueueArray = null;
            int ret = 0;

            try
            {
                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                // The returned count bounds the loop. Exceptions propagate to the Load handler,
                // which shows them under "Store Load".
                ret = pmInterface.RequestQueues(ref QueueArray);

                // Clear queue combo box
                cboQueue.Items.Clear();

                // Repopulate queue combo box
                for (int i = 0; i < ret; i++)
                {
                    cboQueue.Items.Add(QueueArray[i].queueName);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
            }
        }

        /// <summary>
        /// Processes Queue combo selection changed
        /// </summary>
        private void ProcessQueueIndexChanged()
        {
            // Get the Selected queue Single = false and detail = 1
            int ret;
            PMInterface.QUEUE_DETAIL[] QueueArray = new PMInterface.QUEUE_DETAIL[1];
            PMInterface.PrintMgr.Interface pmInterface = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (string.IsNullOrEmpty(cboQueue.Text))
                {
                    throw new ArgumentException("No Queue selected");
                }

                pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);
                ret = pmInterface.RequestQueues(ref QueueArray);

                // Search the queues for the one selected.
                _qName = string.Empty;
                // _port is zeroed and used as the not-found marker. On a match it is replaced by
                // the queue's own port, so every later server call in this form connects on the
                // selected queue's port instead of the port passed to the constructor. A queue
                // reporting port 0 is treated as not found.
                _port = 0;
                for (int i = 0; i < ret; i++)
                {
                    if (cboQueue.Text == QueueArray[i].queueName)
                    {
                        _qName = QueueArray[i].queueName;
                        _port = QueueArray[i].port;
                        break;
                    }
                }
                if (_port == 0)
                {
                    throw new ArgumentException("Queue not found");
                }

                // Set title
                if (!String.IsNullOrEmpty(_product))
                {
                    this.Text = string.Format("{0}: Template Store: Queue: {1}", _product, _qName);
                }
                else
                {
                    this.Text = string.Format("{0}: Template Store: Queue: {1}", "InterfaceManager", _qName);
                }
                // The chosen queue name is saved to the settings immediately.
                Properties.Settings.Default.Queue = _qName;
                Properties.Settings.Default.Save();
                Cursor.Current = Cursors.Default;
                // The Store button starts disabled and is enabled only after a queue lookup
                // succeeds.
                btnStore.Enabled = (cboQueue.SelectedIndex >= 0) ? true : false;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Queue Selection Error: " + ex.Message);
            }
            finally
            {
                if (pmInterface != null) { pmInterface = null; }
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        /// <summary>
        /// Activates online help.
        /// </summary>
        private void ActivateOnlineHelp()
        {
            try
            {
                // The help file is resolved relative to the application's start-up folder.
                string chmPath = Path.Combine(Application.StartupPath, "Manual\\help.chm");
                Help.ShowHelp(this, chmPath, HelpNavigator.Topic, null);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Online Help Error");
            }
        }

    }
}
