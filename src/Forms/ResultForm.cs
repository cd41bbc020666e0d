using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Forms;

/// <summary>
/// Shown after an upload or a duplicate: the link, its protection and a copy button.
/// </summary>
public partial class ResultForm : Form
{
    private readonly UploadResult _result;
    private readonly bool _wasDuplicate;
    private readonly bool _copiedToClipboard;
    private readonly ClipboardService _clipboardService = new();

    public ResultForm(UploadResult result, bool wasDuplicate, bool copiedToClipboard)
    {
        _result = result;
        _wasDuplicate = wasDuplicate;
        _copiedToClipboard = copiedToClipboard;

        InitializeComponent();
        Icon = AppResources.AppIcon;
        ApplyLocalization();
    }

    private void ApplyLocalization()
    {
        var loc = LocalizationService.Instance;

        Text = loc.GetString("Forms.ResultForm.Title");
        lblFileName.Text = _result.FileName;
        lblLink.Text = loc.GetString("Forms.ResultForm.LinkLabel");
        txtUrl.Text = _result.Url;

        var details = new List<string>();
        // Same precedence as the notification: an access code first, else the own-password note.
        if (!string.IsNullOrEmpty(_result.AccessCode))
            details.Add(loc.GetString("Common.AccessCodeLabel") + ": " + _result.AccessCode);
        else if (_result.UsesCustomPassword)
            details.Add(loc.GetString("Common.ProtectedWithYourPassword"));
        if (_result.MaxDownloads > 0)
            details.Add(loc.GetString("Forms.ResultForm.DownloadLimit", _result.MaxDownloads));
        if (_wasDuplicate)
            details.Add(loc.GetString("Forms.ResultForm.AlreadyUploaded"));
        if (_copiedToClipboard)
            details.Add(loc.GetString("Forms.ResultForm.Copied"));
        lblDetails.Text = string.Join(Environment.NewLine, details);

        btnCopy.Text = loc.GetString("Forms.ResultForm.CopyButton");
        btnClose.Text = loc.GetString("Forms.ResultForm.CloseButton");
    }

    private void BtnCopy_Click(object? sender, EventArgs e)
    {
        // Link and code as UploadProgressForm.HandleSuccess copies them.
        var loc = LocalizationService.Instance;
        _clipboardService.SetText(string.IsNullOrEmpty(_result.AccessCode)
            ? _result.Url
            : $"{_result.Url}{Environment.NewLine}{loc.GetString("Common.AccessCodeLabel")}: {_result.AccessCode}");
    }

    private void BtnClose_Click(object? sender, EventArgs e)
    {
        Close();
    }
}
