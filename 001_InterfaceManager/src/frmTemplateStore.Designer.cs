namespace InterfaceManager
{
    partial class frmTemplateStore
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.fldTemplateDirectory = new System.Windows.Forms.FolderBrowserDialog();
            this.gbLists = new System.Windows.Forms.GroupBox();
            this.btnIPAddr = new System.Windows.Forms.Button();
            this.btnTestPrint = new System.Windows.Forms.Button();
            this.btnPreviewHost = new System.Windows.Forms.Button();
            this.btnPreviewPM = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnStore = new System.Windows.Forms.Button();
            this.lstPMTemplate = new System.Windows.Forms.ListView();
            this.lstHostTemplate = new System.Windows.Forms.ListView();
            this.btnImages = new System.Windows.Forms.Button();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblProgress = new System.Windows.Forms.Label();
            this.gbSystem = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboQueue = new System.Windows.Forms.ComboBox();
            this.lblPaths = new System.Windows.Forms.Label();
            this.tbTemplateDirectory = new System.Windows.Forms.TextBox();
            this.btnBrowseDirectory = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.onlineHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.gbLists.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.gbSystem.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLists
            // 
            this.gbLists.Controls.Add(this.btnIPAddr);
            this.gbLists.Controls.Add(this.btnTestPrint);
            this.gbLists.Controls.Add(this.btnPreviewHost);
            this.gbLists.Controls.Add(this.btnPreviewPM);
            this.gbLists.Controls.Add(this.label2);
            this.gbLists.Controls.Add(this.label1);
            this.gbLists.Controls.Add(this.btnDelete);
            this.gbLists.Controls.Add(this.btnStore);
            this.gbLists.Controls.Add(this.lstPMTemplate);
            this.gbLists.Controls.Add(this.lstHostTemplate);
            this.gbLists.Location = new System.Drawing.Point(10, 126);
            this.gbLists.Name = "gbLists";
            this.gbLists.Size = new System.Drawing.Size(590, 344);
            this.gbLists.TabIndex = 1;
            this.gbLists.TabStop = false;
            // 
            // btnIPAddr
            // 
            this.btnIPAddr.Location = new System.Drawing.Point(324, 311);
            this.btnIPAddr.Name = "btnIPAddr";
            this.btnIPAddr.Size = new System.Drawing.Size(60, 25);
            this.btnIPAddr.TabIndex = 8;
            this.btnIPAddr.Text = "IP Addr";
            this.btnIPAddr.UseVisualStyleBackColor = true;
            this.btnIPAddr.Click += new System.EventHandler(this.btnIPAddr_Click);
            // 
            // btnTestPrint
            // 
            this.btnTestPrint.Location = new System.Drawing.Point(388, 311);
            this.btnTestPrint.Name = "btnTestPrint";
            this.btnTestPrint.Size = new System.Drawing.Size(60, 25);
            this.btnTestPrint.TabIndex = 5;
            this.btnTestPrint.Text = "Test Print";
            this.btnTestPrint.UseVisualStyleBackColor = true;
            this.btnTestPrint.Click += new System.EventHandler(this.btnTestPrint_Click);
            // 
            // btnPreviewHost
            // 
            this.btnPreviewHost.Enabled = false;
            this.btnPreviewHost.Location = new System.Drawing.Point(10, 311);
            this.btnPreviewHost.Name = "btnPreviewHost";
            this.btnPreviewHost.Size = new System.Drawing.Size(60, 25);
            this.btnPreviewHost.TabIndex = 3;
            this.btnPreviewHost.Text = "Preview";
            this.btnPreviewHost.UseVisualStyleBackColor = true;
            this.btnPreviewHost.Click += new System.EventHandler(this.btnPreviewHost_Click);
            // 
            // btnPreviewPM
            // 
            this.btnPreviewPM.Enabled = false;
            this.btnPreviewPM.Location = new System.Drawing.Point(454, 311);
            this.btnPreviewPM.Name = "btnPreviewPM";
            this.btnPreviewPM.Size = new System.Drawing.Size(60, 25);
            this.btnPreviewPM.TabIndex = 6;
            this.btnPreviewPM.Text = "Preview";
            this.btnPreviewPM.UseVisualStyleBackColor = true;
            this.btnPreviewPM.Click += new System.EventHandler(this.btnPreviewPM_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(317, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(242, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Stored Template in Print Manager";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Host Template Files:";
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(520, 311);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(60, 25);
            this.btnDelete.TabIndex = 7;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnStore
            // 
            this.btnStore.Enabled = false;
            this.btnStore.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStore.Location = new System.Drawing.Point(280, 50);
            this.btnStore.Name = "btnStore";
            this.btnStore.Size = new System.Drawing.Size(30, 25);
            this.btnStore.TabIndex = 1;
            this.btnStore.Text = ">>";
            this.btnStore.UseVisualStyleBackColor = true;
            this.btnStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // lstPMTemplate
            // 
            this.lstPMTemplate.AllowDrop = true;
            this.lstPMTemplate.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstPMTemplate.Location = new System.Drawing.Point(321, 50);
            this.lstPMTemplate.Name = "lstPMTemplate";
            this.lstPMTemplate.Size = new System.Drawing.Size(260, 251);
            this.lstPMTemplate.TabIndex = 2;
            this.lstPMTemplate.TileSize = new System.Drawing.Size(168, 15);
            this.lstPMTemplate.UseCompatibleStateImageBehavior = false;
            this.lstPMTemplate.View = System.Windows.Forms.View.Details;
            this.lstPMTemplate.SelectedIndexChanged += new System.EventHandler(this.lstPMTemplate_SelectedIndexChanged);
            this.lstPMTemplate.Leave += new System.EventHandler(this.lstPMTemplate_Leave);
            this.lstPMTemplate.Enter += new System.EventHandler(this.lstPMTemplate_Enter);
            this.lstPMTemplate.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstPMTemplate_DragDrop);
            this.lstPMTemplate.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstPMTemplate_DragEnter);
            this.lstPMTemplate.DragOver += new System.Windows.Forms.DragEventHandler(this.lstPMTemplate_DragOver);
            // 
            // lstHostTemplate
            // 
            this.lstHostTemplate.AllowDrop = true;
            this.lstHostTemplate.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstHostTemplate.Location = new System.Drawing.Point(10, 50);
            this.lstHostTemplate.Name = "lstHostTemplate";
            this.lstHostTemplate.Size = new System.Drawing.Size(260, 251);
            this.lstHostTemplate.TabIndex = 0;
            this.lstHostTemplate.TileSize = new System.Drawing.Size(168, 15);
            this.lstHostTemplate.UseCompatibleStateImageBehavior = false;
            this.lstHostTemplate.View = System.Windows.Forms.View.Details;
            this.lstHostTemplate.SelectedIndexChanged += new System.EventHandler(this.lstHostTemplate_SelectedIndexChanged);
            this.lstHostTemplate.Enter += new System.EventHandler(this.lstHostTemplate_Enter);
            this.lstHostTemplate.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lstHostTemplate_ItemDrag);
            // 
            // btnImages
            // 
            this.btnImages.Location = new System.Drawing.Point(454, 15);
            this.btnImages.Name = "btnImages";
            this.btnImages.Size = new System.Drawing.Size(60, 25);
            this.btnImages.TabIndex = 4;
            this.btnImages.Text = "Images";
            this.btnImages.UseVisualStyleBackColor = true;
            this.btnImages.Click += new System.EventHandler(this.btnImages_Click);
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.btnImages);
            this.gbButtons.Controls.Add(this.btnClose);
            this.gbButtons.Location = new System.Drawing.Point(10, 476);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(590, 49);
            this.gbButtons.TabIndex = 2;
            this.gbButtons.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(520, 15);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(60, 25);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblProgress
            // 
            this.lblProgress.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProgress.ForeColor = System.Drawing.Color.Navy;
            this.lblProgress.Location = new System.Drawing.Point(321, 13);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(260, 16);
            this.lblProgress.TabIndex = 5;
            this.lblProgress.Text = "lblProgress:";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbSystem
            // 
            this.gbSystem.Controls.Add(this.lblProgress);
            this.gbSystem.Controls.Add(this.label3);
            this.gbSystem.Controls.Add(this.cboQueue);
            this.gbSystem.Controls.Add(this.lblPaths);
            this.gbSystem.Controls.Add(this.tbTemplateDirectory);
            this.gbSystem.Controls.Add(this.btnBrowseDirectory);
            this.gbSystem.Location = new System.Drawing.Point(10, 24);
            this.gbSystem.Name = "gbSystem";
            this.gbSystem.Size = new System.Drawing.Size(590, 96);
            this.gbSystem.TabIndex = 0;
            this.gbSystem.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(10, 68);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(320, 16);
            this.label3.TabIndex = 7;
            this.label3.Text = "Please Select a Queue for Template Storage:";
            // 
            // cboQueue
            // 
            this.cboQueue.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboQueue.FormattingEnabled = true;
            this.cboQueue.Location = new System.Drawing.Point(337, 65);
            this.cboQueue.Name = "cboQueue";
            this.cboQueue.Size = new System.Drawing.Size(243, 24);
            this.cboQueue.TabIndex = 6;
            this.cboQueue.SelectedIndexChanged += new System.EventHandler(this.cboQueue_SelectedIndexChanged);
            // 
            // lblPaths
            // 
            this.lblPaths.AutoSize = true;
            this.lblPaths.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPaths.Location = new System.Drawing.Point(10, 40);
            this.lblPaths.Name = "lblPaths";
            this.lblPaths.Size = new System.Drawing.Size(160, 16);
            this.lblPaths.TabIndex = 4;
            this.lblPaths.Text = "Template Folder Path:";
            // 
            // tbTemplateDirectory
            // 
            this.tbTemplateDirectory.Location = new System.Drawing.Point(177, 36);
            this.tbTemplateDirectory.Name = "tbTemplateDirectory";
            this.tbTemplateDirectory.Size = new System.Drawing.Size(373, 20);
            this.tbTemplateDirectory.TabIndex = 0;
            // 
            // btnBrowseDirectory
            // 
            this.btnBrowseDirectory.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowseDirectory.Location = new System.Drawing.Point(556, 36);
            this.btnBrowseDirectory.Name = "btnBrowseDirectory";
            this.btnBrowseDirectory.Size = new System.Drawing.Size(24, 20);
            this.btnBrowseDirectory.TabIndex = 1;
            this.btnBrowseDirectory.TabStop = false;
            this.btnBrowseDirectory.Text = "...";
            this.btnBrowseDirectory.UseVisualStyleBackColor = true;
            this.btnBrowseDirectory.Click += new System.EventHandler(this.btnBrowseDirectory_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.onlineHelp});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(606, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // onlineHelp
            // 
            this.onlineHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.onlineHelp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.onlineHelp.Name = "onlineHelp";
            this.onlineHelp.Size = new System.Drawing.Size(81, 20);
            this.onlineHelp.Text = "Online Help";
            this.onlineHelp.Click += new System.EventHandler(this.onlineHelp_Click);
            // 
            // frmTemplateStore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 535);
            this.ControlBox = false;
            this.Controls.Add(this.gbLists);
            this.Controls.Add(this.gbButtons);
            this.Controls.Add(this.gbSystem);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmTemplateStore";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Interface Manager: Store Template";
            this.Load += new System.EventHandler(this.frmTemplateStore_Load);
            this.gbLists.ResumeLayout(false);
            this.gbLists.PerformLayout();
            this.gbButtons.ResumeLayout(false);
            this.gbSystem.ResumeLayout(false);
            this.gbSystem.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FolderBrowserDialog fldTemplateDirectory;
        private System.Windows.Forms.GroupBox gbLists;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnStore;
        private System.Windows.Forms.ListView lstPMTemplate;
        private System.Windows.Forms.ListView lstHostTemplate;
        private System.Windows.Forms.GroupBox gbButtons;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox gbSystem;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Label lblPaths;
        private System.Windows.Forms.Button btnBrowseDirectory;
        private System.Windows.Forms.Button btnPreviewPM;
        private System.Windows.Forms.Button btnPreviewHost;
        internal System.Windows.Forms.TextBox tbTemplateDirectory;
        private System.Windows.Forms.Button btnTestPrint;
        private System.Windows.Forms.Button btnImages;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cboQueue;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem onlineHelp;
        private System.Windows.Forms.Button btnIPAddr;
    }
}
