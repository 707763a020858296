namespace InterfaceManager
{
    partial class frmPrinters
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbDetail = new System.Windows.Forms.GroupBox();
            this.lblRibbonPanelsRemaining = new System.Windows.Forms.Label();
            this.lblJobsTotal = new System.Windows.Forms.Label();
            this.lblJobsComplete = new System.Windows.Forms.Label();
            this.lblJobsActive = new System.Windows.Forms.Label();
            this.lblCardsLaminated = new System.Windows.Forms.Label();
            this.lblCardsPrinted = new System.Windows.Forms.Label();
            this.lblErrorValue = new System.Windows.Forms.Label();
            this.lblAlarm = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblLaminateBotPanelsRemaining = new System.Windows.Forms.Label();
            this.lblLaminateBottom = new System.Windows.Forms.Label();
            this.lblLaminateTopPanelsRemaining = new System.Windows.Forms.Label();
            this.lblLaminateTop = new System.Windows.Forms.Label();
            this.lblFilmBottomTemp = new System.Windows.Forms.Label();
            this.lblFilmTopTemp = new System.Windows.Forms.Label();
            this.lblFilmPanelsRemaining = new System.Windows.Forms.Label();
            this.lblOnline = new System.Windows.Forms.Label();
            this.lblContactless = new System.Windows.Forms.Label();
            this.lblContact = new System.Windows.Forms.Label();
            this.lblMag = new System.Windows.Forms.Label();
            this.lblFilm = new System.Windows.Forms.Label();
            this.lblRibbonDescr = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblQueueName = new System.Windows.Forms.Label();
            this.lblGroupName = new System.Windows.Forms.Label();
            this.lblIPAddr = new System.Windows.Forms.Label();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbPrinters = new System.Windows.Forms.GroupBox();
            this.cboPrinters = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbDetail.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.gbPrinters.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDetail
            // 
            this.gbDetail.Controls.Add(this.lblRibbonPanelsRemaining);
            this.gbDetail.Controls.Add(this.lblJobsTotal);
            this.gbDetail.Controls.Add(this.lblJobsComplete);
            this.gbDetail.Controls.Add(this.lblJobsActive);
            this.gbDetail.Controls.Add(this.lblCardsLaminated);
            this.gbDetail.Controls.Add(this.lblCardsPrinted);
            this.gbDetail.Controls.Add(this.lblErrorValue);
            this.gbDetail.Controls.Add(this.lblAlarm);
            this.gbDetail.Controls.Add(this.lblStatus);
            this.gbDetail.Controls.Add(this.lblLaminateBotPanelsRemaining);
            this.gbDetail.Controls.Add(this.lblLaminateBottom);
            this.gbDetail.Controls.Add(this.lblLaminateTopPanelsRemaining);
            this.gbDetail.Controls.Add(this.lblLaminateTop);
            this.gbDetail.Controls.Add(this.lblFilmBottomTemp);
            this.gbDetail.Controls.Add(this.lblFilmTopTemp);
            this.gbDetail.Controls.Add(this.lblFilmPanelsRemaining);
            this.gbDetail.Controls.Add(this.lblOnline);
            this.gbDetail.Controls.Add(this.lblContactless);
            this.gbDetail.Controls.Add(this.lblContact);
            this.gbDetail.Controls.Add(this.lblMag);
            this.gbDetail.Controls.Add(this.lblFilm);
            this.gbDetail.Controls.Add(this.lblRibbonDescr);
            this.gbDetail.Controls.Add(this.lblModel);
            this.gbDetail.Controls.Add(this.lblSerialNumber);
            this.gbDetail.Controls.Add(this.lblQueueName);
            this.gbDetail.Controls.Add(this.lblGroupName);
            this.gbDetail.Controls.Add(this.lblIPAddr);
            this.gbDetail.Location = new System.Drawing.Point(10, 70);
            this.gbDetail.Name = "gbDetail";
            this.gbDetail.Size = new System.Drawing.Size(809, 329);
            this.gbDetail.TabIndex = 1;
            this.gbDetail.TabStop = false;
            // 
            // lblRibbonPanelsRemaining
            // 
            this.lblRibbonPanelsRemaining.AutoSize = true;
            this.lblRibbonPanelsRemaining.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRibbonPanelsRemaining.Location = new System.Drawing.Point(220, 80);
            this.lblRibbonPanelsRemaining.Name = "lblRibbonPanelsRemaining";
            this.lblRibbonPanelsRemaining.Size = new System.Drawing.Size(196, 16);
            this.lblRibbonPanelsRemaining.TabIndex = 27;
            this.lblRibbonPanelsRemaining.Text = "lblRibbonPanelsRemaining";
            // 
            // lblJobsTotal
            // 
            this.lblJobsTotal.AutoSize = true;
            this.lblJobsTotal.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblJobsTotal.Location = new System.Drawing.Point(450, 290);
            this.lblJobsTotal.Name = "lblJobsTotal";
            this.lblJobsTotal.Size = new System.Drawing.Size(93, 16);
            this.lblJobsTotal.TabIndex = 26;
            this.lblJobsTotal.Text = "lblJobsTotal";
            // 
            // lblJobsComplete
            // 
            this.lblJobsComplete.AutoSize = true;
            this.lblJobsComplete.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblJobsComplete.Location = new System.Drawing.Point(220, 290);
            this.lblJobsComplete.Name = "lblJobsComplete";
            this.lblJobsComplete.Size = new System.Drawing.Size(126, 16);
            this.lblJobsComplete.TabIndex = 25;
            this.lblJobsComplete.Text = "lblJobsComplete";
            // 
            // lblJobsActive
            // 
            this.lblJobsActive.AutoSize = true;
            this.lblJobsActive.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblJobsActive.Location = new System.Drawing.Point(10, 290);
            this.lblJobsActive.Name = "lblJobsActive";
            this.lblJobsActive.Size = new System.Drawing.Size(103, 16);
            this.lblJobsActive.TabIndex = 24;
            this.lblJobsActive.Text = "lblJobsActive";
            // 
            // lblCardsLaminated
            // 
            this.lblCardsLaminated.AutoSize = true;
            this.lblCardsLaminated.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardsLaminated.Location = new System.Drawing.Point(220, 260);
            this.lblCardsLaminated.Name = "lblCardsLaminated";
            this.lblCardsLaminated.Size = new System.Drawing.Size(138, 16);
            this.lblCardsLaminated.TabIndex = 23;
            this.lblCardsLaminated.Text = "lblCardsLaminated";
            // 
            // lblCardsPrinted
            // 
            this.lblCardsPrinted.AutoSize = true;
            this.lblCardsPrinted.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardsPrinted.Location = new System.Drawing.Point(10, 260);
            this.lblCardsPrinted.Name = "lblCardsPrinted";
            this.lblCardsPrinted.Size = new System.Drawing.Size(117, 16);
            this.lblCardsPrinted.TabIndex = 22;
            this.lblCardsPrinted.Text = "lblCardsPrinted";
            // 
            // lblErrorValue
            // 
            this.lblErrorValue.AutoSize = true;
            this.lblErrorValue.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblErrorValue.Location = new System.Drawing.Point(600, 230);
            this.lblErrorValue.Name = "lblErrorValue";
            this.lblErrorValue.Size = new System.Drawing.Size(100, 16);
            this.lblErrorValue.TabIndex = 21;
            this.lblErrorValue.Text = "lblErrorValue";
            // 
            // lblAlarm
            // 
            this.lblAlarm.AutoSize = true;
            this.lblAlarm.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlarm.Location = new System.Drawing.Point(450, 230);
            this.lblAlarm.Name = "lblAlarm";
            this.lblAlarm.Size = new System.Drawing.Size(64, 16);
            this.lblAlarm.TabIndex = 20;
            this.lblAlarm.Text = "lblAlarm";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(220, 230);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(69, 16);
            this.lblStatus.TabIndex = 19;
            this.lblStatus.Text = "lblStatus";
            // 
            // lblLaminateBotPanelsRemaining
            // 
            this.lblLaminateBotPanelsRemaining.AutoSize = true;
            this.lblLaminateBotPanelsRemaining.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLaminateBotPanelsRemaining.Location = new System.Drawing.Point(220, 170);
            this.lblLaminateBotPanelsRemaining.Name = "lblLaminateBotPanelsRemaining";
            this.lblLaminateBotPanelsRemaining.Size = new System.Drawing.Size(233, 16);
            this.lblLaminateBotPanelsRemaining.TabIndex = 18;
            this.lblLaminateBotPanelsRemaining.Text = "lblLaminateBotPanelsRemaining";
            // 
            // lblLaminateBottom
            // 
            this.lblLaminateBottom.AutoSize = true;
            this.lblLaminateBottom.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLaminateBottom.Location = new System.Drawing.Point(10, 170);
            this.lblLaminateBottom.Name = "lblLaminateBottom";
            this.lblLaminateBottom.Size = new System.Drawing.Size(138, 16);
            this.lblLaminateBottom.TabIndex = 17;
            this.lblLaminateBottom.Text = "lblLaminateBottom";
            // 
            // lblLaminateTopPanelsRemaining
            // 
            this.lblLaminateTopPanelsRemaining.AutoSize = true;
            this.lblLaminateTopPanelsRemaining.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLaminateTopPanelsRemaining.Location = new System.Drawing.Point(220, 140);
            this.lblLaminateTopPanelsRemaining.Name = "lblLaminateTopPanelsRemaining";
            this.lblLaminateTopPanelsRemaining.Size = new System.Drawing.Size(235, 16);
            this.lblLaminateTopPanelsRemaining.TabIndex = 16;
            this.lblLaminateTopPanelsRemaining.Text = "lblLaminateTopPanelsRemaining";
            // 
            // lblLaminateTop
            // 
            this.lblLaminateTop.AutoSize = true;
            this.lblLaminateTop.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLaminateTop.Location = new System.Drawing.Point(10, 140);
            this.lblLaminateTop.Name = "lblLaminateTop";
            this.lblLaminateTop.Size = new System.Drawing.Size(114, 16);
            this.lblLaminateTop.TabIndex = 15;
            this.lblLaminateTop.Text = "lblLaminateTop";
            // 
            // lblFilmBottomTemp
            // 
            this.lblFilmBottomTemp.AutoSize = true;
            this.lblFilmBottomTemp.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilmBottomTemp.Location = new System.Drawing.Point(600, 110);
            this.lblFilmBottomTemp.Name = "lblFilmBottomTemp";
            this.lblFilmBottomTemp.Size = new System.Drawing.Size(142, 16);
            this.lblFilmBottomTemp.TabIndex = 14;
            this.lblFilmBottomTemp.Text = "lblFilmBottomTemp";
            // 
            // lblFilmTopTemp
            // 
            this.lblFilmTopTemp.AutoSize = true;
            this.lblFilmTopTemp.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilmTopTemp.Location = new System.Drawing.Point(450, 110);
            this.lblFilmTopTemp.Name = "lblFilmTopTemp";
            this.lblFilmTopTemp.Size = new System.Drawing.Size(118, 16);
            this.lblFilmTopTemp.TabIndex = 13;
            this.lblFilmTopTemp.Text = "lblFilmTopTemp";
            // 
            // lblFilmPanelsRemaining
            // 
            this.lblFilmPanelsRemaining.AutoSize = true;
            this.lblFilmPanelsRemaining.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilmPanelsRemaining.Location = new System.Drawing.Point(220, 110);
            this.lblFilmPanelsRemaining.Name = "lblFilmPanelsRemaining";
            this.lblFilmPanelsRemaining.Size = new System.Drawing.Size(175, 16);
            this.lblFilmPanelsRemaining.TabIndex = 12;
            this.lblFilmPanelsRemaining.Text = "lblFilmPanelsRemaining";
            // 
            // lblOnline
            // 
            this.lblOnline.AutoSize = true;
            this.lblOnline.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOnline.Location = new System.Drawing.Point(10, 230);
            this.lblOnline.Name = "lblOnline";
            this.lblOnline.Size = new System.Drawing.Size(71, 16);
            this.lblOnline.TabIndex = 11;
            this.lblOnline.Text = "lblOnline";
            // 
            // lblContactless
            // 
            this.lblContactless.AutoSize = true;
            this.lblContactless.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContactless.Location = new System.Drawing.Point(450, 200);
            this.lblContactless.Name = "lblContactless";
            this.lblContactless.Size = new System.Drawing.Size(108, 16);
            this.lblContactless.TabIndex = 10;
            this.lblContactless.Text = "lblContactless";
            // 
            // lblContact
            // 
            this.lblContact.AutoSize = true;
            this.lblContact.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContact.Location = new System.Drawing.Point(220, 200);
            this.lblContact.Name = "lblContact";
            this.lblContact.Size = new System.Drawing.Size(79, 16);
            this.lblContact.TabIndex = 9;
            this.lblContact.Text = "lblContact";
            // 
            // lblMag
            // 
            this.lblMag.AutoSize = true;
            this.lblMag.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMag.Location = new System.Drawing.Point(10, 200);
            this.lblMag.Name = "lblMag";
            this.lblMag.Size = new System.Drawing.Size(55, 16);
            this.lblMag.TabIndex = 8;
            this.lblMag.Text = "lblMag";
            // 
            // lblFilm
            // 
            this.lblFilm.AutoSize = true;
            this.lblFilm.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilm.Location = new System.Drawing.Point(10, 110);
            this.lblFilm.Name = "lblFilm";
            this.lblFilm.Size = new System.Drawing.Size(54, 16);
            this.lblFilm.TabIndex = 7;
            this.lblFilm.Text = "lblFilm";
            // 
            // lblRibbonDescr
            // 
            this.lblRibbonDescr.AutoSize = true;
            this.lblRibbonDescr.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRibbonDescr.Location = new System.Drawing.Point(10, 80);
            this.lblRibbonDescr.Name = "lblRibbonDescr";
            this.lblRibbonDescr.Size = new System.Drawing.Size(116, 16);
            this.lblRibbonDescr.TabIndex = 6;
            this.lblRibbonDescr.Text = "lblRibbonDescr";
            // 
            // lblModel
            // 
            this.lblModel.AutoSize = true;
            this.lblModel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblModel.Location = new System.Drawing.Point(450, 20);
            this.lblModel.Name = "lblModel";
            this.lblModel.Size = new System.Drawing.Size(69, 16);
            this.lblModel.TabIndex = 5;
            this.lblModel.Text = "lblModel";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = true;
            this.lblSerialNumber.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSerialNumber.Location = new System.Drawing.Point(220, 20);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(120, 16);
            this.lblSerialNumber.TabIndex = 4;
            this.lblSerialNumber.Text = "lblSerialNumber";
            // 
            // lblQueueName
            // 
            this.lblQueueName.AutoSize = true;
            this.lblQueueName.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQueueName.Location = new System.Drawing.Point(220, 50);
            this.lblQueueName.Name = "lblQueueName";
            this.lblQueueName.Size = new System.Drawing.Size(111, 16);
            this.lblQueueName.TabIndex = 3;
            this.lblQueueName.Text = "lblQueueName";
            // 
            // lblGroupName
            // 
            this.lblGroupName.AutoSize = true;
            this.lblGroupName.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGroupName.Location = new System.Drawing.Point(10, 50);
            this.lblGroupName.Name = "lblGroupName";
            this.lblGroupName.Size = new System.Drawing.Size(108, 16);
            this.lblGroupName.TabIndex = 2;
            this.lblGroupName.Text = "lblGroupName";
            // 
            // lblIPAddr
            // 
            this.lblIPAddr.AutoSize = true;
            this.lblIPAddr.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIPAddr.Location = new System.Drawing.Point(10, 20);
            this.lblIPAddr.Name = "lblIPAddr";
            this.lblIPAddr.Size = new System.Drawing.Size(58, 16);
            this.lblIPAddr.TabIndex = 1;
            this.lblIPAddr.Text = "lblAddr";
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.btnClose);
            this.gbButtons.Location = new System.Drawing.Point(10, 400);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(809, 54);
            this.gbButtons.TabIndex = 2;
            this.gbButtons.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(728, 20);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gbPrinters
            // 
            this.gbPrinters.Controls.Add(this.cboPrinters);
            this.gbPrinters.Controls.Add(this.label1);
            this.gbPrinters.Location = new System.Drawing.Point(10, 10);
            this.gbPrinters.Name = "gbPrinters";
            this.gbPrinters.Size = new System.Drawing.Size(809, 60);
            this.gbPrinters.TabIndex = 0;
            this.gbPrinters.TabStop = false;
            // 
            // cboPrinters
            // 
            this.cboPrinters.FormattingEnabled = true;
            this.cboPrinters.Location = new System.Drawing.Point(80, 20);
            this.cboPrinters.Name = "cboPrinters";
            this.cboPrinters.Size = new System.Drawing.Size(330, 23);
            this.cboPrinters.TabIndex = 0;
            this.cboPrinters.SelectedIndexChanged += new System.EventHandler(this.cboPrinters_SelectedIndexChanged);
            this.cboPrinters.TextUpdate += new System.EventHandler(this.cboPrinters_TextUpdate);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Printers:";
            // 
            // frmPrinters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(826, 463);
            this.ControlBox = false;
            this.Controls.Add(this.gbPrinters);
            this.Controls.Add(this.gbButtons);
            this.Controls.Add(this.gbDetail);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmPrinters";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Interface Manager: Printers";
            this.Load += new System.EventHandler(this.frmPrinters_Load);
            this.gbDetail.ResumeLayout(false);
            this.gbDetail.PerformLayout();
            this.gbButtons.ResumeLayout(false);
            this.gbPrinters.ResumeLayout(false);
            this.gbPrinters.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbDetail;
        private System.Windows.Forms.GroupBox gbButtons;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox gbPrinters;
        private System.Windows.Forms.ComboBox cboPrinters;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblQueueName;
        private System.Windows.Forms.Label lblGroupName;
        private System.Windows.Forms.Label lblIPAddr;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblFilm;
        private System.Windows.Forms.Label lblRibbonDescr;
        private System.Windows.Forms.Label lblFilmPanelsRemaining;
        private System.Windows.Forms.Label lblOnline;
        private System.Windows.Forms.Label lblContactless;
        private System.Windows.Forms.Label lblContact;
        private System.Windows.Forms.Label lblMag;
        private System.Windows.Forms.Label lblLaminateTopPanelsRemaining;
        private System.Windows.Forms.Label lblLaminateTop;
        private System.Windows.Forms.Label lblFilmBottomTemp;
        private System.Windows.Forms.Label lblFilmTopTemp;
        private System.Windows.Forms.Label lblLaminateBotPanelsRemaining;
        private System.Windows.Forms.Label lblLaminateBottom;
        private System.Windows.Forms.Label lblCardsPrinted;
        private System.Windows.Forms.Label lblErrorValue;
        private System.Windows.Forms.Label lblAlarm;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblJobsTotal;
        private System.Windows.Forms.Label lblJobsComplete;
        private System.Windows.Forms.Label lblJobsActive;
        private System.Windows.Forms.Label lblCardsLaminated;
        private System.Windows.Forms.Label lblRibbonPanelsRemaining;
    }
}
