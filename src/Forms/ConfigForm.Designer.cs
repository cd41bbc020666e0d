using System.Drawing;
using System.Windows.Forms;

namespace GarreNia.Client.WinForms.Forms;

partial class ConfigForm
{
    private System.ComponentModel.IContainer? components = null;
    private TableLayoutPanel tableLayoutMain;
    private GroupBox grpConnection;
    private TableLayoutPanel tableLayoutConnection;
    private Label lblServer;
    private TextBox txtServerUrl;
    private Label lblApiKey;
    private TextBox txtApiKey;
    private GroupBox grpOptions;
    private TableLayoutPanel tableLayoutOptions;
    private CheckBox chkShowNotifications;
    private CheckBox chkAutoCopyClipboard;
    private CheckBox chkRequireAccessCode;
    private TableLayoutPanel panelAccessPassword;
    private Label lblAccessPassword;
    private TextBox txtAccessPassword;
    private TableLayoutPanel panelMaxDownloads;
    private Label lblMaxDownloads;
    private NumericUpDown numMaxDownloads;
    private CheckBox chkCheckDuplicates;
    private CheckBox chkIntegrateSendTo;
    private CheckBox chkCompressBeforeUpload;
    private TableLayoutPanel panelLanguage;
    private Label lblLanguage;
    private ComboBox cmbLanguage;
    private TableLayoutPanel panelLogLevel;
    private Label lblLogLevel;
    private ComboBox cmbLogLevel;
    private TableLayoutPanel tableLayoutButtons;
    private Button btnTest;
    private Button btnSave;
    private Button btnCancel;

    private void InitializeComponent()
    {
        tableLayoutMain = new TableLayoutPanel();
        grpConnection = new GroupBox();
        tableLayoutConnection = new TableLayoutPanel();
        lblServer = new Label();
        txtServerUrl = new TextBox();
        lblApiKey = new Label();
        txtApiKey = new TextBox();
        grpOptions = new GroupBox();
        tableLayoutOptions = new TableLayoutPanel();
        chkShowNotifications = new CheckBox();
        chkAutoCopyClipboard = new CheckBox();
        chkRequireAccessCode = new CheckBox();
        panelAccessPassword = new TableLayoutPanel();
        lblAccessPassword = new Label();
        txtAccessPassword = new TextBox();
        panelMaxDownloads = new TableLayoutPanel();
        lblMaxDownloads = new Label();
        numMaxDownloads = new NumericUpDown();
        chkCheckDuplicates = new CheckBox();
        chkIntegrateSendTo = new CheckBox();
        chkCompressBeforeUpload = new CheckBox();
        panelLanguage = new TableLayoutPanel();
        lblLanguage = new Label();
        cmbLanguage = new ComboBox();
        panelLogLevel = new TableLayoutPanel();
        lblLogLevel = new Label();
        cmbLogLevel = new ComboBox();
        tableLayoutButtons = new TableLayoutPanel();
        btnTest = new Button();
        btnSave = new Button();
        btnCancel = new Button();
        tableLayoutMain.SuspendLayout();
        grpConnection.SuspendLayout();
        tableLayoutConnection.SuspendLayout();
        grpOptions.SuspendLayout();
        tableLayoutOptions.SuspendLayout();
        panelAccessPassword.SuspendLayout();
        panelMaxDownloads.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numMaxDownloads).BeginInit();
        panelLanguage.SuspendLayout();
        panelLogLevel.SuspendLayout();
        tableLayoutButtons.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutMain
        // 
        tableLayoutMain.AutoSize = true;
        tableLayoutMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutMain.ColumnCount = 1;
        tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutMain.Controls.Add(grpConnection, 0, 0);
        tableLayoutMain.Controls.Add(grpOptions, 0, 1);
        tableLayoutMain.Controls.Add(tableLayoutButtons, 0, 2);
        tableLayoutMain.Dock = DockStyle.Fill;
        tableLayoutMain.Name = "tableLayoutMain";
        tableLayoutMain.Padding = new Padding(12, 12, 12, 12);
        tableLayoutMain.RowCount = 3;
        tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutMain.TabIndex = 0;
        // 
        // grpConnection
        // 
        grpConnection.AutoSize = true;
        grpConnection.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        grpConnection.Controls.Add(tableLayoutConnection);
        grpConnection.Dock = DockStyle.Fill;
        grpConnection.Margin = new Padding(0, 0, 0, 8);
        grpConnection.Name = "grpConnection";
        grpConnection.Padding = new Padding(10, 6, 10, 10);
        grpConnection.TabIndex = 0;
        grpConnection.TabStop = false;
        grpConnection.Text = "Connection";
        // 
        // tableLayoutConnection
        // 
        tableLayoutConnection.AutoSize = true;
        tableLayoutConnection.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutConnection.ColumnCount = 1;
        tableLayoutConnection.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutConnection.Controls.Add(lblServer, 0, 0);
        tableLayoutConnection.Controls.Add(txtServerUrl, 0, 1);
        tableLayoutConnection.Controls.Add(lblApiKey, 0, 2);
        tableLayoutConnection.Controls.Add(txtApiKey, 0, 3);
        tableLayoutConnection.Dock = DockStyle.Top;
        tableLayoutConnection.Name = "tableLayoutConnection";
        tableLayoutConnection.RowCount = 4;
        tableLayoutConnection.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutConnection.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutConnection.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutConnection.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutConnection.TabIndex = 0;
        // 
        // lblServer
        // 
        lblServer.AutoSize = true;
        lblServer.Margin = new Padding(0, 4, 0, 2);
        lblServer.Name = "lblServer";
        lblServer.TabIndex = 0;
        lblServer.Text = "Server:";
        // 
        // txtServerUrl
        // 
        txtServerUrl.Dock = DockStyle.Fill;
        txtServerUrl.Margin = new Padding(0, 0, 0, 6);
        txtServerUrl.Name = "txtServerUrl";
        txtServerUrl.TabIndex = 1;
        // 
        // lblApiKey
        // 
        lblApiKey.AutoSize = true;
        lblApiKey.Margin = new Padding(0, 4, 0, 2);
        lblApiKey.Name = "lblApiKey";
        lblApiKey.TabIndex = 2;
        lblApiKey.Text = "API Key:";
        // 
        // txtApiKey
        // 
        txtApiKey.Dock = DockStyle.Fill;
        txtApiKey.Margin = new Padding(0, 0, 0, 0);
        txtApiKey.Name = "txtApiKey";
        txtApiKey.UseSystemPasswordChar = true;
        txtApiKey.TabIndex = 3;
        // 
        // grpOptions
        // 
        grpOptions.AutoSize = true;
        grpOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        grpOptions.Controls.Add(tableLayoutOptions);
        grpOptions.Dock = DockStyle.Fill;
        grpOptions.Margin = new Padding(0, 0, 0, 8);
        grpOptions.Name = "grpOptions";
        grpOptions.Padding = new Padding(10, 6, 10, 10);
        grpOptions.TabIndex = 1;
        grpOptions.TabStop = false;
        grpOptions.Text = "Options";
        // 
        // tableLayoutOptions
        // 
        tableLayoutOptions.AutoSize = true;
        tableLayoutOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutOptions.ColumnCount = 1;
        tableLayoutOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutOptions.Controls.Add(chkShowNotifications, 0, 0);
        tableLayoutOptions.Controls.Add(chkAutoCopyClipboard, 0, 1);
        tableLayoutOptions.Controls.Add(chkRequireAccessCode, 0, 2);
        tableLayoutOptions.Controls.Add(panelAccessPassword, 0, 3);
        tableLayoutOptions.Controls.Add(panelMaxDownloads, 0, 4);
        tableLayoutOptions.Controls.Add(chkCheckDuplicates, 0, 5);
        tableLayoutOptions.Controls.Add(chkIntegrateSendTo, 0, 6);
        tableLayoutOptions.Controls.Add(chkCompressBeforeUpload, 0, 7);
        tableLayoutOptions.Controls.Add(panelLanguage, 0, 8);
        tableLayoutOptions.Controls.Add(panelLogLevel, 0, 9);
        tableLayoutOptions.Dock = DockStyle.Top;
        tableLayoutOptions.Name = "tableLayoutOptions";
        tableLayoutOptions.RowCount = 10;
        for (int row = 0; row < 10; row++)
        {
            tableLayoutOptions.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }
        tableLayoutOptions.TabIndex = 0;
        // 
        // chkShowNotifications
        // 
        chkShowNotifications.AutoSize = true;
        chkShowNotifications.Margin = new Padding(0, 2, 0, 2);
        chkShowNotifications.Name = "chkShowNotifications";
        chkShowNotifications.TabIndex = 0;
        chkShowNotifications.Text = "Show notification on completion";
        // 
        // chkAutoCopyClipboard
        // 
        chkAutoCopyClipboard.AutoSize = true;
        chkAutoCopyClipboard.Margin = new Padding(0, 2, 0, 2);
        chkAutoCopyClipboard.Name = "chkAutoCopyClipboard";
        chkAutoCopyClipboard.TabIndex = 1;
        chkAutoCopyClipboard.Text = "Copy URL to clipboard automatically";
        // 
        // chkRequireAccessCode
        // 
        chkRequireAccessCode.AutoSize = true;
        chkRequireAccessCode.Margin = new Padding(0, 2, 0, 2);
        chkRequireAccessCode.Name = "chkRequireAccessCode";
        chkRequireAccessCode.TabIndex = 2;
        chkRequireAccessCode.Text = "Require an access code to download";
        chkRequireAccessCode.CheckedChanged += ChkRequireAccessCode_CheckedChanged;
        // 
        // panelAccessPassword
        // 
        panelAccessPassword.AutoSize = true;
        panelAccessPassword.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelAccessPassword.ColumnCount = 2;
        panelAccessPassword.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelAccessPassword.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelAccessPassword.Controls.Add(lblAccessPassword, 0, 0);
        panelAccessPassword.Controls.Add(txtAccessPassword, 1, 0);
        panelAccessPassword.Margin = new Padding(20, 2, 0, 2);
        panelAccessPassword.Name = "panelAccessPassword";
        panelAccessPassword.RowCount = 1;
        panelAccessPassword.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        panelAccessPassword.TabIndex = 3;
        // 
        // lblAccessPassword
        // 
        lblAccessPassword.Anchor = AnchorStyles.Left;
        lblAccessPassword.AutoSize = true;
        lblAccessPassword.Margin = new Padding(0, 4, 8, 4);
        lblAccessPassword.Name = "lblAccessPassword";
        lblAccessPassword.TabIndex = 0;
        lblAccessPassword.Text = "Your password (optional):";
        // 
        // txtAccessPassword
        // 
        txtAccessPassword.Anchor = AnchorStyles.Left;
        txtAccessPassword.Margin = new Padding(0, 0, 0, 0);
        txtAccessPassword.MaxLength = MaxAccessPasswordLength;
        txtAccessPassword.Name = "txtAccessPassword";
        txtAccessPassword.UseSystemPasswordChar = true;
        txtAccessPassword.Width = 200;
        txtAccessPassword.TabIndex = 1;
        // 
        // panelMaxDownloads
        // 
        panelMaxDownloads.AutoSize = true;
        panelMaxDownloads.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelMaxDownloads.ColumnCount = 2;
        panelMaxDownloads.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelMaxDownloads.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelMaxDownloads.Controls.Add(lblMaxDownloads, 0, 0);
        panelMaxDownloads.Controls.Add(numMaxDownloads, 1, 0);
        panelMaxDownloads.Margin = new Padding(20, 2, 0, 2);
        panelMaxDownloads.Name = "panelMaxDownloads";
        panelMaxDownloads.RowCount = 1;
        panelMaxDownloads.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        panelMaxDownloads.TabIndex = 4;
        // 
        // lblMaxDownloads
        // 
        lblMaxDownloads.Anchor = AnchorStyles.Left;
        lblMaxDownloads.AutoSize = true;
        lblMaxDownloads.Margin = new Padding(0, 4, 8, 4);
        lblMaxDownloads.Name = "lblMaxDownloads";
        lblMaxDownloads.TabIndex = 0;
        lblMaxDownloads.Text = "Download limit (0 = unlimited):";
        // 
        // numMaxDownloads
        // 
        numMaxDownloads.Anchor = AnchorStyles.Left;
        numMaxDownloads.Margin = new Padding(0, 0, 0, 0);
        numMaxDownloads.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
        numMaxDownloads.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
        numMaxDownloads.Name = "numMaxDownloads";
        numMaxDownloads.Width = 90;
        numMaxDownloads.TabIndex = 1;
        // 
        // chkCheckDuplicates
        // 
        chkCheckDuplicates.AutoSize = true;
        chkCheckDuplicates.Margin = new Padding(0, 2, 0, 2);
        chkCheckDuplicates.Name = "chkCheckDuplicates";
        chkCheckDuplicates.TabIndex = 5;
        chkCheckDuplicates.Text = "Check for duplicates before uploading";
        // 
        // chkIntegrateSendTo
        // 
        chkIntegrateSendTo.AutoSize = true;
        chkIntegrateSendTo.Margin = new Padding(0, 2, 0, 2);
        chkIntegrateSendTo.Name = "chkIntegrateSendTo";
        chkIntegrateSendTo.TabIndex = 6;
        chkIntegrateSendTo.Text = "Integrate with Windows 'Send to' menu";
        // 
        // chkCompressBeforeUpload
        // 
        chkCompressBeforeUpload.AutoSize = true;
        chkCompressBeforeUpload.Margin = new Padding(0, 2, 0, 6);
        chkCompressBeforeUpload.Name = "chkCompressBeforeUpload";
        chkCompressBeforeUpload.TabIndex = 7;
        chkCompressBeforeUpload.Text = "Compress files before uploading (faster uploads)";
        // 
        // panelLanguage
        // 
        panelLanguage.AutoSize = true;
        panelLanguage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelLanguage.ColumnCount = 2;
        panelLanguage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelLanguage.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelLanguage.Controls.Add(lblLanguage, 0, 0);
        panelLanguage.Controls.Add(cmbLanguage, 1, 0);
        panelLanguage.Margin = new Padding(0, 4, 0, 2);
        panelLanguage.Name = "panelLanguage";
        panelLanguage.RowCount = 1;
        panelLanguage.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        panelLanguage.TabIndex = 8;
        // 
        // lblLanguage
        // 
        lblLanguage.Anchor = AnchorStyles.Left;
        lblLanguage.AutoSize = true;
        lblLanguage.Margin = new Padding(0, 4, 8, 4);
        lblLanguage.Name = "lblLanguage";
        lblLanguage.TabIndex = 0;
        lblLanguage.Text = "Language:";
        // 
        // cmbLanguage
        // 
        cmbLanguage.Anchor = AnchorStyles.Left;
        cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbLanguage.Items.AddRange(new object[] { "English", "Español", "Português" });
        cmbLanguage.Margin = new Padding(0, 0, 0, 0);
        cmbLanguage.Name = "cmbLanguage";
        cmbLanguage.Width = 160;
        cmbLanguage.TabIndex = 1;
        cmbLanguage.SelectedIndexChanged += CmbLanguage_SelectedIndexChanged;
        // 
        // panelLogLevel
        // 
        panelLogLevel.AutoSize = true;
        panelLogLevel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        panelLogLevel.ColumnCount = 2;
        panelLogLevel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelLogLevel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        panelLogLevel.Controls.Add(lblLogLevel, 0, 0);
        panelLogLevel.Controls.Add(cmbLogLevel, 1, 0);
        panelLogLevel.Margin = new Padding(0, 4, 0, 0);
        panelLogLevel.Name = "panelLogLevel";
        panelLogLevel.RowCount = 1;
        panelLogLevel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        panelLogLevel.TabIndex = 9;
        // 
        // lblLogLevel
        // 
        lblLogLevel.Anchor = AnchorStyles.Left;
        lblLogLevel.AutoSize = true;
        lblLogLevel.Margin = new Padding(0, 4, 8, 4);
        lblLogLevel.Name = "lblLogLevel";
        lblLogLevel.TabIndex = 0;
        lblLogLevel.Text = "Log level:";
        // 
        // cmbLogLevel
        // 
        cmbLogLevel.Anchor = AnchorStyles.Left;
        cmbLogLevel.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbLogLevel.Items.AddRange(new object[] { "Disabled", "Errors only", "Warnings", "Info", "Debug", "Verbose (maximum detail)" });
        cmbLogLevel.Margin = new Padding(0, 0, 0, 0);
        cmbLogLevel.Name = "cmbLogLevel";
        cmbLogLevel.Width = 220;
        cmbLogLevel.TabIndex = 1;
        // 
        // tableLayoutButtons
        // 
        tableLayoutButtons.AutoSize = true;
        tableLayoutButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutButtons.ColumnCount = 4;
        tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tableLayoutButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tableLayoutButtons.Controls.Add(btnTest, 0, 0);
        tableLayoutButtons.Controls.Add(btnSave, 2, 0);
        tableLayoutButtons.Controls.Add(btnCancel, 3, 0);
        tableLayoutButtons.Dock = DockStyle.Fill;
        tableLayoutButtons.Margin = new Padding(0, 4, 0, 0);
        tableLayoutButtons.Name = "tableLayoutButtons";
        tableLayoutButtons.RowCount = 1;
        tableLayoutButtons.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tableLayoutButtons.TabIndex = 2;
        // 
        // btnTest
        // 
        btnTest.Anchor = AnchorStyles.Left;
        btnTest.AutoSize = true;
        btnTest.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        btnTest.MinimumSize = new Size(120, 30);
        btnTest.Margin = new Padding(0, 0, 0, 0);
        btnTest.Name = "btnTest";
        btnTest.Padding = new Padding(8, 4, 8, 4);
        btnTest.TabIndex = 0;
        btnTest.Text = "Test connection";
        btnTest.Click += BtnTest_Click;
        // 
        // btnSave
        // 
        btnSave.Anchor = AnchorStyles.Right;
        btnSave.AutoSize = true;
        btnSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        btnSave.MinimumSize = new Size(130, 30);
        btnSave.Margin = new Padding(0, 0, 8, 0);
        btnSave.Name = "btnSave";
        btnSave.Padding = new Padding(8, 4, 8, 4);
        btnSave.TabIndex = 1;
        btnSave.Text = "Save and close";
        btnSave.Click += BtnSave_Click;
        // 
        // btnCancel
        // 
        btnCancel.Anchor = AnchorStyles.Right;
        btnCancel.AutoSize = true;
        btnCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        btnCancel.MinimumSize = new Size(100, 30);
        btnCancel.Margin = new Padding(0, 0, 0, 0);
        btnCancel.Name = "btnCancel";
        btnCancel.Padding = new Padding(8, 4, 8, 4);
        btnCancel.TabIndex = 2;
        btnCancel.Text = "Cancel";
        btnCancel.Click += BtnCancel_Click;
        // 
        // ConfigForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = false;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        ClientSize = new Size(480, 600);
        MinimumSize = new Size(480, 0);
        Controls.Add(tableLayoutMain);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ConfigForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "GarreNia - Configuration";
        grpConnection.ResumeLayout(false);
        grpConnection.PerformLayout();
        tableLayoutConnection.ResumeLayout(false);
        tableLayoutConnection.PerformLayout();
        grpOptions.ResumeLayout(false);
        grpOptions.PerformLayout();
        tableLayoutOptions.ResumeLayout(false);
        tableLayoutOptions.PerformLayout();
        panelAccessPassword.ResumeLayout(false);
        panelAccessPassword.PerformLayout();
        panelMaxDownloads.ResumeLayout(false);
        panelMaxDownloads.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)numMaxDownloads).EndInit();
        panelLanguage.ResumeLayout(false);
        panelLanguage.PerformLayout();
        panelLogLevel.ResumeLayout(false);
        panelLogLevel.PerformLayout();
        tableLayoutButtons.ResumeLayout(false);
        tableLayoutButtons.PerformLayout();
        tableLayoutMain.ResumeLayout(false);
        tableLayoutMain.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
