/*
 * Shows upload and error notifications as balloon tips, with all text taken from
 * LocalizationService. Each message gets its own temporary tray icon, which is hidden and disposed
 * shortly after the balloon's display time. Any failure along the way is swallowed.
 */
using System.Runtime.Versioning;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Provides toast notifications for upload events using NotifyIcon balloon tips.
/// </summary>
[SupportedOSPlatform("windows")]
public class ToastService
{
    public void ShowUploadSuccess(string fileName, string url, string? accessCode = null, bool usesCustomPassword = false, int maxDownloads = 0)
    {
        var loc = LocalizationService.Instance;
        var body = loc.GetString("ToastMessages.UploadSuccess", fileName);

        // An access code takes precedence; the password line appears only when there is no code.
        if (!string.IsNullOrEmpty(accessCode))
        {
            body += Environment.NewLine + loc.GetString("Common.AccessCodeLabel") + ": " + accessCode;
        }
        else if (usesCustomPassword)
        {
            body += Environment.NewLine + loc.GetString("Common.ProtectedWithYourPassword");
        }

        // The download limit adds its own line only for positive counts, so 0 leaves it out.
        if (maxDownloads > 0)
        {
            body += Environment.NewLine + loc.GetString("Forms.ResultForm.DownloadLimit", maxDownloads);
        }

        ShowNotification(loc.GetString("Common.AppName"), body);
    }

    public void ShowDuplicateFound(string fileName, string url)
    {
        var loc = LocalizationService.Instance;
        ShowNotification(loc.GetString("Common.AppName"), loc.GetString("ToastMessages.DuplicateFound", fileName));
    }

    public void ShowError(string message)
    {
        var loc = LocalizationService.Instance;
        ShowNotification(loc.GetString("Common.ErrorTitle"), loc.GetString("ToastMessages.Error", message));
    }

    private static void ShowNotification(string title, string message)
    {
        try
        {
            var appIcon = GetApplicationIcon();
            var notifyIcon = new NotifyIcon
            {
                Icon = appIcon ?? SystemIcons.Information,
                Visible = true,
                BalloonTipTitle = title,
                BalloonTipText = message,
                BalloonTipIcon = ToolTipIcon.None
            };
            notifyIcon.ShowBalloonTip(3000);

            // Clean up after 3.1s
            Task.Delay(3100).ContinueWith(_ =>
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                // Only an extracted icon is disposed. When the shared SystemIcons.Information
                // fallback is in use, appIcon is null, so the fallback is left alone.
                appIcon?.Dispose();
            });
        }
        catch { /* ignore notification failures */ }
    }

    private static Icon? GetApplicationIcon()
    {
        try
        {
            var exePath = Application.ExecutablePath;
            // Returns null when the path is missing or extraction throws, so the caller falls back
            // to the system icon.
            if (File.Exists(exePath))
                return Icon.ExtractAssociatedIcon(exePath);
        }
        catch { /* ignore */ }
        return null;
    }
}
