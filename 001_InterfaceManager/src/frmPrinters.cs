/*
 * Lists the printers known to a print manager at a fixed address and port, and shows the details
 * of the one chosen in the combo box. The constructor stores the address and port, and every later
 * request uses them. On load the printer names fill the combo box, the first one is selected and
 * the detail handler runs. Each selection opens a new interface, requests the whole printer list
 * again and copies the entry whose name matches the combo text into the labels. Typing a name that
 * is not in the list blanks the text and the labels. Close stores the next form state and saves
 * the settings before the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace InterfaceManager
{
    public partial class frmPrinters : Form
    {
        #region Variables

        /// <summary>
        /// Port of the print manager, set once in the constructor and passed to each new interface.
        /// </summary>
        private int _port;
        private string _ipAddr;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// The designer title "Interface Manager: Printers" is replaced only when configXML is
        /// true. Then a null or empty product gives "Print Manager Printers", and a product "X"
        /// gives "X: Print Manager Printers".
        /// </summary>
        public frmPrinters(string ipAddr, int port, string product, bool configXML)
        {
            InitializeComponent();

            if(configXML)
            {
                if(string.IsNullOrEmpty(product))
                {
                    this.Text = "Print Manager Printers";
                }
                else
                {
                    this.Text = string.Format("{0}: Print Manager Printers", product);
                }
            }

            _ipAddr = ipAddr;
            _port = port;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Fills the combo box with printer names, then shows the first printer's details. Any
        /// exception, including one from an unreachable print manager, shows its message and closes
        /// the form.
        /// </summary>
        private void frmPrinters_Load(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            PMInterface.PRINTER_DETAIL[] printersDetail = null;

            try
            {
				// A new interface is built for each request and never kept in a field, so each
				// event connects on its own.
				pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);

                // RequestPrinters fills printersDetail through the ref argument and returns the
                // count. The loop is bounded by that count, not by the array's length.
                int count = pmInterface.RequestPrinters(ref printersDetail);

                for(int i = 0; i < count; ++i)
                {
                    cboPrinters.Items.Add(printersDetail[i].printerName);
                }

                // If no printers came back, index 0 is out of range and the exception goes to the
                // catch block, which closes the form.
                cboPrinters.SelectedIndex = 0;

                LabelClear();
                // Called directly so the labels show the first printer's details as soon as the
                // form loads.
                cboPrinters_SelectedIndexChanged(this, new EventArgs());
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Interface Manager");
                this.Close();
            }
            finally
            {
                // Only drops the local references; the finally block disposes nothing.
                pmInterface = null;
                printersDetail = null;
            }
        }

        /// <summary>
        /// Writes NEXT_FORM_STATE.MAIN into the user settings and saves them before closing, so the
        /// choice of the next form outlives this form.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            InterfaceManager.Properties.Settings.Default.nextForm = (int)NEXT_FORM_STATE.MAIN;
            InterfaceManager.Properties.Settings.Default.Save();
            this.Close();
        }

        /// <summary>
        /// The printer list is requested again on every selection instead of being cached. If no
        /// entry's name equals the combo text, the labels keep the captions set by LabelClear.
        /// </summary>
        private void cboPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            PMInterface.PrintMgr.Interface pmInterface = null;
            PMInterface.PRINTER_DETAIL[] printersDetail = null;

            // The wait cursor is put back to the default in the finally block, whether the request
            // succeeds or fails.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                LabelClear();
				pmInterface = new PMInterface.PrintMgr.Interface(_ipAddr, _port);

                int count = pmInterface.RequestPrinters(ref printersDetail);

                for(int i = 0; i < count; ++i)
                {
                    // C# string == compares ordinally and is case sensitive, so "printer1" does
                    // not match "Printer1". The break means that with duplicate names only the
                    // first entry is shown.
                    if(printersDetail[i].printerName == cboPrinters.Text)
                    {
                        this.lblAlarm.Text = "Alarm: " + printersDetail[i].alarm.ToString();
                        this.lblCardsLaminated.Text = "Cards Laminated: " + printersDetail[i].cardsLaminated.ToString();
                        this.lblCardsPrinted.Text = "Cards Printed: " + printersDetail[i].cardsPrinted.ToString();
                        this.lblContact.Text = "Contact: " + printersDetail[i].contact.ToString();
                        this.lblContactless.Text = "Contactless: " + printersDetail[i].contactless.ToString();
                        this.lblErrorValue.Text = "Error Value: " + printersDetail[i].errorValue.ToString();
                        // String fields are appended without ToString. A null field adds nothing,
                        // so the label shows only "Film: ".
                        this.lblFilm.Text = "Film: " + printersDetail[i].film;
                        this.lblFilmBottomTemp.Text = "Film Bottom Temp: " + printersDetail[i].filmBottomTemp.ToString();
                        this.lblFilmPanelsRemaining.Text = "Film Panels: " + printersDetail[i].filmPanelsRemaining.ToString();
                        this.lblFilmTopTemp.Text = "Film Top Temp: " + printersDetail[i].filmTopTemp.ToString();
                        this.lblGroupName.Text = "Group: " + printersDetail[i].groupName;
                        this.lblIPAddr.Text = "IP Address: " + printersDetail[i].ipAddr;
                        this.lblJobsActive.Text = "Jobs Active: " + printersDetail[i].jobsActive.ToString();
                        this.lblJobsComplete.Text = "Jobs Complete: " + printersDetail[i].jobsComplete.ToString();
                        this.lblJobsTotal.Text = "Jobs Total: " + printersDetail[i].jobsTotal.ToString();
                        this.lblLaminateBotPanelsRemaining.Text = "Laminate Bot Panels: " + printersDetail[i].laminateBotPanelsRemaining.ToString();
                        this.lblLaminateBottom.Text = "Laminate Bot: " + printersDetail[i].laminateBottom.ToString();
                        this.lblLaminateTop.Text = "Laminate Top: " + printersDetail[i].laminateTop.ToString();
                        this.lblLaminateTopPanelsRemaining.Text = "Laminate Top Panels: " + printersDetail[i].laminateTopPanelsRemaining.ToString();
                        this.lblMag.Text = "Mag: " + printersDetail[i].mag.ToString();
                        this.lblModel.Text = "Model: " + printersDetail[i].model;
                        this.lblOnline.Text = "Online: " + printersDetail[i].online.ToString();
                        this.lblQueueName.Text = "Queue: " + printersDetail[i].queueName;
                        this.lblRibbonDescr.Text = "Ribbon: " + printersDetail[i].ribbonDescr;
                        this.lblRibbonPanelsRemaining.Text = "Ribbon Panels: " + printersDetail[i].ribbonPanelsRemaining.ToString();
                        this.lblSerialNumber.Text = "Serial Number: " + printersDetail[i].serialNumber;
                        this.lblStatus.Text = "Status: " + printersDetail[i].status;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // A failed refresh closes the whole form, not just the detail view.
                MessageBox.Show(ex.Message, "Interface Manager");
                this.Close();
            }
            finally
            {
                pmInterface = null;
                printersDetail = null;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs on each edit the user types into the combo box. Any text that is not exactly one of
        /// the items is wiped. For example, typing "Prin" when the item is "Printer1" empties the
        /// box at once.
        /// </summary>
        private void cboPrinters_TextUpdate(object sender, EventArgs e)
        {
            try
            {
                bool bTextFound = false;

                for(Int32 j = 0; j < cboPrinters.Items.Count; j++)
                {
                    // Object.Equals compares the typed string with each item object. Items were
                    // added as printer names, so a match means exact, case-sensitive equality.
                    if(Object.Equals(cboPrinters.Text, cboPrinters.Items[j]))
                    {
                        bTextFound = true;
                        break;
                    }
                }

                if(!bTextFound)
                {
                    // Clearing the text does not change SelectedIndex, so the detail handler is
                    // not called here.
                    cboPrinters.Text = string.Empty;

                    // These captions keep a trailing space and use the short wording of the detail
                    // handler, not the captions set by LabelClear.
                    this.lblAlarm.Text = "Alarm: ";
                    this.lblCardsLaminated.Text = "Cards Laminated: ";
                    this.lblCardsPrinted.Text = "Cards Printed: ";
                    this.lblContact.Text = "Contact: ";
                    this.lblContactless.Text = "Contactless: ";
                    this.lblErrorValue.Text = "Error Value: ";
                    this.lblFilm.Text = "Film: ";
                    this.lblFilmBottomTemp.Text = "Film Bottom Temp: ";
                    this.lblFilmPanelsRemaining.Text = "Film Panels: ";
                    this.lblFilmTopTemp.Text = "Film Top Temp: ";
                    this.lblGroupName.Text = "Group: ";
                    this.lblIPAddr.Text = "IP Address: ";
                    this.lblJobsActive.Text = "Jobs Active: ";
                    this.lblJobsComplete.Text = "Jobs Complete: ";
                    this.lblJobsTotal.Text = "Jobs Total: ";
                    this.lblLaminateBotPanelsRemaining.Text = "Laminate Bot Panels: ";
                    this.lblLaminateBottom.Text = "Laminate Bot: ";
                    this.lblLaminateTop.Text = "Laminate Top: ";
                    this.lblLaminateTopPanelsRemaining.Text = "Laminate Top Panels: ";
                    this.lblMag.Text = "Mag: ";
                    this.lblModel.Text = "Model: ";
                    this.lblOnline.Text = "Online: ";
                    this.lblQueueName.Text = "Queue: ";
                    this.lblRibbonDescr.Text = "Ribbon: ";
                    this.lblRibbonPanelsRemaining.Text = "Ribbon Panels: ";
                    this.lblSerialNumber.Text = "Serial Number: ";
                    this.lblStatus.Text = "Status: ";
                }
            }
            catch(Exception ex)
            {
                // Unlike the other handlers, a failure here shows a message without a caption and
                // leaves the form open.
                MessageBox.Show(ex.Message);
            }
        }

        #endregion Methods

        /// <summary>
        /// Resets the detail labels to bare captions before new details are filled in. It is called
        /// on load and at the start of each selection change.
        /// </summary>
        private void LabelClear()
        {
            this.lblAlarm.Text = "Alarm:";
            this.lblCardsLaminated.Text = "Cards Laminated:";
            this.lblCardsPrinted.Text = "Cards Printed:";
            this.lblContact.Text = "Contact:";
            this.lblContactless.Text = "Contactless:";
            this.lblErrorValue.Text = "Error Value:";
            this.lblFilm.Text = "Film:";
            // The captions here differ from the prefixes written by the detail handler, such as
            // "Film Bot Temp:" here and "Film Bottom Temp: " there.
            this.lblFilmBottomTemp.Text = "Film Bot Temp:";
            this.lblFilmPanelsRemaining.Text = "Film Panels Remaining:";
            this.lblFilmTopTemp.Text = "Film Top Temp:";
            this.lblGroupName.Text = "Group Name:";
            this.lblIPAddr.Text = "IP Address:";
            this.lblJobsActive.Text = "Jobs Active:";
            this.lblJobsComplete.Text = "Jobs Complete:";
            this.lblJobsTotal.Text = "Jobs Total:";
            this.lblLaminateBotPanelsRemaining.Text = "Laminate Bot Panels Remaining:";
            this.lblLaminateBottom.Text = "Laminate Bottom:";
            this.lblLaminateTop.Text = "Laminate Top:";
            this.lblLaminateTopPanelsRemaining.Text = "Laminate Top Panels Remaining:";
            this.lblMag.Text = "Mag:";
            this.lblModel.Text = "Model:";
            this.lblOnline.Text = "Online:";
            this.lblQueueName.Text = "Queue Name:";
            this.lblRibbonDescr.Text = "Ribbon Description:";
            this.lblRibbonPanelsRemaining.Text = "Ribbon Panels:";
            this.lblStatus.Text = "Status:";
        }
    }
}
