/*
 * Edits and persists the client's settings through a dialog whose controls are built in
 * InitializeComponent. Outside the designer, the constructor creates the config, upload and
 * shell-shortcut services, subscribes to the shared localization service, fills the controls from
 * the stored config and then applies translated text. Picking a language switches the app language
 * at once, and the resulting LanguageChanged event re-runs ApplyLocalization on the UI thread.
 * Test connection uses the unsaved text box values. Save and close validates the inputs, builds a
 * new AppConfig, saves it, syncs the 'Send to' shortcut and closes with DialogResult.OK. Dispose
 * unsubscribes from the localization event.
 */
using GarreNia.Client.WinForms.Services;

using System.ComponentModel;
using System.Windows.Forms;

namespace GarreNia.Client.WinForms.Forms;

/// <summary>
/// Configuration form for GarreNia settings.
/// </summary>
[DesignerCategory("Form")]
public partial class ConfigForm : Form
{
    /// <summary>
    /// Minimum allowed length for the access password on the configuration form.
    /// </summary>
    private const int MinAccessPasswordLength = 6;

    /// <summary>
    /// Maximum allowed length for the access password on the configuration form.
    /// </summary>
    private const int MaxAccessPasswordLength = 128;

    /// <summary>
    /// These three stay null in the designer host and are assigned only in the runtime branch of
    /// the constructor, so every handler that uses them assumes that branch ran.
    /// </summary>
    private ConfigService _configService = null!;
    private UploadService _uploadService = null!;
    private ShellIntegrationService _shellService = null!;

    /// <summary>
    /// Initializes a new instance of the ConfigForm class.
    /// </summary>
    public ConfigForm()
    {
        InitializeComponent();

        // In the designer host the icon, config, and upload services are not constructed.
        if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
        {
            Icon = AppResources.AppIcon;

            _configService = new ConfigService();
            _uploadService = new UploadService();
            _shellService = new ShellIntegrationService();
            LocalizationService.Instance.LanguageChanged += OnLanguageChanged;

            // Show server URL only in developer mode or when the Shift key is held while opening
            bool showServerUrl = Models.AppConfig.IsDeveloperMode ||
                                 (ModifierKeys & Keys.Shift) == Keys.Shift;
            lblServer.Visible = showServerUrl;
            txtServerUrl.Visible = showServerUrl;

            // LoadConfig has to run before ApplyLocalization, because ApplyLocalization rebuilds
            // the log level items and restores whatever index LoadConfig selected.
            LoadConfig();
            ApplyLocalization();
        }
    }

    private void LoadConfig()
    {
        var config = _configService.Load();

        txtServerUrl.Text = config.ServerUrl;
        txtApiKey.Text = config.ApiKey;
        chkShowNotifications.Checked = config.ShowNotifications;
        chkAutoCopyClipboard.Checked = config.AutoCopyToClipboard;
        chkRequireAccessCode.Checked = config.RequireAccessCode;
        txtAccessPassword.Text = config.AccessPassword;
        // The stored limit is clamped to the control's 0..100000 range, since assigning an
        // out-of-range Value to a NumericUpDown throws; for example, a stored -5 loads as 0 and
        // 250000 loads as 100000.
        numMaxDownloads.Value =
            Math.Clamp(config.MaxDownloads, (int)numMaxDownloads.Minimum, (int)numMaxDownloads.Maximum);
        chkCheckDuplicates.Checked = config.CheckForDuplicates;
        // The checkbox reflects whether the shortcut actually exists on disk, not a stored
        // setting; BtnSave_Click creates or removes the shortcut to match it.
        chkIntegrateSendTo.Checked = _shellService.SendToShortcutExists();
        chkCompressBeforeUpload.Checked = config.CompressBeforeUpload;

        // This is called explicitly because assigning Checked earlier only raises CheckedChanged
        // when the value actually changes.
        UpdateAccessCodeOptionsState();

        // Select language in combo box: English=0, Español=1, Português=2
        cmbLanguage.SelectedIndex = config.Language switch
        {
            "es" => 1,
            "pt" => 2,
            _ => 0
        };
        // The enum's numeric value is used directly as the item position, so the item order
        // Disabled, Errors, Warnings, Info, Debug, Verbose must match the LogLevel ordinals.
        cmbLogLevel.SelectedIndex = (int)config.LogLevel;
    }

    private void ApplyLocalization()
    {
        var loc = LocalizationService.Instance;

        // Form title
        Text = loc.GetString("Forms.ConfigForm.Title");

        // Connection Section
        grpConnection.Text = loc.GetString("Forms.ConfigForm.ConnectionGroup");
        lblServer.Text = loc.GetString("Forms.ConfigForm.ServerLabel");
        lblApiKey.Text = loc.GetString("Forms.ConfigForm.ApiKeyLabel");

        // Options Section
        grpOptions.Text = loc.GetString("Forms.ConfigForm.OptionsGroup");
        chkShowNotifications.Text = loc.GetString("Forms.ConfigForm.ShowNotifications");
        chkAutoCopyClipboard.Text = loc.GetString("Forms.ConfigForm.AutoCopyClipboard");
        chkRequireAccessCode.Text = loc.GetString("Forms.ConfigForm.RequireAccessCode");
        lblAccessPassword.Text = loc.GetString("Forms.ConfigForm.AccessPasswordLabel");
        lblMaxDownloads.Text = loc.GetString("Forms.ConfigForm.MaxDownloadsLabel");
        chkCheckDuplicates.Text = loc.GetString("Forms.ConfigForm.CheckDuplicates");
        chkIntegrateSendTo.Text = loc.GetString("Forms.ConfigForm.IntegrateSendTo");
        chkCompressBeforeUpload.Text = loc.GetString("Forms.ConfigForm.CompressBeforeUpload");
        lblLanguage.Text = loc.GetString("Forms.ConfigForm.LanguageLabel");

        // Update the log level combo box items with localized strings
        lblLogLevel.Text = loc.GetString("Forms.ConfigForm.LogLevelLabel");
        // Items.Clear resets SelectedIndex to -1, so the index is saved first and restored after
        // the translated items are added. This keeps the user's choice across a language switch.
        int previousLogLevelIndex = cmbLogLevel.SelectedIndex;
        cmbLogLevel.Items.Clear();
        cmbLogLevel.Items.AddRange(new object[]
        {
            loc.GetString("Forms.ConfigForm.LogLevelDisabled"), // 0 - Off
            loc.GetString("Forms.ConfigForm.LogLevelError"), // 1 - Error
            loc.GetString("Forms.ConfigForm.LogLevelWarning"), // 2 - Warning
            loc.GetString("Forms.ConfigForm.LogLevelInfo"), // 3 - Info
            loc.GetString("Forms.ConfigForm.LogLevelDebug"), // 4 - Debug
            loc.GetString("Forms.ConfigForm.LogLevelVerbose") // 5 - Verbose
        });
        cmbLogLevel.SelectedIndex = previousLogLevelIndex;

        // Buttons
        btnTest.Text = loc.GetString("Forms.ConfigForm.TestButton");
        btnSave.Text = loc.GetString("Forms.ConfigForm.SaveButton");
        btnCancel.Text = loc.GetString("Forms.ConfigForm.CancelButton");
    }

    private void ChkRequireAccessCode_CheckedChanged(object? sender, EventArgs e)
    {
        UpdateAccessCodeOptionsState();
    }

    /// <summary>
    /// Enables or disables the additional server-side access code inputs depending
    /// on whether the access code requirement is turned on.
    /// </summary>
    private void UpdateAccessCodeOptionsState()
    {
        bool enabled = chkRequireAccessCode.Checked;
        lblAccessPassword.Enabled = enabled;
        txtAccessPassword.Enabled = enabled;
        lblMaxDownloads.Enabled = enabled;
        numMaxDownloads.Enabled = enabled;
    }

    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        // Reapply localized strings to all controls when language changes
        if (InvokeRequired)
        {
            // LanguageChanged may be raised on another thread. The handler re-invokes itself on
            // the UI thread, where InvokeRequired is false, so the control updates happen there.
            Invoke(() => OnLanguageChanged(sender, e));
            return;
        }

        ApplyLocalization();
    }

    private void CmbLanguage_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Change language immediately when selection changes (before saving)
        // English=0, Español=1, Português=2
        string newLanguage = cmbLanguage.SelectedIndex switch
        {
            1 => "es",
            2 => "pt",
            _ => "en"
        };

        // The comparison skips calling SetLanguage when the selection already matches the current
        // language, as happens when LoadConfig selects the stored language.
        if (newLanguage != LocalizationService.Instance.CurrentLanguage)
        {
            LocalizationService.Instance.SetLanguage(newLanguage);
        }
    }

    private async void BtnTest_Click(object? sender, EventArgs e)
    {
        var loc = LocalizationService.Instance;

        // Disabling the button stops a second click from starting another test while one is
        // awaited. The finally block re-enables it and restores its caption whether the test
        // succeeds, fails or throws.
        btnTest.Enabled = false;
        string originalText = btnTest.Text;
        btnTest.Text = loc.GetString("Forms.ConfigForm.Testing");

        try
        {
            // The test uses the current, unsaved text box values, so settings can be checked
            // before they are saved.
            bool success = await _uploadService.TestConnectionAsync(txtServerUrl.Text, txtApiKey.Text);

            if (success)
            {
                MessageBox.Show(
                    loc.GetString("Forms.ConfigForm.ConnectionSuccessful"),
                    loc.GetString("Common.AppName"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(
                    loc.GetString("Forms.ConfigForm.ConnectionError"),
                    loc.GetString("Common.ErrorTitle"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                loc.GetString("Messages.Error.ConnectionError", ex.Message),
                loc.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
        finally
        {
            btnTest.Enabled = true;
            btnTest.Text = originalText;
        }
    }

    private void BtnSave_Click(object? sender, EventArgs e)
    {
        var loc = LocalizationService.Instance;

        // Validate inputs
        if (txtServerUrl.Visible && string.IsNullOrWhiteSpace(txtServerUrl.Text))
        {
            MessageBox.Show(
                loc.GetString("Forms.ConfigForm.ErrorEnterServer"),
                loc.GetString("Common.AppName"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            txtServerUrl.Focus();
            return;
        }

        if (string.IsNullOrWhiteSpace(txtApiKey.Text))
        {
            MessageBox.Show(
                loc.GetString("Forms.ConfigForm.ErrorEnterApiKey"),
                loc.GetString("Common.AppName"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            txtApiKey.Focus();
            return;
        }

        // The additional access password is optional, but when one is provided it must fall
        // within the allowed length limits.
        string accessPassword = chkRequireAccessCode.Checked ? txtAccessPassword.Text : string.Empty;
        if (accessPassword.Length > 0 &&
            (accessPassword.Length < MinAccessPasswordLength || accessPassword.Length > MaxAccessPasswordLength))
        {
            MessageBox.Show(
                loc.GetString(
                    "Forms.ConfigForm.ErrorAccessPasswordLength",
                    MinAccessPasswordLength,
                    MaxAccessPasswordLength),
                loc.GetString("Common.AppName"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            txtAccessPassword.Focus();
            return;
        }

        // Create config
        string serverUrl = txtServerUrl.Visible || !string.IsNullOrWhiteSpace(txtServerUrl.Text)
            ? txtServerUrl.Text.Trim()
            : "https://app.garrenia.example";

        var config = new Models.AppConfig
        {
            ServerUrl = serverUrl,
            ApiKey = txtApiKey.Text.Trim(),
            ShowNotifications = chkShowNotifications.Checked,
            AutoCopyToClipboard = chkAutoCopyClipboard.Checked,
            RequireAccessCode = chkRequireAccessCode.Checked,
            AccessPassword = accessPassword,
            MaxDownloads = chkRequireAccessCode.Checked ? (int)numMaxDownloads.Value : 0,
            CheckForDuplicates = chkCheckDuplicates.Checked,
            CompressBeforeUpload = chkCompressBeforeUpload.Checked,
            Language = cmbLanguage.SelectedIndex switch
            {
                1 => "es",
                2 => "pt",
                _ => "en"
            },
            LogLevel = (LogLevel)cmbLogLevel.SelectedIndex
        };

        try
        {
            // The config is saved before the shortcut is changed. If Save throws, the shortcut is
            // left alone and the dialog stays open. If a shortcut call throws after a successful
            // save, the settings are already written but the dialog still stays open with an
            // error.
            _configService.Save(config);

            // Apply Windows integration settings
            if (chkIntegrateSendTo.Checked)
            {
                // The existence check keeps an existing shortcut from being recreated. Removal is
                // requested whenever the box is unchecked, even if no shortcut exists.
                if (!_shellService.SendToShortcutExists())
                {
                    _shellService.CreateSendToShortcut();
                }
            }
            else
            {
                _shellService.RemoveSendToShortcut();
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                loc.GetString("Messages.Error.ErrorWithMessage", ex.Message),
                loc.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }

    private void BtnCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            _uploadService?.Dispose();

            // Unsubscribe from language changes (only subscribed outside the designer)
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // The localization service is a shared instance whose event holds a reference to
                // this form. Without this removal, a later language change would call
                // ApplyLocalization on a disposed form.
                LocalizationService.Instance.LanguageChanged -= OnLanguageChanged;
            }
        }

        base.Dispose(disposing);
    }
}
