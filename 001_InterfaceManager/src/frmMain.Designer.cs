namespace InterfaceManager
{
    partial class frmMain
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
            this.gbSystem = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbIPAddr = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.gbScreens = new System.Windows.Forms.GroupBox();
            this.btnTemplates = new System.Windows.Forms.Button();
            this.btnImages = new System.Windows.Forms.Button();
            this.btnTestPrint = new System.Windows.Forms.Button();
            this.btnQueues = new System.Windows.Forms.Button();
            this.btnPrinters = new System.Windows.Forms.Button();
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.gbSystem.SuspendLayout();
            this.gbScreens.SuspendLayout();
            this.gbButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSystem
            // 
            this.gbSystem.Controls.Add(this.label1);
            this.gbSystem.Controls.Add(this.tbIPAddr);
            this.gbSystem.Controls.Add(this.label2);
            this.gbSystem.Controls.Add(this.tbPort);
            this.gbSystem.Location = new System.Drawing.Point(10, 10);
            this.gbSystem.Name = "gbSystem";
            this.gbSystem.Size = new System.Drawing.Size(360, 80);
            this.gbSystem.TabIndex = 0;
            this.gbSystem.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(170, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Print Manager IP Address:";
            // 
            // tbIPAddr
            // 
            this.tbIPAddr.Location = new System.Drawing.Point(210, 18);
            this.tbIPAddr.Name = "tbIPAddr";
            this.tbIPAddr.Size = new System.Drawing.Size(140, 20);
            this.tbIPAddr.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(10, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Print Manager Port:";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(210, 48);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(60, 20);
            this.tbPort.TabIndex = 1;
            // 
            // gbScreens
            // 
            this.gbScreens.Controls.Add(this.btnTemplates);
            this.gbScreens.Controls.Add(this.btnImages);
            this.gbScreens.Controls.Add(this.btnTestPrint);
            this.gbScreens.Controls.Add(this.btnQueues);
            this.gbScreens.Controls.Add(this.btnPrinters);
            this.gbScreens.Location = new System.Drawing.Point(10, 96);
            this.gbScreens.Name = "gbScreens";
            this.gbScreens.Size = new System.Drawing.Size(360, 85);
            this.gbScreens.TabIndex = 1;
            this.gbScreens.TabStop = false;
            // 
            // btnTemplates
            // 
            this.btnTemplates.Location = new System.Drawing.Point(10, 20);
            this.btnTemplates.Name = "btnTemplates";
            this.btnTemplates.Size = new System.Drawing.Size(80, 25);
            this.btnTemplates.TabIndex = 0;
            this.btnTemplates.Text = "Templates";
            this.btnTemplates.UseVisualStyleBackColor = true;
            this.btnTemplates.Click += new System.EventHandler(this.btnTemplates_Click);
            // 
            // btnImages
            // 
            this.btnImages.Location = new System.Drawing.Point(96, 20);
            this.btnImages.Name = "btnImages";
            this.btnImages.Size = new System.Drawing.Size(80, 25);
            this.btnImages.TabIndex = 1;
            this.btnImages.Text = "Images";
            this.btnImages.UseVisualStyleBackColor = true;
            this.btnImages.Click += new System.EventHandler(this.btnImages_Click);
            // 
            // btnTestPrint
            // 
            this.btnTestPrint.Location = new System.Drawing.Point(182, 20);
            this.btnTestPrint.Name = "btnTestPrint";
            this.btnTestPrint.Size = new System.Drawing.Size(80, 25);
            this.btnTestPrint.TabIndex = 2;
            this.btnTestPrint.Text = "Test Print";
            this.btnTestPrint.UseVisualStyleBackColor = true;
            this.btnTestPrint.Click += new System.EventHandler(this.btnTestPrint_Click);
            // 
            // btnQueues
            // 
            this.btnQueues.Location = new System.Drawing.Point(10, 51);
            this.btnQueues.Name = "btnQueues";
            this.btnQueues.Size = new System.Drawing.Size(80, 25);
            this.btnQueues.TabIndex = 3;
            this.btnQueues.Text = "Queues";
            this.btnQueues.UseVisualStyleBackColor = true;
            this.btnQueues.Click += new System.EventHandler(this.btnQueues_Click);
            // 
            // btnPrinters
            // 
            this.btnPrinters.Location = new System.Drawing.Point(96, 51);
            this.btnPrinters.Name = "btnPrinters";
            this.btnPrinters.Size = new System.Drawing.Size(80, 25);
            this.btnPrinters.TabIndex = 4;
            this.btnPrinters.Text = "Printers";
            this.btnPrinters.UseVisualStyleBackColor = true;
            this.btnPrinters.Click += new System.EventHandler(this.btnPrinters_Click);
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.btnExit);
            this.gbButtons.Location = new System.Drawing.Point(10, 187);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(360, 49);
            this.gbButtons.TabIndex = 2;
            this.gbButtons.TabStop = false;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(290, 15);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(60, 25);
            this.btnExit.TabIndex = 0;
            this.btnExit.Text = "E&xit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 246);
            this.Controls.Add(this.gbSystem);
            this.Controls.Add(this.gbScreens);
            this.Controls.Add(this.gbButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Interface Manager";
            this.gbSystem.ResumeLayout(false);
            this.gbSystem.PerformLayout();
            this.gbScreens.ResumeLayout(false);
            this.gbButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbSystem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbIPAddr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.GroupBox gbScreens;
        private System.Windows.Forms.Button btnTemplates;
        private System.Windows.Forms.Button btnImages;
        private System.Windows.Forms.Button btnTestPrint;
        private System.Windows.Forms.Button btnQueues;
        private System.Windows.Forms.Button btnPrinters;
        private System.Windows.Forms.GroupBox gbButtons;
        private System.Windows.Forms.Button btnExit;
    }
}
