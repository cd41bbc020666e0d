namespace GarreNia.Client.WinForms.Forms;

partial class ResultForm
{
    private System.ComponentModel.IContainer? components = null;
    private Label lblFileName = null!;
    private Label lblLink = null!;
    private TextBox txtUrl = null!;
    private Label lblDetails = null!;
    private Button btnCopy = null!;
    private Button btnClose = null!;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblFileName = new Label();
        lblLink = new Label();
        txtUrl = new TextBox();
        lblDetails = new Label();
        btnCopy = new Button();
        btnClose = new Button();
        SuspendLayout();
        //
        // lblFileName
        //
        lblFileName.AutoEllipsis = true;
        lblFileName.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
        lblFileName.Location = new Point(16, 14);
        lblFileName.Name = "lblFileName";
        lblFileName.Size = new Size(488, 24);
        lblFileName.TabIndex = 0;
        //
        // lblLink
        //
        lblLink.AutoSize = true;
        lblLink.Location = new Point(16, 48);
        lblLink.Name = "lblLink";
        lblLink.TabIndex = 1;
        //
        // txtUrl
        //
        txtUrl.Location = new Point(16, 68);
        txtUrl.Name = "txtUrl";
        txtUrl.ReadOnly = true;
        txtUrl.Size = new Size(488, 23);
        txtUrl.TabIndex = 2;
        //
        // lblDetails
        //
        lblDetails.Location = new Point(16, 102);
        lblDetails.Name = "lblDetails";
        lblDetails.Size = new Size(488, 76);
        lblDetails.TabIndex = 3;
        //
        // btnCopy
        //
        btnCopy.Location = new Point(288, 186);
        btnCopy.Name = "btnCopy";
        btnCopy.Size = new Size(104, 30);
        btnCopy.TabIndex = 4;
        btnCopy.Click += BtnCopy_Click;
        //
        // btnClose
        //
        btnClose.DialogResult = DialogResult.OK;
        btnClose.Location = new Point(400, 186);
        btnClose.Name = "btnClose";
        btnClose.Size = new Size(104, 30);
        btnClose.TabIndex = 5;
        btnClose.Click += BtnClose_Click;
        //
        // ResultForm
        //
        AcceptButton = btnClose;
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(520, 230);
        Controls.Add(lblFileName);
        Controls.Add(lblLink);
        Controls.Add(txtUrl);
        Controls.Add(lblDetails);
        Controls.Add(btnCopy);
        Controls.Add(btnClose);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ResultForm";
        StartPosition = FormStartPosition.CenterScreen;
        ResumeLayout(false);
        PerformLayout();
    }
}
