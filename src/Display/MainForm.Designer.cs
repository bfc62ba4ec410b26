namespace Display
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.OutputTxt = new System.Windows.Forms.TextBox();
            this.Disp_ReadFromScreen = new System.Windows.Forms.Button();
            this.Disp_WriteToScreen = new System.Windows.Forms.Button();
            this.TargetInfo = new System.Windows.Forms.TextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.CommunicationTimeoutRx = new System.Windows.Forms.Timer(this.components);
            this.CommunicationTimeoutTx = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ReadScreenFromTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WriteImageToTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setSavePathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.Abort = new System.Windows.Forms.Button();
            this.ButtonEnableDisable = new System.Windows.Forms.Button();
            this.StateColor = new System.Windows.Forms.PictureBox();
            this.DeviceInterfaceControl = new System.Windows.Forms.GroupBox();
            this.radioButton_UARTCable = new System.Windows.Forms.RadioButton();
            this.radioButton_UARTDongle = new System.Windows.Forms.RadioButton();
            this.radioButton_USBHID = new System.Windows.Forms.RadioButton();
            this.label_EaiTransportLayer = new System.Windows.Forms.Label();
            this.ComPortsBox = new System.Windows.Forms.ComboBox();
            this.SerialRamInfoBox = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.TargetTransmit = new System.Windows.Forms.TextBox();
            this.label_SerialRamInfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StateColor)).BeginInit();
            this.DeviceInterfaceControl.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(35, 460);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(332, 20);
            this.textBox1.TabIndex = 5;
            this.textBox1.Visible = false;
            // 
            // OutputTxt
            // 
            this.OutputTxt.Location = new System.Drawing.Point(624, 88);
            this.OutputTxt.Multiline = true;
            this.OutputTxt.Name = "OutputTxt";
            this.OutputTxt.ReadOnly = true;
            this.OutputTxt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.OutputTxt.Size = new System.Drawing.Size(734, 182);
            this.OutputTxt.TabIndex = 7;
            this.OutputTxt.Visible = false;
            // 
            // Disp_ReadFromScreen
            // 
            this.Disp_ReadFromScreen.Enabled = false;
            this.Disp_ReadFromScreen.Location = new System.Drawing.Point(18, 368);
            this.Disp_ReadFromScreen.Name = "Disp_ReadFromScreen";
            this.Disp_ReadFromScreen.Size = new System.Drawing.Size(98, 23);
            this.Disp_ReadFromScreen.TabIndex = 8;
            this.Disp_ReadFromScreen.Text = "Read screen";
            this.Disp_ReadFromScreen.UseVisualStyleBackColor = true;
            this.Disp_ReadFromScreen.Click += new System.EventHandler(this.Disp_StartReq_ReadImage);
            // 
            // Disp_WriteToScreen
            // 
            this.Disp_WriteToScreen.Enabled = false;
            this.Disp_WriteToScreen.Location = new System.Drawing.Point(160, 368);
            this.Disp_WriteToScreen.Name = "Disp_WriteToScreen";
            this.Disp_WriteToScreen.Size = new System.Drawing.Size(98, 23);
            this.Disp_WriteToScreen.TabIndex = 10;
            this.Disp_WriteToScreen.Text = "Write to screen";
            this.Disp_WriteToScreen.UseVisualStyleBackColor = true;
            this.Disp_WriteToScreen.Click += new System.EventHandler(this.Disp_StartReq_WriteImage);
            // 
            // TargetInfo
            // 
            this.TargetInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.TargetInfo.Location = new System.Drawing.Point(590, 245);
            this.TargetInfo.Multiline = true;
            this.TargetInfo.Name = "TargetInfo";
            this.TargetInfo.ReadOnly = true;
            this.TargetInfo.Size = new System.Drawing.Size(133, 50);
            this.TargetInfo.TabIndex = 13;
            this.TargetInfo.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Location = new System.Drawing.Point(18, 33);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 320);
            this.pictureBox1.TabIndex = 19;
            this.pictureBox1.TabStop = false;
            // 
            // CommunicationTimeoutRx
            // 
            this.CommunicationTimeoutRx.Tick += new System.EventHandler(this.Disp_CommunicationTimerTimeoutRx);
            // 
            // CommunicationTimeoutTx
            // 
            this.CommunicationTimeoutTx.Tick += new System.EventHandler(this.Disp_CommunicationTimerTimeoutTx);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(524, 24);
            this.menuStrip1.TabIndex = 21;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ReadScreenFromTargetToolStripMenuItem,
            this.WriteImageToTargetToolStripMenuItem,
            this.setSavePathToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
            // 
            // ReadScreenFromTargetToolStripMenuItem
            // 
            this.ReadScreenFromTargetToolStripMenuItem.Name = "ReadScreenFromTargetToolStripMenuItem";
            this.ReadScreenFromTargetToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.ReadScreenFromTargetToolStripMenuItem.Text = "Read screen from target";
            this.ReadScreenFromTargetToolStripMenuItem.Click += new System.EventHandler(this.Disp_StartReq_ReadImage);
            // 
            // WriteImageToTargetToolStripMenuItem
            // 
            this.WriteImageToTargetToolStripMenuItem.Name = "WriteImageToTargetToolStripMenuItem";
            this.WriteImageToTargetToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.WriteImageToTargetToolStripMenuItem.Text = "Write image to target";
            this.WriteImageToTargetToolStripMenuItem.Click += new System.EventHandler(this.Disp_StartReq_WriteImage);
            // 
            // setSavePathToolStripMenuItem
            // 
            this.setSavePathToolStripMenuItem.Name = "setSavePathToolStripMenuItem";
            this.setSavePathToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.setSavePathToolStripMenuItem.Text = "Save file as";
            this.setSavePathToolStripMenuItem.Click += new System.EventHandler(this.SaveFileBtn_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutBox);
            // 
            // Abort
            // 
            this.Abort.Enabled = false;
            this.Abort.Location = new System.Drawing.Point(18, 400);
            this.Abort.Name = "Abort";
            this.Abort.Size = new System.Drawing.Size(98, 23);
            this.Abort.TabIndex = 22;
            this.Abort.Text = "Abort";
            this.Abort.UseVisualStyleBackColor = true;
            this.Abort.Click += new System.EventHandler(this.Abort_Click);
            // 
            // ButtonEnableDisable
            // 
            this.ButtonEnableDisable.Location = new System.Drawing.Point(85, 172);
            this.ButtonEnableDisable.Name = "ButtonEnableDisable";
            this.ButtonEnableDisable.Size = new System.Drawing.Size(104, 24);
            this.ButtonEnableDisable.TabIndex = 25;
            this.ButtonEnableDisable.Text = "Connect to target";
            this.ButtonEnableDisable.UseVisualStyleBackColor = true;
            this.ButtonEnableDisable.Click += new System.EventHandler(this.ButtonEnableDisable_Click);
            // 
            // StateColor
            // 
            this.StateColor.BackColor = System.Drawing.Color.Yellow;
            this.StateColor.Location = new System.Drawing.Point(9, 365);
            this.StateColor.Name = "StateColor";
            this.StateColor.Size = new System.Drawing.Size(185, 5);
            this.StateColor.TabIndex = 26;
            this.StateColor.TabStop = false;
            // 
            // DeviceInterfaceControl
            // 
            this.DeviceInterfaceControl.Controls.Add(this.label_SerialRamInfo);
            this.DeviceInterfaceControl.Controls.Add(this.radioButton_UARTCable);
            this.DeviceInterfaceControl.Controls.Add(this.radioButton_UARTDongle);
            this.DeviceInterfaceControl.Controls.Add(this.radioButton_USBHID);
            this.DeviceInterfaceControl.Controls.Add(this.label_EaiTransportLayer);
            this.DeviceInterfaceControl.Controls.Add(this.ComPortsBox);
            this.DeviceInterfaceControl.Controls.Add(this.SerialRamInfoBox);
            this.DeviceInterfaceControl.Controls.Add(this.ButtonEnableDisable);
            this.DeviceInterfaceControl.Controls.Add(this.StateColor);
            this.DeviceInterfaceControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeviceInterfaceControl.Location = new System.Drawing.Point(316, 33);
            this.DeviceInterfaceControl.Name = "DeviceInterfaceControl";
            this.DeviceInterfaceControl.Size = new System.Drawing.Size(196, 397);
            this.DeviceInterfaceControl.TabIndex = 27;
            this.DeviceInterfaceControl.TabStop = false;
            this.DeviceInterfaceControl.Text = "Device interface:";
            // 
            // radioButton_UARTCable
            // 
            this.radioButton_UARTCable.AutoSize = true;
            this.radioButton_UARTCable.Location = new System.Drawing.Point(15, 94);
            this.radioButton_UARTCable.Name = "radioButton_UARTCable";
            this.radioButton_UARTCable.Size = new System.Drawing.Size(84, 17);
            this.radioButton_UARTCable.TabIndex = 32;
            this.radioButton_UARTCable.Text = "UART cable";
            this.radioButton_UARTCable.UseVisualStyleBackColor = true;
            this.radioButton_UARTCable.CheckedChanged += new System.EventHandler(this.radioButton_UARTCable_CheckedChanged);
            // 
            // radioButton_UARTDongle
            // 
            this.radioButton_UARTDongle.AutoSize = true;
            this.radioButton_UARTDongle.Location = new System.Drawing.Point(15, 70);
            this.radioButton_UARTDongle.Name = "radioButton_UARTDongle";
            this.radioButton_UARTDongle.Size = new System.Drawing.Size(90, 17);
            this.radioButton_UARTDongle.TabIndex = 31;
            this.radioButton_UARTDongle.Text = "UART dongle";
            this.radioButton_UARTDongle.UseVisualStyleBackColor = true;
            this.radioButton_UARTDongle.CheckedChanged += new System.EventHandler(this.radioButton_UARTDongle_CheckedChanged);
            // 
            // radioButton_USBHID
            // 
            this.radioButton_USBHID.AutoSize = true;
            this.radioButton_USBHID.Checked = true;
            this.radioButton_USBHID.Location = new System.Drawing.Point(15, 46);
            this.radioButton_USBHID.Name = "radioButton_USBHID";
            this.radioButton_USBHID.Size = new System.Drawing.Size(69, 17);
            this.radioButton_USBHID.TabIndex = 30;
            this.radioButton_USBHID.TabStop = true;
            this.radioButton_USBHID.Text = "USB HID";
            this.radioButton_USBHID.UseVisualStyleBackColor = true;
            this.radioButton_USBHID.CheckedChanged += new System.EventHandler(this.radioButton_USBHID_CheckedChanged);
            // 
            // label_EaiTransportLayer
            // 
            this.label_EaiTransportLayer.AutoSize = true;
            this.label_EaiTransportLayer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_EaiTransportLayer.Location = new System.Drawing.Point(6, 25);
            this.label_EaiTransportLayer.Name = "label_EaiTransportLayer";
            this.label_EaiTransportLayer.Size = new System.Drawing.Size(96, 13);
            this.label_EaiTransportLayer.TabIndex = 29;
            this.label_EaiTransportLayer.Text = "EAI transport layer:";
            // 
            // ComPortsBox
            // 
            this.ComPortsBox.Enabled = false;
            this.ComPortsBox.FormattingEnabled = true;
            this.ComPortsBox.Location = new System.Drawing.Point(15, 136);
            this.ComPortsBox.Name = "ComPortsBox";
            this.ComPortsBox.Size = new System.Drawing.Size(121, 21);
            this.ComPortsBox.TabIndex = 28;
            // 
            // SerialRamInfoBox
            // 
            this.SerialRamInfoBox.BackColor = System.Drawing.SystemColors.Control;
            this.SerialRamInfoBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SerialRamInfoBox.Location = new System.Drawing.Point(9, 265);
            this.SerialRamInfoBox.Multiline = true;
            this.SerialRamInfoBox.Name = "SerialRamInfoBox";
            this.SerialRamInfoBox.Size = new System.Drawing.Size(184, 94);
            this.SerialRamInfoBox.TabIndex = 27;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 431);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(524, 22);
            this.statusStrip1.TabIndex = 28;
            this.statusStrip1.Text = "Unknown resolution";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(114, 17);
            this.toolStripStatusLabel1.Text = "Unknown resolution";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(130, 16);
            // 
            // TargetTransmit
            // 
            this.TargetTransmit.Location = new System.Drawing.Point(565, 189);
            this.TargetTransmit.Multiline = true;
            this.TargetTransmit.Name = "TargetTransmit";
            this.TargetTransmit.Size = new System.Drawing.Size(123, 50);
            this.TargetTransmit.TabIndex = 15;
            this.TargetTransmit.Visible = false;
            // 
            // label_SerialRamInfo
            // 
            this.label_SerialRamInfo.AutoSize = true;
            this.label_SerialRamInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_SerialRamInfo.Location = new System.Drawing.Point(12, 246);
            this.label_SerialRamInfo.Name = "label_SerialRamInfo";
            this.label_SerialRamInfo.Size = new System.Drawing.Size(83, 13);
            this.label_SerialRamInfo.TabIndex = 33;
            this.label_SerialRamInfo.Text = "Serial RAM info:";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 453);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Abort);
            this.Controls.Add(this.TargetTransmit);
            this.Controls.Add(this.TargetInfo);
            this.Controls.Add(this.Disp_WriteToScreen);
            this.Controls.Add(this.Disp_ReadFromScreen);
            this.Controls.Add(this.OutputTxt);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.DeviceInterfaceControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GUI snapshot tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_Close);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StateColor)).EndInit();
            this.DeviceInterfaceControl.ResumeLayout(false);
            this.DeviceInterfaceControl.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox OutputTxt;
        private System.Windows.Forms.Button Disp_ReadFromScreen;
        private System.Windows.Forms.Button Disp_WriteToScreen;
        private System.Windows.Forms.TextBox TargetInfo;
        private System.Windows.Forms.TextBox TargetTransmit;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.PictureBox pictureBox1;

        private System.Windows.Forms.Timer CommunicationTimeoutRx;
        private System.Windows.Forms.Timer CommunicationTimeoutTx;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ReadScreenFromTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem WriteImageToTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setSavePathToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowser;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button Abort;
        private System.Windows.Forms.Button ButtonEnableDisable;
        private System.Windows.Forms.PictureBox StateColor;
        private System.Windows.Forms.GroupBox DeviceInterfaceControl;
        private System.Windows.Forms.TextBox SerialRamInfoBox;
        private System.Windows.Forms.ComboBox ComPortsBox;
        private System.Windows.Forms.RadioButton radioButton_USBHID;
        private System.Windows.Forms.Label label_EaiTransportLayer;
        private System.Windows.Forms.RadioButton radioButton_UARTCable;
        private System.Windows.Forms.RadioButton radioButton_UARTDongle;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.Label label_SerialRamInfo;
    }
}
