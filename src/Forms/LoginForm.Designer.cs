namespace GarreNia.Client.WinForms.Forms;

partial class LoginForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel mainLayout;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.Label lblSubtitle;

    // OAuth buttons
    private System.Windows.Forms.Button btnGoogle;
    private System.Windows.Forms.Button btnMicrosoft;
    private System.Windows.Forms.Label lblOr;

    // Email/Password login
    private System.Windows.Forms.Label lblEmail;
    private System.Windows.Forms.TextBox txtEmail;
    private System.Windows.Forms.Label lblPassword;
    private System.Windows.Forms.TextBox txtPassword;
    private System.Windows.Forms.Button btnSignIn;

    // OAuth listening status
    private System.Windows.Forms.Label lblOAuthStatus;

    // API key section
    private System.Windows.Forms.LinkLabel lnkApiKey;
    private System.Windows.Forms.TableLayoutPanel apiKeyPanel;
    private System.Windows.Forms.Label lblApiKey;
    private System.Windows.Forms.TextBox txtApiKey;
    private System.Windows.Forms.Button btnConnect;
    private System.Windows.Forms.Label lblApiKeyHelp;

    // Advanced
    private System.Windows.Forms.LinkLabel lnkAdvanced;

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
        this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
        this.lblTitle = new System.Windows.Forms.Label();
        this.lblSubtitle = new System.Windows.Forms.Label();
        this.btnGoogle = new System.Windows.Forms.Button();
        this.btnMicrosoft = new System.Windows.Forms.Button();
        this.lblOr = new System.Windows.Forms.Label();
        this.lblEmail = new System.Windows.Forms.Label();
        this.txtEmail = new System.Windows.Forms.TextBox();
        this.lblPassword = new System.Windows.Forms.Label();
        this.txtPassword = new System.Windows.Forms.TextBox();
        this.btnSignIn = new System.Windows.Forms.Button();
        this.lnkApiKey = new System.Windows.Forms.LinkLabel();
        this.apiKeyPanel = new System.Windows.Forms.TableLayoutPanel();
        this.lblApiKey = new System.Windows.Forms.Label();
        this.txtApiKey = new System.Windows.Forms.TextBox();
        this.btnConnect = new System.Windows.Forms.Button();
        this.lblApiKeyHelp = new System.Windows.Forms.Label();
        this.lnkAdvanced = new System.Windows.Forms.LinkLabel();
        this.lblOAuthStatus = new System.Windows.Forms.Label();
        this.mainLayout.SuspendLayout();
        this.apiKeyPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // mainLayout
        //
        this.mainLayout.ColumnCount = 1;
        this.mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.mainLayout.Controls.Add(this.lblTitle, 0, 0);
        this.mainLayout.Controls.Add(this.lblSubtitle, 0, 1);
        this.mainLayout.Controls.Add(this.btnGoogle, 0, 2);
        this.mainLayout.Controls.Add(this.btnMicrosoft, 0, 3);
        this.mainLayout.Controls.Add(this.lblOr, 0, 4);
        this.mainLayout.Controls.Add(this.lblEmail, 0, 5);
        this.mainLayout.Controls.Add(this.txtEmail, 0, 6);
        this.mainLayout.Controls.Add(this.lblPassword, 0, 7);
        this.mainLayout.Controls.Add(this.txtPassword, 0, 8);
        this.mainLayout.Controls.Add(this.btnSignIn, 0, 9);
        this.mainLayout.Controls.Add(this.lblOAuthStatus, 0, 10);
        this.mainLayout.Controls.Add(this.lnkApiKey, 0, 11);
        this.mainLayout.Controls.Add(this.apiKeyPanel, 0, 12);
        this.mainLayout.Controls.Add(this.lnkAdvanced, 0, 13);
        this.mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
        this.mainLayout.Location = new System.Drawing.Point(0, 0);
        this.mainLayout.Name = "mainLayout";
        this.mainLayout.Padding = new System.Windows.Forms.Padding(20, 16, 20, 16);
        this.mainLayout.RowCount = 14;
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.mainLayout.AutoSize = true;
        this.mainLayout.MinimumSize = new System.Drawing.Size(420, 0);
        this.mainLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.mainLayout.TabIndex = 0;
        //
        // lblTitle
        //
        this.lblTitle.AutoSize = true;
        this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
        this.lblTitle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
        this.lblTitle.Name = "lblTitle";
        this.lblTitle.Size = new System.Drawing.Size(340, 30);
        this.lblTitle.TabIndex = 100;
        this.lblTitle.Text = "GarreNia";
        this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        //
        // lblSubtitle
        //
        this.lblSubtitle.AutoSize = true;
        this.lblSubtitle.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblSubtitle.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblSubtitle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 16);
        this.lblSubtitle.Name = "lblSubtitle";
        this.lblSubtitle.Size = new System.Drawing.Size(340, 15);
        this.lblSubtitle.TabIndex = 101;
        this.lblSubtitle.Text = "Sign in to get started";
        this.lblSubtitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        //
        // btnGoogle
        //
        this.btnGoogle.AutoSize = true;
        this.btnGoogle.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnGoogle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
        this.btnGoogle.MinimumSize = new System.Drawing.Size(0, 36);
        this.btnGoogle.Name = "btnGoogle";
        this.btnGoogle.Size = new System.Drawing.Size(340, 36);
        this.btnGoogle.TabIndex = 0;
        this.btnGoogle.Text = "Sign in with Google";
        this.btnGoogle.Image = Services.AppResources.GoogleLogo;
        this.btnGoogle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnGoogle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.btnGoogle.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.btnGoogle.Padding = new System.Windows.Forms.Padding(12, 0, 12, 0);
        this.btnGoogle.Click += new System.EventHandler(this.BtnGoogle_Click);
        //
        // btnMicrosoft
        //
        this.btnMicrosoft.AutoSize = true;
        this.btnMicrosoft.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnMicrosoft.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.btnMicrosoft.MinimumSize = new System.Drawing.Size(0, 36);
        this.btnMicrosoft.Name = "btnMicrosoft";
        this.btnMicrosoft.Size = new System.Drawing.Size(340, 36);
        this.btnMicrosoft.TabIndex = 1;
        this.btnMicrosoft.Text = "Sign in with Microsoft";
        this.btnMicrosoft.Image = Services.AppResources.MicrosoftLogo;
        this.btnMicrosoft.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.btnMicrosoft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.btnMicrosoft.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.btnMicrosoft.Padding = new System.Windows.Forms.Padding(12, 0, 12, 0);
        this.btnMicrosoft.Click += new System.EventHandler(this.BtnMicrosoft_Click);
        //
        // lblOr
        //
        this.lblOr.AutoSize = true;
        this.lblOr.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblOr.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblOr.Margin = new System.Windows.Forms.Padding(0, 4, 0, 4);
        this.lblOr.Name = "lblOr";
        this.lblOr.Size = new System.Drawing.Size(340, 15);
        this.lblOr.TabIndex = 102;
        this.lblOr.Text = "— or —";
        this.lblOr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        //
        // lblEmail
        //
        this.lblEmail.AutoSize = true;
        this.lblEmail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblEmail.Margin = new System.Windows.Forms.Padding(0, 4, 0, 2);
        this.lblEmail.Name = "lblEmail";
        this.lblEmail.Size = new System.Drawing.Size(340, 15);
        this.lblEmail.TabIndex = 103;
        this.lblEmail.Text = "Email:";
        //
        // txtEmail
        //
        this.txtEmail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtEmail.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
        this.txtEmail.Name = "txtEmail";
        this.txtEmail.Size = new System.Drawing.Size(340, 23);
        this.txtEmail.TabIndex = 2;
        this.txtEmail.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtEmail_KeyDown);
        //
        // lblPassword
        //
        this.lblPassword.AutoSize = true;
        this.lblPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
        this.lblPassword.Name = "lblPassword";
        this.lblPassword.Size = new System.Drawing.Size(340, 15);
        this.lblPassword.TabIndex = 104;
        this.lblPassword.Text = "Password:";
        //
        // txtPassword
        //
        this.txtPassword.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.txtPassword.Name = "txtPassword";
        this.txtPassword.Size = new System.Drawing.Size(340, 23);
        this.txtPassword.TabIndex = 3;
        this.txtPassword.UseSystemPasswordChar = true;
        this.txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtPassword_KeyDown);
        //
        // btnSignIn
        //
        this.btnSignIn.AutoSize = true;
        this.btnSignIn.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnSignIn.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.btnSignIn.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        this.btnSignIn.MinimumSize = new System.Drawing.Size(0, 36);
        this.btnSignIn.Name = "btnSignIn";
        this.btnSignIn.Size = new System.Drawing.Size(340, 36);
        this.btnSignIn.TabIndex = 4;
        this.btnSignIn.Text = "Sign In";
        this.btnSignIn.Click += new System.EventHandler(this.BtnSignIn_Click);
        //
        // lblOAuthStatus
        //
        this.lblOAuthStatus.AutoSize = true;
        this.lblOAuthStatus.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblOAuthStatus.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblOAuthStatus.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
        this.lblOAuthStatus.Name = "lblOAuthStatus";
        this.lblOAuthStatus.Size = new System.Drawing.Size(340, 15);
        this.lblOAuthStatus.TabIndex = 105;
        this.lblOAuthStatus.Text = "";
        this.lblOAuthStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.lblOAuthStatus.Visible = false;
        //
        // lnkApiKey
        //
        this.lnkApiKey.AutoSize = true;
        this.lnkApiKey.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.lnkApiKey.Margin = new System.Windows.Forms.Padding(0, 8, 0, 4);
        this.lnkApiKey.Name = "lnkApiKey";
        this.lnkApiKey.Size = new System.Drawing.Size(340, 15);
        this.lnkApiKey.TabIndex = 5;
        this.lnkApiKey.TabStop = true;
        this.lnkApiKey.Text = "I have an API Key";
        this.lnkApiKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.lnkApiKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkApiKey_LinkClicked);
        //
        // apiKeyPanel
        //
        this.apiKeyPanel.AutoSize = true;
        this.apiKeyPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.apiKeyPanel.ColumnCount = 1;
        this.apiKeyPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.apiKeyPanel.Controls.Add(this.lblApiKey, 0, 0);
        this.apiKeyPanel.Controls.Add(this.txtApiKey, 0, 1);
        this.apiKeyPanel.Controls.Add(this.btnConnect, 0, 2);
        this.apiKeyPanel.Controls.Add(this.lblApiKeyHelp, 0, 3);
        this.apiKeyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.apiKeyPanel.Margin = new System.Windows.Forms.Padding(0);
        this.apiKeyPanel.Name = "apiKeyPanel";
        this.apiKeyPanel.RowCount = 4;
        this.apiKeyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.apiKeyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.apiKeyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.apiKeyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this.apiKeyPanel.TabIndex = 6;
        this.apiKeyPanel.Visible = false;
        //
        // lblApiKey
        //
        this.lblApiKey.AutoSize = true;
        this.lblApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblApiKey.Margin = new System.Windows.Forms.Padding(0, 4, 0, 2);
        this.lblApiKey.Name = "lblApiKey";
        this.lblApiKey.Size = new System.Drawing.Size(340, 15);
        this.lblApiKey.TabIndex = 0;
        this.lblApiKey.Text = "API Key:";
        //
        // txtApiKey
        //
        this.txtApiKey.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtApiKey.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
        this.txtApiKey.Name = "txtApiKey";
        this.txtApiKey.Size = new System.Drawing.Size(340, 23);
        this.txtApiKey.TabIndex = 1;
        this.txtApiKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtApiKey_KeyDown);
        //
        // btnConnect
        //
        this.btnConnect.AutoSize = true;
        this.btnConnect.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnConnect.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
        this.btnConnect.MinimumSize = new System.Drawing.Size(0, 32);
        this.btnConnect.Name = "btnConnect";
        this.btnConnect.Size = new System.Drawing.Size(340, 32);
        this.btnConnect.TabIndex = 2;
        this.btnConnect.Text = "Connect";
        this.btnConnect.Click += new System.EventHandler(this.BtnConnect_Click);
        //
        // lblApiKeyHelp
        //
        this.lblApiKeyHelp.AutoSize = true;
        this.lblApiKeyHelp.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblApiKeyHelp.Font = new System.Drawing.Font("Segoe UI", 7.5F);
        this.lblApiKeyHelp.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblApiKeyHelp.Margin = new System.Windows.Forms.Padding(0);
        this.lblApiKeyHelp.Name = "lblApiKeyHelp";
        this.lblApiKeyHelp.Size = new System.Drawing.Size(340, 13);
        this.lblApiKeyHelp.TabIndex = 3;
        this.lblApiKeyHelp.Text = "Find your API key in your dashboard under Settings > API Keys";
        this.lblApiKeyHelp.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        //
        // lnkAdvanced
        //
        this.lnkAdvanced.AutoSize = true;
        this.lnkAdvanced.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.lnkAdvanced.Font = new System.Drawing.Font("Segoe UI", 7.5F);
        this.lnkAdvanced.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lnkAdvanced.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
        this.lnkAdvanced.Name = "lnkAdvanced";
        this.lnkAdvanced.Size = new System.Drawing.Size(340, 13);
        this.lnkAdvanced.TabIndex = 7;
        this.lnkAdvanced.TabStop = true;
        this.lnkAdvanced.Text = "Advanced";
        this.lnkAdvanced.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.lnkAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkAdvanced_LinkClicked);
        //
        // LoginForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoScroll = false;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(420, 0);
        this.Controls.Add(this.mainLayout);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = Services.AppResources.AppIcon;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(420, 0);
        this.Name = "LoginForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "GarreNia - Login";
        this.mainLayout.ResumeLayout(false);
        this.mainLayout.PerformLayout();
        this.apiKeyPanel.ResumeLayout(false);
        this.apiKeyPanel.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion
}
