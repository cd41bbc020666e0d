/*
 * Shows a modal prompt for a newer client version, with its release notes and buttons to update
 * now, be reminded later or skip the version. The constructor builds the controls, then fills in
 * localized text and, for a critical update, hides every way out except updating. Update Now
 * downloads the installer to the temp folder with live progress, applies it and exits the
 * application. Cancellation comes from the Escape key or from closing the form, through one shared
 * CancellationTokenSource. Callers read the DialogResult and the two public flags to learn which
 * choice was made.
 */
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Forms;

/// <summary>
/// Modal dialog shown when a new client version is detected on server.
/// Standard dialog with release notes and action buttons.
/// </summary>
public class UpdateAvailableForm : Form
{
    private readonly UpdateCheckResult _updateInfo;
    private readonly string _serverUrl;
    /// <summary>
    /// Created only when a download starts, so it stays null until Update Now is clicked and every
    /// use of it is null-conditional.
    /// </summary>
    private CancellationTokenSource? _cts;

    /// <summary>
    /// Set only by the Skip version button, alongside DialogResult.Ignore.
    /// </summary>
    public bool UserSkippedVersion { get; private set; }
    /// <summary>
    /// Set only after ApplyUpdate returns, just before the application exits.
    /// </summary>
    public bool UpdateApplied { get; private set; }

    public UpdateAvailableForm(UpdateCheckResult updateInfo, string serverUrl)
    {
        _updateInfo = updateInfo;
        _serverUrl = serverUrl;

        // ConfigureForm writes into the controls, so InitializeComponent must create them first.
        InitializeComponent();
        Icon = AppResources.AppIcon;
        ConfigureForm();
    }

    private void ConfigureForm()
    {
        var loc = LocalizationService.Instance;
        Text = loc.GetString("Forms.UpdateForm.Title");

        lblTitle.Text = loc.GetString("Forms.UpdateForm.NewVersionAvailable", _updateInfo.LatestVersion ?? "");
        lblReleaseNotesHeader.Text = loc.GetString("Forms.UpdateForm.ReleaseNotes");
        txtReleaseNotes.Text = _updateInfo.ReleaseNotes ?? "";
        btnUpdateNow.Text = loc.GetString("Forms.UpdateForm.UpdateNow");
        btnRemindLater.Text = loc.GetString("Forms.UpdateForm.RemindLater");
        btnSkipVersion.Text = loc.GetString("Forms.UpdateForm.SkipVersion");

        progressBar.Visible = false;
        lblProgress.Visible = false;

        // A critical update hides the Remind later and Skip version buttons
        if (_updateInfo.IsCritical)
        {
            btnRemindLater.Visible = false;
            btnSkipVersion.Visible = false;
            // Without the control box there is no title-bar close button, and ProcessCmdKey also
            // ignores Escape for critical updates.
            ControlBox = false;
        }
    }

    private async void BtnUpdateNow_Click(object? sender, EventArgs e)
    {
        // With no download URL the dialog just closes, and neither flag is set.
        if (string.IsNullOrEmpty(_updateInfo.DownloadUrl))
        {
            Close();
            return;
        }

        var loc = LocalizationService.Instance;
        // All buttons are disabled while the download is awaited, so a second click cannot start a
        // parallel download.
        btnUpdateNow.Enabled = false;
        btnRemindLater.Enabled = false;
        btnSkipVersion.Enabled = false;
        progressBar.Visible = true;
        lblProgress.Visible = true;
        lblProgress.Text = loc.GetString("Forms.UpdateForm.Downloading");

        _cts = new CancellationTokenSource();

        try
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Characters that are illegal in file names become underscores, so a version of
            // "1.2/3" gives "GarreNia-update-1.2_3.exe" in the temp folder.
            var versionPart = string.Concat((_updateInfo.LatestVersion ?? "")
                .Select(c => Array.IndexOf(invalidChars, c) >= 0 ? '_' : c));
            var tempPath = Path.Combine(Path.GetTempPath(), $"GarreNia-update-{versionPart}.exe");

            using var updateService = new UpdateService();
            await updateService.DownloadUpdateAsync(
                _updateInfo.DownloadUrl,
                tempPath,
                percent =>
                {
                    // The progress callback may run off the UI thread, and controls may only be
                    // touched on it, so the update is marshalled with Invoke when needed.
                    if (InvokeRequired)
                        Invoke(() => UpdateProgress(percent));
                    else
                        UpdateProgress(percent);
                },
                _cts.Token);

            // After the await this code is back on the UI thread, so the label can be set
            // directly.
            lblProgress.Text = loc.GetString("Forms.UpdateForm.Installing");
            updateService.ApplyUpdate(tempPath);
            UpdateApplied = true;
            Application.Exit();
        }
        catch (OperationCanceledException)
        {
            // Cancellation from Escape or from closing the form restores the buttons without
            // showing an error.
            ResetButtons();
        }
        catch (Exception ex)
        {
            LogService.Instance.Error($"Download failed: {ex.Message}", "UPDATE");
            MessageBox.Show(
                loc.GetString("Forms.UpdateForm.DownloadError", ex.Message),
                loc.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            ResetButtons();
        }
    }

    private void UpdateProgress(int percent)
    {
        // ProgressBar.Value throws outside Minimum..Maximum (0..100 by default), so percent must
        // stay in that range.
        progressBar.Value = percent;
        var loc = LocalizationService.Instance;
        lblProgress.Text = loc.GetString("Forms.UpdateForm.DownloadingPercent", percent);
    }

    private void ResetButtons()
    {
        btnUpdateNow.Enabled = true;
        btnRemindLater.Enabled = true;
        btnSkipVersion.Enabled = true;
        progressBar.Visible = false;
        lblProgress.Visible = false;
    }

    private void BtnRemindLater_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Retry; // "Retry" = remind later
        Close();
    }

    private void BtnSkipVersion_Click(object? sender, EventArgs e)
    {
        UserSkippedVersion = true;
        DialogResult = DialogResult.Ignore; // "Ignore" = skip this version
        Close();
    }

    /// <summary>
    /// Escape stops any download in progress and closes the dialog as "remind later", unless the
    /// update is critical.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (keyData == Keys.Escape && !_updateInfo.IsCritical)
        {
            _cts?.Cancel();
            DialogResult = DialogResult.Retry;
            Close();
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Cancelling before disposing lets a pending download see the token and end with
        // OperationCanceledException.
        _cts?.Cancel();
        _cts?.Dispose();
        base.OnFormClosing(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer? components = null;
    private PictureBox picIcon = null!;
    private Label lblTitle = null!;
    private Label lblReleaseNotesHeader = null!;
    private TextBox txtReleaseNotes = null!;
    private Button btnUpdateNow = null!;
    private Button btnRemindLater = null!;
    private Button btnSkipVersion = null!;
    private ProgressBar progressBar = null!;
    private Label lblProgress = null!;

    private void InitializeComponent()
    {
        picIcon = new PictureBox();
        lblTitle = new Label();
        lblReleaseNotesHeader = new Label();
        txtReleaseNotes = new TextBox();
        btnUpdateNow = new Button();
        btnRemindLater = new Button();
        btnSkipVersion = new Button();
        progressBar = new ProgressBar();
        lblProgress = new Label();
        ((System.ComponentModel.ISupportInitialize)picIcon).BeginInit();
        SuspendLayout();

        picIcon.BackColor = Color.Transparent;
        picIcon.Location = new Point(43, 49);
        picIcon.Margin = new Padding(6, 7, 6, 7);
        picIcon.Name = "picIcon";
        picIcon.Size = new Size(104, 98);
        picIcon.SizeMode = PictureBoxSizeMode.CenterImage;
        picIcon.TabIndex = 0;
        picIcon.TabStop = false;
        picIcon.Paint += PicIcon_Paint;

        lblTitle.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
        lblTitle.Location = new Point(173, 74);
        lblTitle.Margin = new Padding(6, 0, 6, 0);
        lblTitle.Name = "lblTitle";
        lblTitle.Size = new Size(758, 62);
        lblTitle.TabIndex = 1;
        lblTitle.Text = "New version available";

        lblReleaseNotesHeader.AutoSize = true;
        lblReleaseNotesHeader.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        lblReleaseNotesHeader.Location = new Point(43, 197);
        lblReleaseNotesHeader.Margin = new Padding(6, 0, 6, 0);
        lblReleaseNotesHeader.Name = "lblReleaseNotesHeader";
        lblReleaseNotesHeader.Size = new Size(180, 32);
        lblReleaseNotesHeader.TabIndex = 2;
        lblReleaseNotesHeader.Text = "Release Notes:";

        txtReleaseNotes.Location = new Point(43, 246);
        txtReleaseNotes.Margin = new Padding(6, 7, 6, 7);
        txtReleaseNotes.Multiline = true;
        txtReleaseNotes.Name = "txtReleaseNotes";
        txtReleaseNotes.ReadOnly = true;
        txtReleaseNotes.ScrollBars = ScrollBars.Vertical;
        txtReleaseNotes.Size = new Size(884, 191);
        txtReleaseNotes.TabIndex = 3;

        btnUpdateNow.BackColor = Color.FromArgb(85, 100, 255);
        btnUpdateNow.FlatStyle = FlatStyle.Flat;
        btnUpdateNow.ForeColor = Color.White;
        btnUpdateNow.Location = new Point(43, 591);
        btnUpdateNow.Margin = new Padding(6, 7, 6, 7);
        btnUpdateNow.Name = "btnUpdateNow";
        btnUpdateNow.Size = new Size(282, 74);
        btnUpdateNow.TabIndex = 6;
        btnUpdateNow.Text = "Update Now";
        btnUpdateNow.UseVisualStyleBackColor = false;
        btnUpdateNow.Click += BtnUpdateNow_Click;

        btnRemindLater.Location = new Point(347, 591);
        btnRemindLater.Margin = new Padding(6, 7, 6, 7);
        btnRemindLater.Name = "btnRemindLater";
        btnRemindLater.Size = new Size(282, 74);
        btnRemindLater.TabIndex = 7;
        btnRemindLater.Text = "Remind Later";
        btnRemindLater.Click += BtnRemindLater_Click;

        btnSkipVersion.Location = new Point(650, 591);
        btnSkipVersion.Margin = new Padding(6, 7, 6, 7);
        btnSkipVersion.Name = "btnSkipVersion";
        btnSkipVersion.Size = new Size(282, 74);
        btnSkipVersion.TabIndex = 8;
        btnSkipVersion.Text = "Skip Version";
        btnSkipVersion.Click += BtnSkipVersion_Click;

        progressBar.Location = new Point(43, 468);
        progressBar.Margin = new Padding(6, 7, 6, 7);
        progressBar.Name = "progressBar";
        progressBar.Size = new Size(888, 49);
        progressBar.TabIndex = 4;
        progressBar.Visible = false;

        lblProgress.AutoSize = true;
        lblProgress.ForeColor = Color.Gray;
        lblProgress.Location = new Point(43, 529);
        lblProgress.Margin = new Padding(6, 0, 6, 0);
        lblProgress.Name = "lblProgress";
        lblProgress.Size = new Size(0, 32);
        lblProgress.TabIndex = 5;
        lblProgress.Visible = false;

        AutoScaleDimensions = new SizeF(13F, 32F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(975, 702);
        Controls.Add(btnSkipVersion);
        Controls.Add(btnRemindLater);
        Controls.Add(btnUpdateNow);
        Controls.Add(lblProgress);
        Controls.Add(progressBar);
        Controls.Add(txtReleaseNotes);
        Controls.Add(lblReleaseNotesHeader);
        Controls.Add(lblTitle);
        Controls.Add(picIcon);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(6, 7, 6, 7);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "UpdateAvailableForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "GarreNia - Update";
        ((System.ComponentModel.ISupportInitialize)picIcon).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Draws the icon as a gradient circle with a white up arrow centred in the picture box.
    /// </summary>
    private void PicIcon_Paint(object? sender, PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        // The 1-pixel inset keeps the anti-aliased edge of the circle inside the control.
        var rect = new Rectangle(1, 1, picIcon.Width - 2, picIcon.Height - 2);

        using var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(
            rect,
            Color.FromArgb(85, 100, 255),
            Color.FromArgb(123, 64, 233),
            45f);
        g.FillEllipse(gradient, rect);

        using var pen = new Pen(Color.White, 2.5f);
        pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
        pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
        pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

        // For the 104×98 box, cx=52 and cy=49, so the chevron runs (44,51)→(52,41)→(60,51) and the
        // shaft runs from (52,41) to (52,59).
        var cx = picIcon.Width / 2;
        var cy = picIcon.Height / 2;
        g.DrawLines(pen, new[]
        {
            new Point(cx - 8, cy + 2),
            new Point(cx, cy - 8),
            new Point(cx + 8, cy + 2)
        });
        g.DrawLine(pen, new Point(cx, cy - 8), new Point(cx, cy + 10));
    }
}
