namespace SyviTec.GUIViewAndController.GUI.Forms
{
    partial class MainForm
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
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(_fontMemoryPointer);
            _fontMemoryPointer = System.IntPtr.Zero;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lblReportFileTitle = new System.Windows.Forms.Label();
            this.saveReportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.lblCurrentAction = new System.Windows.Forms.Label();
            this.DurationTimer = new System.Windows.Forms.Timer(this.components);
            this.chkIncludeEventLogs = new System.Windows.Forms.CheckBox();
            this.chkIncludeAvzLogs = new System.Windows.Forms.CheckBox();
            this.DaldarioLogo = new System.Windows.Forms.PictureBox();
            this.lblApplicationName = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.ttCurrentAction = new System.Windows.Forms.ToolTip(this.components);
            this.btnSelectFolder = new SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton();
            this.btnAppClose = new SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton();
            this.commonProgressBar = new SyviTec.GUIViewAndController.GUI.Controls.ColorProgressBar();
            this.btnCreateReport = new SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton();
            this.txtReportFilePath = new SyviTec.GUIViewAndController.GUI.Controls.AnimatedTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.DaldarioLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // DaldarioLogo
            // 
            this.DaldarioLogo.BackColor = System.Drawing.Color.Transparent;
            this.DaldarioLogo.Image = global::SyviTec.Properties.Resources.green_copy_3;
            this.DaldarioLogo.Location = new System.Drawing.Point(20, 20);
            this.DaldarioLogo.Name = "DaldarioLogo";
            this.DaldarioLogo.Size = new System.Drawing.Size(100, 22);
            this.DaldarioLogo.TabIndex = 0;
            this.DaldarioLogo.TabStop = false;
            // 
            // lblApplicationName
            // 
            this.lblApplicationName.AutoSize = true;
            this.lblApplicationName.BackColor = System.Drawing.Color.Transparent;
            this.lblApplicationName.Location = new System.Drawing.Point(16, 45);
            this.lblApplicationName.Margin = new System.Windows.Forms.Padding(0);
            this.lblApplicationName.Name = "lblApplicationName";
            this.lblApplicationName.Size = new System.Drawing.Size(76, 13);
            this.lblApplicationName.TabIndex = 1;
            this.lblApplicationName.Text = "GetSystemInfo";
            // 
            // lblReportFileTitle
            // 
            this.lblReportFileTitle.AutoSize = true;
            this.lblReportFileTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblReportFileTitle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblReportFileTitle.Location = new System.Drawing.Point(16, 84);
            this.lblReportFileTitle.Name = "lblReportFileTitle";
            this.lblReportFileTitle.Size = new System.Drawing.Size(55, 13);
            this.lblReportFileTitle.TabIndex = 2;
            this.lblReportFileTitle.Text = "Report file";
            // 
            // txtReportFilePath
            // 
            this.txtReportFilePath.BackColor = System.Drawing.Color.White;
            this.txtReportFilePath.Location = new System.Drawing.Point(19, 104);
            this.txtReportFilePath.MouseHoverBorderColor = System.Drawing.Color.Empty;
            this.txtReportFilePath.MouseHoverBorderWidth = 1;
            this.txtReportFilePath.MouseHoverTextColor = System.Drawing.Color.Empty;
            this.txtReportFilePath.Name = "txtReportFilePath";
            this.txtReportFilePath.PressedBorderColor = System.Drawing.Color.Empty;
            this.txtReportFilePath.PressedBorderWidth = 1;
            this.txtReportFilePath.PressedTextColor = System.Drawing.Color.Empty;
            this.txtReportFilePath.Size = new System.Drawing.Size(322, 20);
            this.txtReportFilePath.TabIndex = 3;
            this.txtReportFilePath.TextAlign = System.Drawing.StringAlignment.Center;
            this.txtReportFilePath.UnpressedBorderColor = System.Drawing.Color.Empty;
            this.txtReportFilePath.UnpressedBorderWidth = 1;
            this.txtReportFilePath.UnpressedTextColor = System.Drawing.Color.Empty;
            // 
            // btnSelectFolder
            // 
            this.btnSelectFolder.BackgroundColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectFolder.Location = new System.Drawing.Point(346, 104);
            this.btnSelectFolder.MouseHoverBorderColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.MouseHoverBorderWidth = 1;
            this.btnSelectFolder.MouseHoverImage = null;
            this.btnSelectFolder.MouseHoverTextColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.Name = "btnSelectFolder";
            this.btnSelectFolder.PressedBorderColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.PressedBorderWidth = 1;
            this.btnSelectFolder.PressedImage = null;
            this.btnSelectFolder.PressedTextColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.Size = new System.Drawing.Size(33, 20);
            this.btnSelectFolder.TabIndex = 4;
            this.btnSelectFolder.TabStop = false;
            this.btnSelectFolder.Text = "...";
            this.btnSelectFolder.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSelectFolder.UnpressedBorderColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.UnpressedBorderWidth = 1;
            this.btnSelectFolder.UnpressedTextColor = System.Drawing.Color.Empty;
            this.btnSelectFolder.UnpushedImage = null;
            this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click_1);
            // 
            // saveReportFileDialog
            // 
            this.saveReportFileDialog.DefaultExt = "zip";
            this.saveReportFileDialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";
            this.saveReportFileDialog.OverwritePrompt = false;
            // 
            // chkIncludeEventLogs
            // 
            this.chkIncludeEventLogs.AutoSize = true;
            this.chkIncludeEventLogs.BackColor = System.Drawing.Color.Transparent;
            this.chkIncludeEventLogs.ForeColor = System.Drawing.Color.Black;
            this.chkIncludeEventLogs.Location = new System.Drawing.Point(19, 135);
            this.chkIncludeEventLogs.Name = "chkIncludeEventLogs";
            this.chkIncludeEventLogs.Size = new System.Drawing.Size(160, 17);
            this.chkIncludeEventLogs.TabIndex = 5;
            this.chkIncludeEventLogs.Text = "Include Windows event logs";
            this.chkIncludeEventLogs.UseVisualStyleBackColor = false;
            // 
            // chkIncludeAvzLogs
            // 
            this.chkIncludeAvzLogs.AutoSize = true;
            this.chkIncludeAvzLogs.BackColor = System.Drawing.Color.Transparent;
            this.chkIncludeAvzLogs.ForeColor = System.Drawing.Color.Black;
            this.chkIncludeAvzLogs.Location = new System.Drawing.Point(219, 135);
            this.chkIncludeAvzLogs.Name = "chkIncludeAvzLogs";
            this.chkIncludeAvzLogs.Size = new System.Drawing.Size(107, 17);
            this.chkIncludeAvzLogs.TabIndex = 6;
            this.chkIncludeAvzLogs.Text = "Include AVZ logs";
            this.chkIncludeAvzLogs.UseVisualStyleBackColor = false;
            // 
            // lblCurrentAction
            // 
            this.lblCurrentAction.AutoSize = true;
            this.lblCurrentAction.BackColor = System.Drawing.Color.Transparent;
            this.lblCurrentAction.ForeColor = System.Drawing.Color.Black;
            this.lblCurrentAction.Location = new System.Drawing.Point(16, 169);
            this.lblCurrentAction.Name = "lblCurrentAction";
            this.lblCurrentAction.Size = new System.Drawing.Size(74, 13);
            this.lblCurrentAction.TabIndex = 7;
            this.lblCurrentAction.Text = "Current Action";
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.BackColor = System.Drawing.Color.Transparent;
            this.lblDuration.ForeColor = System.Drawing.Color.Black;
            this.lblDuration.Location = new System.Drawing.Point(324, 169);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(49, 13);
            this.lblDuration.TabIndex = 8;
            this.lblDuration.Text = "00:00:00";
            // 
            // DurationTimer
            // 
            this.DurationTimer.Interval = 1000;
            this.DurationTimer.Tick += new System.EventHandler(this.DurationTimer_Tick);
            // 
            // commonProgressBar
            // 
            this.commonProgressBar.BackgroundColor = System.Drawing.Color.Empty;
            this.commonProgressBar.BarColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(109)))), ((int)(((byte)(92)))));
            this.commonProgressBar.BorderColor = System.Drawing.Color.Black;
            this.commonProgressBar.FillStyle = SyviTec.GUIViewAndController.GUI.Controls.ColorProgressBar.FillStyles.Solid;
            this.commonProgressBar.Location = new System.Drawing.Point(19, 194);
            this.commonProgressBar.Maximum = 100;
            this.commonProgressBar.Minimum = 0;
            this.commonProgressBar.Name = "commonProgressBar";
            this.commonProgressBar.Size = new System.Drawing.Size(360, 26);
            this.commonProgressBar.Step = 10;
            this.commonProgressBar.TabIndex = 9;
            this.commonProgressBar.TabStop = false;
            this.commonProgressBar.UseGradient = false;
            this.commonProgressBar.Value = 0;
            // 
            // btnCreateReport
            // 
            this.btnCreateReport.BackgroundColor = System.Drawing.Color.Empty;
            this.btnCreateReport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCreateReport.Font = new System.Drawing.Font("Onyx", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCreateReport.Location = new System.Drawing.Point(19, 227);
            this.btnCreateReport.MouseHoverBorderColor = System.Drawing.Color.Empty;
            this.btnCreateReport.MouseHoverBorderWidth = 1;
            this.btnCreateReport.MouseHoverImage = null;
            this.btnCreateReport.MouseHoverTextColor = System.Drawing.Color.Empty;
            this.btnCreateReport.Name = "btnCreateReport";
            this.btnCreateReport.PressedBorderColor = System.Drawing.Color.Empty;
            this.btnCreateReport.PressedBorderWidth = 1;
            this.btnCreateReport.PressedImage = null;
            this.btnCreateReport.PressedTextColor = System.Drawing.Color.Empty;
            this.btnCreateReport.Size = new System.Drawing.Size(360, 32);
            this.btnCreateReport.TabIndex = 10;
            this.btnCreateReport.TabStop = false;
            this.btnCreateReport.Text = "Start";
            this.btnCreateReport.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnCreateReport.UnpressedBorderColor = System.Drawing.Color.Empty;
            this.btnCreateReport.UnpressedBorderWidth = 1;
            this.btnCreateReport.UnpressedTextColor = System.Drawing.Color.Empty;
            this.btnCreateReport.UnpushedImage = null;
            this.btnCreateReport.Click += new System.EventHandler(this.btnCreateReport_Click);
            // 
            // btnAppClose
            // 
            this.btnAppClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAppClose.BackgroundColor = System.Drawing.Color.Empty;
            this.btnAppClose.BackgroundImage = global::SyviTec.Properties.Resources.unpressed_close_button;
            this.btnAppClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnAppClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAppClose.Location = new System.Drawing.Point(350, 2);
            this.btnAppClose.Margin = new System.Windows.Forms.Padding(0);
            this.btnAppClose.MouseHoverBorderColor = System.Drawing.Color.Empty;
            this.btnAppClose.MouseHoverBorderWidth = 0;
            this.btnAppClose.MouseHoverImage = global::SyviTec.Properties.Resources.mouse_hover_close_button;
            this.btnAppClose.MouseHoverTextColor = System.Drawing.Color.Empty;
            this.btnAppClose.Name = "btnAppClose";
            this.btnAppClose.PressedBorderColor = System.Drawing.Color.Empty;
            this.btnAppClose.PressedBorderWidth = 0;
            this.btnAppClose.PressedImage = global::SyviTec.Properties.Resources.pressed_close_button;
            this.btnAppClose.PressedTextColor = System.Drawing.Color.Empty;
            this.btnAppClose.Size = new System.Drawing.Size(48, 32);
            this.btnAppClose.TabIndex = 11;
            this.btnAppClose.TabStop = false;
            this.btnAppClose.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnAppClose.UnpressedBorderColor = System.Drawing.Color.Empty;
            this.btnAppClose.UnpressedBorderWidth = 0;
            this.btnAppClose.UnpressedTextColor = System.Drawing.Color.Empty;
            this.btnAppClose.UnpushedImage = global::SyviTec.Properties.Resources.unpressed_close_button;
            this.btnAppClose.Click += new System.EventHandler(this.btnAppClose_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(400, 280);
            this.ControlBox = false;
            this.Controls.Add(this.lblDuration);
            this.Controls.Add(this.btnSelectFolder);
            this.Controls.Add(this.btnAppClose);
            this.Controls.Add(this.lblApplicationName);
            this.Controls.Add(this.DaldarioLogo);
            this.Controls.Add(this.chkIncludeEventLogs);
            this.Controls.Add(this.chkIncludeAvzLogs);
            this.Controls.Add(this.lblCurrentAction);
            this.Controls.Add(this.commonProgressBar);
            this.Controls.Add(this.btnCreateReport);
            this.Controls.Add(this.lblReportFileTitle);
            this.Controls.Add(this.txtReportFilePath);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 279);
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.MouseEnter += new System.EventHandler(this.MainForm_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.MainForm_MouseLeave);
            this.MouseHover += new System.EventHandler(this.MainForm_MouseHover);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.DaldarioLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton btnAppClose;
        private SyviTec.GUIViewAndController.GUI.Controls.AnimatedTextBox txtReportFilePath;
        private System.Windows.Forms.Label lblReportFileTitle;
        private SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton btnCreateReport;
        private SyviTec.GUIViewAndController.GUI.Controls.ColorProgressBar commonProgressBar;
        private System.Windows.Forms.Label lblCurrentAction;
        private System.Windows.Forms.Timer DurationTimer;
        private System.Windows.Forms.CheckBox chkIncludeEventLogs;
        private System.Windows.Forms.CheckBox chkIncludeAvzLogs;
        private System.Windows.Forms.SaveFileDialog saveReportFileDialog;
        private System.Windows.Forms.PictureBox DaldarioLogo;
        private System.Windows.Forms.Label lblApplicationName;
        private SyviTec.GUIViewAndController.GUI.Controls.AnimatedPressButton btnSelectFolder;
        private System.Windows.Forms.Label lblDuration;
        private System.Windows.Forms.ToolTip ttCurrentAction;
    }
}
