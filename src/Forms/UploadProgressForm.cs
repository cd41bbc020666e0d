/*
 * Runs one file upload from start to finish behind a small progress dialog. The constructor loads
 * config, resets the shared log and starts StartUpload, which hashes the file, may ask the server
 * whether that hash already exists, may compress to a temp file, and then uploads while progress
 * callbacks drive the bar, the percentage, the speed and the status labels. Each outcome ends in
 * HandleSuccess, HandleError or HandleQuotaExceeded, or in a plain Close after cancellation, and
 * each of these closes the form. The Cancel button and form closing share one
 * CancellationTokenSource, and the log panel mirrors LogService entries only while it is visible.
 */
using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Forms;

public partial class UploadProgressForm : Form
{
    /// <summary>
    /// Path of the file the user picked; it stays the source of the displayed name and the hash
    /// even when a compressed temp copy is what gets uploaded.
    /// </summary>
    private readonly string _filePath;
    private readonly ConfigService _configService;
    private readonly UploadService _uploadService;
    private readonly HashService _hashService;
    private readonly ToastService _toastService;
    private readonly ClipboardService _clipboardService;
    private readonly LogService _logService;
    /// <summary>
    /// Gates OnLogEntryAdded, so entries raised while the panel is hidden are not appended;
    /// BtnToggleLog_Click reloads the full text when the panel is shown again.
    /// </summary>
    private bool _logPanelVisible = false;
    /// <summary>
    /// Created at the start of StartUpload; the Cancel button and FormClosing both cancel it, and
    /// Dispose releases it.
    /// </summary>
    private CancellationTokenSource? _cts;
    private UploadResult? _uploadResult;
    /// <summary>
    /// Set either by a positive server hash check or by the IsDuplicate flag of the upload
    /// response; it picks the toast and is passed to ResultForm.
    /// </summary>
    private bool _wasDuplicate;
    /// <summary>
    /// Computed once and reused for both the duplicate check and the upload request, so the file is
    /// hashed only one time.
    /// </summary>
    private string? _preComputedHash;

    public UploadProgressForm(string filePath)
    {
        _filePath = filePath;
        _configService = new ConfigService();
        _uploadService = new UploadService();
        _hashService = new HashService();
        _toastService = new ToastService();
        _clipboardService = new ClipboardService();
        _logService = LogService.Instance;
        
        // Load config first to set log level
        var config = _configService.Load();
        // The level is set before any entry is written here, so the startup messages below are
        // already filtered by the configured level.
        _logService.CurrentLevel = config.LogLevel;
        
        // Clear previous logs
        _logService.Clear();
        
        // InitializeComponent must run before the label and button assignments below, because it
        // is what creates those controls.
        InitializeComponent();
        this.Icon = AppResources.AppIcon;
        lblFileName.Text = Path.GetFileName(_filePath);
        // With logging set to Off there is nothing to show, so the toggle is hidden.
        btnToggleLog.Visible = _logService.CurrentLevel != LogLevel.Off;
        
        // Subscribe to log events
        _logService.LogEntryAdded += OnLogEntryAdded;
        
        // The log was cleared and the handler subscribed just above, so this is the first entry
        // the log panel can show for this upload.
        _logService.Info($"Starting upload of: {Path.GetFileName(filePath)}", "Upload");
        _logService.Debug($"Full path: {filePath}", "Upload");
        
        // Called last because the upload writes to labels that only exist once InitializeComponent
        // has run; the constructor does not wait for it to finish.
        StartUpload();
    }

    private async void StartUpload()
    {
        _cts = new CancellationTokenSource();
        // Config is loaded again here instead of reusing the constructor's copy, so every setting
        // used below comes from this read.
        var config = _configService.Load();
        var loc = LocalizationService.Instance;

        _logService.Debug($"Servidor: {config.ServerUrl}", "Config");
        _logService.Debug($"CheckForDuplicates: {config.CheckForDuplicates}", "Config");

        try
        {
            var fileInfo = new FileInfo(_filePath);
            _logService.Info($"File size: {FormatFileSize(fileInfo.Length)}", "Upload");

            // Calculate hash
            lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusCalculatingHash");
            _logService.Debug("Starting SHA-256 hash calculation...", "Hash");
            // Passing the token lets Cancel stop a long hash of a large file, and the cancellation
            // lands in the outer OperationCanceledException handler.
            _preComputedHash = await _hashService.ComputeHashAsync(_filePath, _cts.Token);
            _logService.Info($"Hash calculated: {_preComputedHash}", "Hash");

            // Check for duplicates — skip when AccessCode is required (dedup would bypass it)
            // Also skip if CheckForDuplicates is disabled
            if (config.CheckForDuplicates && !config.RequireAccessCode)
            {
                lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusCheckingDuplicates");
                // Only the first 16 characters of the hash are logged, to keep the line short.
                _logService.Debug($"Consultando API /api/check/{_preComputedHash[..16]}...", "API");
                var checkResult = await _uploadService.CheckHashAsync(
                    config.ServerUrl, config.ApiKey, _preComputedHash, _cts.Token);

                _logService.Debug($"Respuesta check: Success={checkResult.Success}", "API");
                // A null Data counts as not found, so the flow goes on to a normal upload.
                if (checkResult.Success && checkResult.Data?.Exists == true)
                {
                    _logService.Info("Duplicate file found on server", "Upload");
                    _logService.Debug($"URL existente: {checkResult.Data.DownloadUrl ?? checkResult.Data.Url}", "API");
                    // A duplicate builds its own result from the check response, preferring
                    // DownloadUrl, then Url, then an empty string, and it skips compression and
                    // upload completely.
                    _uploadResult = new UploadResult
                    {
                        Url = checkResult.Data.DownloadUrl ?? checkResult.Data.Url ?? string.Empty,
                        FileName = Path.GetFileName(_filePath)
                    };
                    _wasDuplicate = true;
                    HandleSuccess(config);
                    return;
                }
                _logService.Debug("No duplicate found, proceeding with upload", "Upload");
            }

            // Determine file to upload (compress if enabled and beneficial)
            string uploadFilePath = _filePath;
            string? tempCompressedPath = null;
            // Captured before compression so the server can be told the real size when a smaller
            // temp file is sent instead.
            long originalFileSize = fileInfo.Length;
            bool isCompressed = false;

            // Compression is tried only when the setting is on and
            // CompressionService.ShouldCompress accepts the file; the else branch only logs a skip
            // when the setting is on.
            if (config.CompressBeforeUpload && CompressionService.ShouldCompress(_filePath))
            {
                lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusCompressing");
                _logService.Info("Compressing file before upload...", "Compress");

                // Both branches compute the same percentage, using the bar's 0–100 range; for
                // example 3 MB processed of 12 MB gives 300/12 = 25. A TotalBytes of zero shows 0
                // instead of dividing by zero.
                var compressionProgress = new Progress<CompressionProgress>(cp =>
                {
                    if (InvokeRequired)
                    {
                        Invoke(() =>
                        {
                            int pct = cp.TotalBytes > 0 ? (int)(cp.BytesProcessed * 100 / cp.TotalBytes) : 0;
                            progressBar.Value = pct;
                            lblProgress.Text = $"{pct}%";
                        });
                    }
                    else
                    {
                        int pct = cp.TotalBytes > 0 ? (int)(cp.BytesProcessed * 100 / cp.TotalBytes) : 0;
                        progressBar.Value = pct;
                        lblProgress.Text = $"{pct}%";
                    }
                });

                try
                {
                    tempCompressedPath = await CompressionService.CompressToTempFileAsync(
                        _filePath, compressionProgress, _cts.Token);

                    var compressedInfo = new FileInfo(tempCompressedPath);
                    // Percent saved, guarded against a zero original size; for example 1000 bytes
                    // compressed to 250 gives (1 - 0.25) * 100 = 75.0% smaller.
                    double ratio = originalFileSize > 0
                        ? (1.0 - (double)compressedInfo.Length / originalFileSize) * 100
                        : 0;

                    _logService.Info($"Compressed: {FormatFileSize(originalFileSize)} -> {FormatFileSize(compressedInfo.Length)} ({ratio:F1}% smaller)", "Compress");
                    uploadFilePath = tempCompressedPath;
                    isCompressed = true;

                    // Reset progress bar for upload phase
                    progressBar.Value = 0;
                    lblProgress.Text = "0%";
                }
                catch (Exception ex)
                {
                    // Any failure during compression falls back to the original file rather than
                    // ending the upload, after the partial temp file is removed and its path
                    // cleared.
                    _logService.Warning($"Compression failed, uploading uncompressed: {ex.Message}", "Compress");
                    // Clean up partial temp file
                    if (tempCompressedPath is not null && File.Exists(tempCompressedPath))
                    {
                        try { File.Delete(tempCompressedPath); } catch { }
                    }
                    tempCompressedPath = null;
                }
            }
            else if (config.CompressBeforeUpload)
            {
                _logService.Debug("Skipping compression for already-compressed file format", "Compress");
            }

            // The finally block removes the temp file whatever the upload outcome, including
            // cancellation and exceptions that propagate to the outer handlers.
            try
            {
                // Upload file
                lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusUploading");
                _logService.Info("Starting file transfer...", "Upload");
                _logService.Debug($"POST {config.ServerUrl}/api/upload", "API");

                // UpdateProgress marshals to the UI thread itself, so this callback can be raised
                // from any thread.
                var progress = new Progress<UploadProgress>(p => UpdateProgress(p));

                // The original size and file name are sent only for a compressed upload, so the
                // server can describe the file as the user sees it rather than as the temp copy.
                var result = await _uploadService.UploadFileAsync(
                    config.ServerUrl,
                    config.ApiKey,
                    uploadFilePath,
                    _preComputedHash,
                    progress,
                    _cts.Token,
                    isCompressed ? originalFileSize : null,
                    isCompressed: isCompressed,
                    originalFileName: isCompressed ? Path.GetFileName(_filePath) : null,
                    config.RequireAccessCode,
                    config.AccessPassword,
                    config.MaxDownloads);
                // UploadService reports cancellation as a CANCELLED result rather than throwing.
                _cts.Token.ThrowIfCancellationRequested();

                _logService.Debug($"Respuesta upload: Success={result.Success}", "API");
                if (result.Success && result.Data is not null)
                {
                    _logService.Info("Upload completed successfully", "Upload");
                    _logService.Debug($"URL generada: {result.Data.Url}", "API");
                    _logService.Verbose($"Response Data: FileName={result.Data.FileName}, IsDuplicate={result.Data.IsDuplicate}", "API");
                    _uploadResult = result.Data;
                    _wasDuplicate = result.Data.IsDuplicate;
                    HandleSuccess(config);
                }
                else
                {
                    // A non-null Upgrade in the response turns the failure into the quota dialog;
                    // any other failure goes to the plain error dialog.
                    var error = result.Error?.Message ?? "Unknown error";
                    _logService.Error($"Error en upload: {error}", "Upload");
                    _logService.Debug($"Error Code: {result.Error?.Code}", "API");
                    
                    if (result.Upgrade is not null)
                        HandleQuotaExceeded(error, result.Upgrade, config);
                    else
                        HandleError(error);
                }
            }
            finally
            {
                // Clean up temp compressed file
                if (tempCompressedPath is not null && File.Exists(tempCompressedPath))
                {
                    try { File.Delete(tempCompressedPath); } catch { }
                    _logService.Debug($"Cleaned up temp file: {tempCompressedPath}", "Compress");
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation closes the form without any error dialog or toast.
            _logService.Warning("Upload cancelled by user", "Upload");
            Close();
        }
        catch (Exception ex)
        {
            _logService.Error($"Excepción: {ex.Message}", "Upload");
            _logService.Debug($"Stack: {ex.StackTrace}", "Exception");
            // Any other exception, from hashing, the duplicate check or the upload, ends in the
            // same error dialog as a failed server response.
            HandleError(ex.Message);
        }
    }

    /// <summary>
    /// Converts one progress report into bar, percent, speed and status text, re-entering itself on
    /// the UI thread when called from another thread.
    /// </summary>
    private void UpdateProgress(UploadProgress progress)
    {
        if (InvokeRequired)
        {
            Invoke(() => UpdateProgress(progress));
            return;
        }

        // The multiplication comes before the division so integer math keeps precision; for
        // example 512 of 2048 bytes gives 51200 / 2048 = 25.
        var percent = progress.TotalBytes > 0 ? (int)((progress.BytesSent * 100) / progress.TotalBytes) : 0;
        progressBar.Value = percent;
        lblProgress.Text = $"{percent}%";

        // A speed of zero leaves the last shown speed in place instead of displaying 0 B/s.
        if (progress.SpeedBytesPerSecond > 0)
            lblSpeed.Text = FormatSpeed(progress.SpeedBytesPerSecond);

        var loc = LocalizationService.Instance;

        // Mostrar fase de procesamiento (archivo subido, servidor procesando)
        if (percent >= 100)
        {
            lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusFinalizing");
            lblSpeed.Text = loc.GetString("Forms.UploadProgressForm.Processing");
        }
        else if (progress.EstimatedTimeRemaining.HasValue && progress.EstimatedTimeRemaining.Value > TimeSpan.Zero)
        {
            var timeStr = FormatTimeSpan(progress.EstimatedTimeRemaining.Value);
            lblStatus.Text = loc.GetString("Forms.UploadProgressForm.StatusUploadingWithTime", timeStr);
        }
    }

    /// <summary>
    /// Shared by the duplicate path and the upload path, so the clipboard text, the toast and
    /// ResultForm behave the same for both.
    /// </summary>
    private void HandleSuccess(AppConfig config)
    {
        if (_uploadResult is null) return;

        var loc = LocalizationService.Instance;
        var accessCode = _uploadResult.AccessCode;

        // Copy to clipboard
        if (config.AutoCopyToClipboard)
        {
            // Without an access code only the URL is copied; with one, a second line holds the
            // localized label and the code.
            _clipboardService.SetText(string.IsNullOrEmpty(accessCode)
                ? _uploadResult.Url
                : $"{_uploadResult.Url}{Environment.NewLine}{loc.GetString("Common.AccessCodeLabel")}: {accessCode}");
        }

        // Show notification
        if (config.ShowNotifications)
        {
            if (_wasDuplicate)
                _toastService.ShowDuplicateFound(_uploadResult.FileName, _uploadResult.Url);
            else
                _toastService.ShowUploadSuccess(_uploadResult.FileName, _uploadResult.Url, accessCode, _uploadResult.UsesCustomPassword, _uploadResult.MaxDownloads);
        }

        // Hide this form and show result
        Hide();
        using var resultForm = new ResultForm(_uploadResult, _wasDuplicate, config.AutoCopyToClipboard);
        resultForm.ShowDialog();
        Close();
    }

    private void HandleError(string message)
    {
        // Invoked back onto the UI thread, because the message box and Close must run on the
        // thread that owns the form.
        if (InvokeRequired)
        {
            Invoke(() => HandleError(message));
            return;
        }

        var loc = LocalizationService.Instance;

        _toastService.ShowError(message);
        MessageBox.Show(
            loc.GetString("Forms.UploadProgressForm.ErrorUploading", message),
            loc.GetString("Common.ErrorTitle"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);

        Close();
    }

    private void HandleQuotaExceeded(string message, UpgradeInfo upgrade, AppConfig config)
    {
        if (InvokeRequired)
        {
            Invoke(() => HandleQuotaExceeded(message, upgrade, config));
            return;
        }

        var loc = LocalizationService.Instance;
        // The message joins the server error, the next plan with its limit, and a localized yes/no
        // question.
        var upgradeText = $"Upgrade to {upgrade.NextPlan} ({upgrade.NextPlanLimit})";
        var dialogResult = MessageBox.Show(
            $"{message}\n\n{upgradeText}\n\n{loc.GetString("Forms.UploadProgressForm.UpgradeQuestion")}",
            loc.GetString("Forms.UploadProgressForm.UpgradeTitle"),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Information);

        if (dialogResult == DialogResult.Yes)
        {
            // Without an UpgradeUrl the server URL is opened instead, and only an absolute http or
            // https address is passed to the shell.
            var url = upgrade.UpgradeUrl ?? config.ServerUrl;
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri)
                    {
                        UseShellExecute = true
                    });
                }
                catch { /* Ignore browser open errors */ }
            }
        }

        Close();
    }

    /// <summary>
    /// Picks the largest unit the value reaches; for example 1572864 B/s gives 1.5 MB/s and 2048
    /// B/s gives 2.0 KB/s.
    /// </summary>
    private static string FormatSpeed(double bytesPerSecond)
    {
        if (bytesPerSecond >= 1024 * 1024)
            return $"{bytesPerSecond / (1024 * 1024):F1} MB/s";
        if (bytesPerSecond >= 1024)
            return $"{bytesPerSecond / 1024:F1} KB/s";
        return $"{bytesPerSecond:F0} B/s";
    }

    /// <summary>
    /// Shows two units at most; for example 3900 seconds gives 1h 5m, 90 seconds gives 1m 30s, and
    /// 45 seconds gives 45s.
    /// </summary>
    private static string FormatTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan.TotalHours >= 1)
            return $"{(int)timeSpan.TotalHours}h {timeSpan.Minutes}m";
        if (timeSpan.TotalMinutes >= 1)
            return $"{(int)timeSpan.TotalMinutes}m {timeSpan.Seconds}s";
        return $"{timeSpan.Seconds}s";
    }

    private void BtnCancel_Click(object? sender, EventArgs e)
    {
        // The window closes in StartUpload once the cancelled step has ended and, for a chunked
        // upload, its session has been dropped on the server.
        _cts?.Cancel();
    }

    /// <summary>
    /// Flips the panel and resizes the window around a fixed 400-pixel base height, adding the
    /// panel height when the log is shown.
    /// </summary>
    private void BtnToggleLog_Click(object? sender, EventArgs e)
    {
        var loc = LocalizationService.Instance;
        _logPanelVisible = !_logPanelVisible;
        
        if (_logPanelVisible)
        {
            panelLog.Visible = true;
            btnToggleLog.Text = loc.GetString("Forms.UploadProgressForm.HideLog");
            // Expand window to show log
            ClientSize = new Size(ClientSize.Width, 400 + panelLog.Height);
            // Load existing entries
            memoLog.Text = _logService.GetLogText();
        }
        else
        {
            panelLog.Visible = false;
            btnToggleLog.Text = loc.GetString("Forms.UploadProgressForm.ShowLog");
            ClientSize = new Size(ClientSize.Width, 400);
        }
    }

    /// <summary>
    /// Uses BeginInvoke so a thread that raises a log entry does not wait for the UI thread to
    /// update the text box.
    /// </summary>
    private void OnLogEntryAdded(LogEntry entry)
    {
        if (InvokeRequired)
        {
            BeginInvoke(() => OnLogEntryAdded(entry));
            return;
        }

        if (_logPanelVisible && memoLog is not null)
        {
            // Each entry appends a line and moves the caret to the end, so the newest entry stays
            // in view.
            memoLog.Text += entry.ToString() + Environment.NewLine;
            memoLog.SelectionStart = memoLog.Text.Length;
            memoLog.ScrollToCaret();
        }
    }

    /// <summary>
    /// Uses binary multiples with two decimals; for example 1536 bytes gives 1.50 KB and 500 bytes
    /// gives 500 bytes.
    /// </summary>
    private static string FormatFileSize(long bytes)
    {
        if (bytes >= 1024 * 1024 * 1024)
            return $"{bytes / (1024.0 * 1024 * 1024):F2} GB";
        if (bytes >= 1024 * 1024)
            return $"{bytes / (1024.0 * 1024):F2} MB";
        if (bytes >= 1024)
            return $"{bytes / 1024.0:F2} KB";
        return $"{bytes} bytes";
    }

    /// <summary>
    /// Cancels any work still running and unsubscribes from the shared LogService.Instance, which
    /// lives on after this form, so later entries no longer reach this closed form.
    /// </summary>
    private void UploadProgressForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        _cts?.Cancel();
        _logService.LogEntryAdded -= OnLogEntryAdded;
    }

    /// <summary>
    /// Besides the designer components, this releases the token source and the upload service that
    /// this form created.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        
        if (disposing)
        {
            _cts?.Dispose();
            _uploadService?.Dispose();
        }
        
        base.Dispose(disposing);
    }
}
