namespace InterfaceManager
{
    partial class frmQueues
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
            if (disposing && (components != null))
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
            this.gbPrinters = new System.Windows.Forms.GroupBox();
            this.cboQueues = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbDetail = new System.Windows.Forms.GroupBox();
            this.lblSequence = new System.Windows.Forms.Label();
            this.lblMagEncodingType = new System.Windows.Forms.Label();
            this.lblSides = new System.Windows.Forms.Label();
            this.lblURL = new System.Windows.Forms.Label();
            this.lblLaminateBottom = new System.Windows.Forms.Label();
            this.lblLaminateTop = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblContactless = new System.Windows.Forms.Label();
            this.lblContact = new System.Windows.Forms.Label();
            this.lblMag = new System.Windows.Forms.Label();
            this.lblFilm = new System.Windows.Forms.Label();
            this.lblRibbonDescr = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.gbPrinters.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.gbDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbPrinters
            // 
            this.gbPrinters.Controls.Add(this.cboQueues);
            this.gbPrinters.Controls.Add(this.label1);
            this.gbPrinters.Location = new System.Drawing.Point(10, 10);
            this.gbPrinters.Name = "gbPrinters";
            this.gbPrinters.Size = new System.Drawing.Size(500, 60);
            this.gbPrinters.TabIndex = 0;
            this.gbPrinters.TabStop = false;
            // 
            // cboQueues
            // 
            this.cboQueues.FormattingEnabled = true;
            this.cboQueues.Location = new System.Drawing.Point(80, 20);
            this.cboQueues.Name = "cboQueues";
            this.cboQueues.Size = new System.Drawing.Size(330, 21);
            this.cboQueues.TabIndex = 0;
            this.cboQueues.SelectedIndexChanged += new System.EventHandler(this.cboQueues_SelectedIndexChanged);
            this.cboQueues.TextUpdate += new System.EventHandler(this.cboQueues_TextUpdate);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Queues:";
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.btnClose);
            this.gbButtons.Location = new System.Drawing.Point(10, 301);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(500, 54);
            this.gbButtons.TabIndex = 2;
            this.gbButtons.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(405, 19);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gbDetail
            // 
            this.gbDetail.Controls.Add(this.lblSequence);
            this.gbDetail.Controls.Add(this.lblMagEncodingType);
            this.gbDetail.Controls.Add(this.lblSides);
            this.gbDetail.Controls.Add(this.lblURL);
            this.gbDetail.Controls.Add(this.lblLaminateBottom);
            this.gbDetail.Controls.Add(this.lblLaminateTop);
            this.gbDetail.Controls.Add(this.lblPort);
            this.gbDetail.Controls.Add(this.lblContactless);
            this.gbDetail.Controls.Add(this.lblContact);
            this.gbDetail.Controls.Add(this.lblMag);
            this.gbDetail.Controls.Add(this.lblFilm);
            this.gbDetail.Controls.Add(this.lblRibbonDescr);
            this.gbDetail.Controls.Add(this.lblModel);
            this.gbDetail.Location = new System.Drawing.Point(10, 70);
            this.gbDetail.Name = "gbDetail";
            this.gbDetail.Size = new System.Drawing.Size(500, 230);
            this.gbDetail.TabIndex = 1;
            this.gbDetail.TabStop = false;
            // 
            // lblSequence
            // 
            this.lblSequence.AutoSize = true;
            this.lblSequence.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSequence.Location = new System.Drawing.Point(10, 80);
            this.lblSequence.Name = "lblSequence";
            this.lblSequence.Size = new System.Drawing.Size(96, 16);
            this.lblSequence.TabIndex = 31;
            this.lblSequence.Text = "lblSequence";
            // 
            // lblMagEncodingType
            // 
            this.lblMagEncodingType.AutoSize = true;
            this.lblMagEncodingType.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMagEncodingType.Location = new System.Drawing.Point(220, 170);
            this.lblMagEncodingType.Name = "lblMagEncodingType";
            this.lblMagEncodingType.Size = new System.Drawing.Size(154, 16);
            this.lblMagEncodingType.TabIndex = 30;
            this.lblMagEncodingType.Text = "lblMagEncodingType";
            // 
            // lblSides
            // 
            this.lblSides.AutoSize = true;
            this.lblSides.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSides.Location = new System.Drawing.Point(10, 50);
            this.lblSides.Name = "lblSides";
            this.lblSides.Size = new System.Drawing.Size(64, 16);
            this.lblSides.TabIndex = 29;
            this.lblSides.Text = "lblSides";
            // 
            // lblURL
            // 
            this.lblURL.AutoSize = true;
            this.lblURL.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblURL.Location = new System.Drawing.Point(220, 50);
            this.lblURL.Name = "lblURL";
            this.lblURL.Size = new System.Drawing.Size(53, 16);
            this.lblURL.TabIndex = 28;
            this.lblURL.Text = "lblURL";
            // 
            // lblLaminateBottom
            // 
            this.lblLaminateBottom.AutoSize = true;
            this.lblLaminateBottom.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLaminateBottom.Location = new System.Drawing.Point(219, 140);
            this.lblLaminateBottom.Name = "lblLaminateBottom";
            this.lblLaminateBottom.Size = new System.Drawing.Size(138, 16);
            this.lblLaminateBottom.TabIndex = 17;
            this.lblLaminateBottom.Text = "lblLaminateBottom";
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
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPort.Location = new System.Drawing.Point(10, 20);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(54, 16);
            this.lblPort.TabIndex = 11;
            this.lblPort.Text = "lblPort";
            // 
            // lblContactless
            // 
            this.lblContactless.AutoSize = true;
            this.lblContactless.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContactless.Location = new System.Drawing.Point(220, 200);
            this.lblContactless.Name = "lblContactless";
            this.lblContactless.Size = new System.Drawing.Size(108, 16);
            this.lblContactless.TabIndex = 10;
            this.lblContactless.Text = "lblContactless";
            // 
            // lblContact
            // 
            this.lblContact.AutoSize = true;
            this.lblContact.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContact.Location = new System.Drawing.Point(10, 200);
            this.lblContact.Name = "lblContact";
            this.lblContact.Size = new System.Drawing.Size(79, 16);
            this.lblContact.TabIndex = 9;
            this.lblContact.Text = "lblContact";
            // 
            // lblMag
            // 
            this.lblMag.AutoSize = true;
            this.lblMag.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMag.Location = new System.Drawing.Point(10, 170);
            this.lblMag.Name = "lblMag";
            this.lblMag.Size = new System.Drawing.Size(55, 16);
            this.lblMag.TabIndex = 8;
            this.lblMag.Text = "lblMag";
            // 
            // lblFilm
            // 
            this.lblFilm.AutoSize = true;
            this.lblFilm.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilm.Location = new System.Drawing.Point(219, 110);
            this.lblFilm.Name = "lblFilm";
            this.lblFilm.Size = new System.Drawing.Size(54, 16);
            this.lblFilm.TabIndex = 7;
            this.lblFilm.Text = "lblFilm";
            // 
            // lblRibbonDescr
            // 
            this.lblRibbonDescr.AutoSize = true;
            this.lblRibbonDescr.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRibbonDescr.Location = new System.Drawing.Point(10, 110);
            this.lblRibbonDescr.Name = "lblRibbonDescr";
            this.lblRibbonDescr.Size = new System.Drawing.Size(116, 16);
            this.lblRibbonDescr.TabIndex = 6;
            this.lblRibbonDescr.Text = "lblRibbonDescr";
            // 
            // lblModel
            // 
            this.lblModel.AutoSize = true;
            this.lblModel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblModel.Location = new System.Drawing.Point(220, 20);
            this.lblModel.Name = "lblModel";
            this.lblModel.Size = new System.Drawing.Size(69, 16);
            this.lblModel.TabIndex = 5;
            this.lblModel.Text = "lblModel";
            // 
            // frmQueues
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 360);
            this.ControlBox = false;
            this.Controls.Add(this.gbPrinters);
            this.Controls.Add(this.gbButtons);
            this.Controls.Add(this.gbDetail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frmQueues";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Interface Manager: Queues";
            this.Load += new System.EventHandler(this.frmQueues_Load);
            this.gbPrinters.ResumeLayout(false);
            this.gbPrinters.PerformLayout();
            this.gbButtons.ResumeLayout(false);
            this.gbDetail.ResumeLayout(false);
            this.gbDetail.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbPrinters;
        private System.Windows.Forms.ComboBox cboQueues;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gbButtons;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox gbDetail;
        private System.Windows.Forms.Label lblLaminateBottom;
        private System.Windows.Forms.Label lblLaminateTop;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Label lblContact;
        private System.Windows.Forms.Label lblMag;
        private System.Windows.Forms.Label lblFilm;
        private System.Windows.Forms.Label lblRibbonDescr;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.Label lblURL;
        private System.Windows.Forms.Label lblMagEncodingType;
        private System.Windows.Forms.Label lblSides;
        private System.Windows.Forms.Label lblSequence;
        private System.Windows.Forms.Label lblContactless;
    }
}
