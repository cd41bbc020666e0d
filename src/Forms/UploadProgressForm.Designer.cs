namespace GarreNia.Client.WinForms.Forms
{
    partial class UploadProgressForm
    {
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutMain;
        private Label lblFileName;
        private Label lblStatus;
        private ProgressBar progressBar;
        private TableLayoutPanel tableLayoutProgressInfo;
        private Label lblProgress;
        private Label lblSpeed;
        private TableLayoutPanel tableLayoutButtons;
        private Button btnCancel;
        private Button btnToggleLog;
        private Panel panelLog;
        private TextBox memoLog;

        private void InitializeComponent()
        {
            tableLayoutMain = new TableLayoutPanel();
            lblFileName = new Label();
            lblStatus = new Label();
            progressBar = new ProgressBar();
            tableLayoutProgressInfo = new TableLayoutPanel();
            lblProgress = new Label();
            lblSpeed = new Label();
            tableLayoutButtons = new TableLayoutPanel();
            btnCancel = new Button();
            btnToggleLog = new Button();
            panelLog = new Panel();
            memoLog = new TextBox();
            tableLayoutMain.SuspendLayout();
            tableLayoutProgressInfo.SuspendLayout();
            tableLayoutButtons.SuspendLayout();
            panelLog.SuspendLayout();
            SuspendLayout();
            //
            // tableLayoutMain
            //
            tableLayoutMain.ColumnCount = 1;
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutMain.Controls.Add(lblFileName, 0, 0);
            tableLayoutMain.Controls.Add(lblStatus, 0, 1);
            tableLayoutMain.Controls.Add(progressBar, 0, 2);
            tableLayoutMain.Controls.Add(tableLayoutProgressInfo, 0, 3);
            tableLayoutMain.Controls.Add(tableLayoutButtons, 0, 4);
            tableLayoutMain.Dock = DockStyle.Fill;
            tableLayoutMain.Location = new Point(26, 29);
            tableLayoutMain.Margin = new Padding(6, 8, 6, 8);
            tableLayoutMain.Name = "tableLayoutMain";
            tableLayoutMain.RowCount = 5;
            tableLayoutMain.RowStyles.Add(new RowStyle());
            tableLayoutMain.RowStyles.Add(new RowStyle());
            tableLayoutMain.RowStyles.Add(new RowStyle());
            tableLayoutMain.RowStyles.Add(new RowStyle());
            tableLayoutMain.RowStyles.Add(new RowStyle());
            tableLayoutMain.Size = new Size(880, 243);
            tableLayoutMain.TabIndex = 0;
            //
            // lblFileName
            //
            lblFileName.Dock = DockStyle.Fill;
            lblFileName.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            lblFileName.Location = new Point(6, 8);
            lblFileName.Margin = new Padding(6, 8, 6, 8);
            lblFileName.Name = "lblFileName";
            lblFileName.Size = new Size(868, 49);
            lblFileName.TabIndex = 0;
            lblFileName.Text = "nombre_archivo.ext";
            //
            // lblStatus
            //
            lblStatus.Dock = DockStyle.Fill;
            lblStatus.Font = new Font("Segoe UI", 9F);
            lblStatus.Location = new Point(6, 73);
            lblStatus.Margin = new Padding(6, 8, 6, 8);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(868, 40);
            lblStatus.TabIndex = 1;
            lblStatus.Text = "Preparando...";
            //
            // progressBar
            //
            progressBar.Dock = DockStyle.Fill;
            progressBar.Location = new Point(6, 129);
            progressBar.Margin = new Padding(6, 8, 6, 8);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(868, 49);
            progressBar.Step = 1;
            progressBar.TabIndex = 2;
            //
            // tableLayoutProgressInfo
            //
            tableLayoutProgressInfo.ColumnCount = 2;
            tableLayoutProgressInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutProgressInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutProgressInfo.Controls.Add(lblProgress, 0, 0);
            tableLayoutProgressInfo.Controls.Add(lblSpeed, 1, 0);
            tableLayoutProgressInfo.Dock = DockStyle.Fill;
            tableLayoutProgressInfo.Location = new Point(6, 194);
            tableLayoutProgressInfo.Margin = new Padding(6, 8, 6, 8);
            tableLayoutProgressInfo.Name = "tableLayoutProgressInfo";
            tableLayoutProgressInfo.RowCount = 1;
            tableLayoutProgressInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutProgressInfo.Size = new Size(868, 40);
            tableLayoutProgressInfo.TabIndex = 3;
            //
            // lblProgress
            //
            lblProgress.Anchor = AnchorStyles.Left;
            lblProgress.AutoSize = true;
            lblProgress.Font = new Font("Segoe UI", 9F);
            lblProgress.Location = new Point(6, 4);
            lblProgress.Margin = new Padding(6, 0, 6, 0);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new Size(47, 32);
            lblProgress.TabIndex = 0;
            lblProgress.Text = "0%";
            //
            // lblSpeed
            //
            lblSpeed.Anchor = AnchorStyles.Right;
            lblSpeed.AutoSize = true;
            lblSpeed.Font = new Font("Segoe UI", 9F);
            lblSpeed.Location = new Point(442, 4);
            lblSpeed.Margin = new Padding(6, 0, 6, 0);
            lblSpeed.Name = "lblSpeed";
            lblSpeed.Size = new Size(420, 32);
            lblSpeed.TabIndex = 1;
            lblSpeed.TextAlign = ContentAlignment.MiddleRight;
            //
            // tableLayoutButtons
            //
            tableLayoutButtons.ColumnCount = 2;
            tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutButtons.Controls.Add(btnCancel, 0, 0);
            tableLayoutButtons.Controls.Add(btnToggleLog, 1, 0);
            tableLayoutButtons.Dock = DockStyle.Fill;
            tableLayoutButtons.Location = new Point(6, 250);
            tableLayoutButtons.Margin = new Padding(6, 8, 6, 8);
            tableLayoutButtons.Name = "tableLayoutButtons";
            tableLayoutButtons.Padding = new Padding(0, 19, 0, 0);
            tableLayoutButtons.RowCount = 1;
            tableLayoutButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutButtons.Size = new Size(868, 196);
            tableLayoutButtons.TabIndex = 4;
            //
            // btnCancel
            //
            btnCancel.Anchor = AnchorStyles.None;
            btnCancel.Location = new Point(76, 75);
            btnCancel.Margin = new Padding(6, 8, 6, 8);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(282, 64);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancelar";
            btnCancel.Click += BtnCancel_Click;
            //
            // btnToggleLog
            //
            btnToggleLog.Anchor = AnchorStyles.None;
            btnToggleLog.Location = new Point(510, 75);
            btnToggleLog.Margin = new Padding(6, 8, 6, 8);
            btnToggleLog.Name = "btnToggleLog";
            btnToggleLog.Size = new Size(282, 64);
            btnToggleLog.TabIndex = 1;
            btnToggleLog.Text = "Ver Log";
            btnToggleLog.Click += BtnToggleLog_Click;
            //
            // panelLog
            //
            panelLog.Controls.Add(memoLog);
            panelLog.Dock = DockStyle.Bottom;
            panelLog.Location = new Point(26, 272);
            panelLog.Margin = new Padding(6, 8, 6, 8);
            panelLog.Name = "panelLog";
            panelLog.Padding = new Padding(0, 8, 0, 0);
            panelLog.Size = new Size(880, 369);
            panelLog.TabIndex = 1;
            panelLog.Visible = false;
            //
            // memoLog
            //
            memoLog.Dock = DockStyle.Fill;
            memoLog.Location = new Point(0, 8);
            memoLog.Margin = new Padding(3, 4, 3, 4);
            memoLog.Multiline = true;
            memoLog.Name = "memoLog";
            memoLog.ReadOnly = true;
            memoLog.ScrollBars = ScrollBars.Both;
            memoLog.Size = new Size(880, 361);
            memoLog.TabIndex = 0;
            memoLog.WordWrap = false;
            //
            // UploadProgressForm
            //
            AutoScaleDimensions = new SizeF(13F, 32F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(932, 670);
            Controls.Add(tableLayoutMain);
            Controls.Add(panelLog);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(6, 8, 6, 8);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UploadProgressForm";
            Padding = new Padding(26, 29, 26, 29);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "GarreNia - Subiendo archivo";
            FormClosing += UploadProgressForm_FormClosing;
            tableLayoutMain.ResumeLayout(false);
            tableLayoutProgressInfo.ResumeLayout(false);
            tableLayoutProgressInfo.PerformLayout();
            tableLayoutButtons.ResumeLayout(false);
            panelLog.ResumeLayout(false);
            panelLog.PerformLayout();
            ResumeLayout(false);
        }
    }
}
