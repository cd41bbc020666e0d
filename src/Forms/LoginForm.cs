/*
 * Runs the sign-in dialog, which gets an API key in one of three ways: a browser OAuth flow that
 * reports back to a local callback listener, email and password login, or a pasted API key. Each
 * successful path ends in SaveConfigAndFinish, which stores a new AppConfig, makes sure the Send
 * To shortcut exists, sets ResultConfig and closes with DialogResult.OK. A CLIENT_OUTDATED error
 * from the password or key path opens a forced-update dialog instead and closes with Cancel. The
 * Advanced link hands setup to ConfigForm and reloads what was stored. The services exist only at
 * run time, so the designer can open the form without them.
 */
using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Forms;

public partial class LoginForm : Form
{
    private readonly LoginService _loginService;
    private readonly ConfigService _configService;
    private readonly ShellIntegrationService _shellService;
    /// <summary>
    /// Token source for the OAuth wait in progress. Starting a new flow cancels the previous token
    /// before replacing it, so an older wait is told to stop.
    /// </summary>
    private CancellationTokenSource? _oauthCts;

    /// <summary>
    /// Set just before the form closes with OK, either to the config built in SaveConfigAndFinish
    /// or to the one reloaded after ConfigForm. It stays null when the dialog ends any other way.
    /// </summary>
    public AppConfig? ResultConfig { get; private set; }

    public LoginForm()
    {
        InitializeComponent();
        // At design time the services, localization and the provider request are all skipped, and
        // the readonly service fields stay null.
        if (System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime)
        {
            _loginService = new LoginService();
            _configService = new ConfigService();
            _shellService = new ShellIntegrationService();
            // Must follow InitializeComponent, because it writes into the controls that method
            // creates.
            ApplyLocalization();
            // Load OAuth provider availability asynchronously
            _ = LoadOAuthProvidersAsync();
        }
    }

    /// <summary>
    /// Replaces the designer's English texts with strings looked up by key. The same SignInButton
    /// and ConnectButton keys are used again to restore those buttons after a request.
    /// </summary>
    private void ApplyLocalization()
    {
        var loc = LocalizationService.Instance;

        Text = loc.GetString("Forms.LoginForm.Title");
        lblTitle.Text = loc.GetString("Forms.LoginForm.TitleLabel");
        lblSubtitle.Text = loc.GetString("Forms.LoginForm.SignInSubtitle");
        btnGoogle.Text = loc.GetString("Forms.LoginForm.GoogleButton");
        btnMicrosoft.Text = loc.GetString("Forms.LoginForm.MicrosoftButton");
        lblOr.Text = loc.GetString("Common.Or");
        lblEmail.Text = loc.GetString("Forms.LoginForm.EmailLabel");
        lblPassword.Text = loc.GetString("Forms.LoginForm.PasswordLabel");
        btnSignIn.Text = loc.GetString("Forms.LoginForm.SignInButton");
        lnkApiKey.Text = loc.GetString("Forms.LoginForm.ApiKeyLink");
        lblApiKey.Text = loc.GetString("Forms.LoginForm.ApiKeyLabel");
        btnConnect.Text = loc.GetString("Forms.LoginForm.ConnectButton");
        lblApiKeyHelp.Text = loc.GetString("Forms.LoginForm.ApiKeyHelp");
        lnkAdvanced.Text = loc.GetString("Forms.LoginForm.AdvancedLink");
    }

    /// <summary>
    /// Started from the constructor without being awaited, so both provider buttons stay visible
    /// until the list arrives. Each button then stays only if the list contains its exact name. Any
    /// exception hides both buttons and the "or" separator.
    /// </summary>
    private async Task LoadOAuthProvidersAsync()
    {
        try
        {
            var serverUrl = GetServerUrl();
            var providers = await _loginService.GetOAuthProvidersAsync(serverUrl);

            btnGoogle.Visible = providers.Contains("Google");
            btnMicrosoft.Visible = providers.Contains("Microsoft");

            if (!btnGoogle.Visible && !btnMicrosoft.Visible)
            {
                lblOr.Visible = false;
            }
        }
        catch
        {
            // If we can't load providers, hide OAuth buttons
            btnGoogle.Visible = false;
            btnMicrosoft.Visible = false;
            lblOr.Visible = false;
        }
    }

    private void BtnGoogle_Click(object? sender, EventArgs e)
    {
        StartOAuthFlow("google");
    }

    private void BtnMicrosoft_Click(object? sender, EventArgs e)
    {
        StartOAuthFlow("microsoft");
    }

    private async void StartOAuthFlow(string provider)
    {
        var loc = LocalizationService.Instance;

        // Cancelling the old wait first means a second click does not leave two listeners waiting
        // on the same token.
        _oauthCts?.Cancel();
        _oauthCts = new CancellationTokenSource();

        // The listener is disposed when the method exits, whether it succeeds, fails or throws.
        using var listener = new OAuthListenerService();
        try
        {
            listener.Start();

            var serverUrl = GetServerUrl();
            // With provider "google" and a listener on port 51234, this becomes the server URL
            // plus /api/oauth/login/google?source=desktop&callback_port=51234.
            var browserUrl = $"{serverUrl}/api/oauth/login/{provider}?source=desktop&callback_port={listener.Port}";

            // Open the OAuth login URL in the default browser
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(browserUrl) { UseShellExecute = true });

            // Update UI to show we're waiting
            SetOAuthWaitingState(true, loc.GetString("Forms.LoginForm.OAuthWaiting"));

            // Wait for the callback
            var result = await listener.WaitForCallbackAsync(TimeSpan.FromMinutes(2), _oauthCts.Token);

            // Clears the waiting state before any dialog is shown, so the controls come back on
            // both success and failure.
            SetOAuthWaitingState(false);

            if (result.Success)
            {
                // Unlike the password and key paths, this uses the form's own server URL and not
                // one from the result. Missing tenant or user names become empty strings.
                SaveConfigAndFinish(
                    GetServerUrl(), result.ApiKey!, result.TenantName ?? "", result.UserName ?? "");
            }
            else
            {
                MessageBox.Show(
                    result.ErrorMessage ?? loc.GetString("Messages.Error.UnknownError"),
                    loc.GetString("Forms.LoginForm.ErrorTitle"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            SetOAuthWaitingState(false);
            MessageBox.Show(
                loc.GetString("Messages.Error.ErrorWithMessage", ex.Message),
                loc.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Disables the provider buttons, the email and password inputs and the API-key link while a
    /// callback is pending. The status label is shown only while waiting, and it is cleared when no
    /// message is passed.
    /// </summary>
    private void SetOAuthWaitingState(bool waiting, string? message = null)
    {
        btnGoogle.Enabled = !waiting;
        btnMicrosoft.Enabled = !waiting;
        btnSignIn.Enabled = !waiting;
        txtEmail.Enabled = !waiting;
        txtPassword.Enabled = !waiting;
        lnkApiKey.Enabled = !waiting;
        lblOAuthStatus.Text = message ?? "";
        lblOAuthStatus.Visible = waiting;
    }

    /// <summary>
    /// Enter moves focus to the password box. SuppressKeyPress keeps the key from reaching the text
    /// box.
    /// </summary>
    private void TxtEmail_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            txtPassword.Focus();
            e.Handled = true;
            e.SuppressKeyPress = true;
        }
    }

    private void TxtPassword_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            // Calls the handler only while the button is enabled. This stops Enter from starting a
            // second login during a request or during an OAuth wait.
            if (btnSignIn.Enabled)
                BtnSignIn_Click(sender, e);
            e.Handled = true;
            e.SuppressKeyPress = true;
        }
    }

    private async void BtnSignIn_Click(object? sender, EventArgs e)
    {
        var loc = LocalizationService.Instance;
        // The email is trimmed but the password is used exactly as typed.
        var email = txtEmail.Text?.Trim();
        var password = txtPassword.Text;

        if (string.IsNullOrEmpty(email))
        {
            MessageBox.Show(loc.GetString("Forms.LoginForm.ErrorEnterUsername"), loc.GetString("Common.AppName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txtEmail.Focus();
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            MessageBox.Show(loc.GetString("Forms.LoginForm.ErrorEnterPassword"), loc.GetString("Common.AppName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txtPassword.Focus();
            return;
        }

        // The finally block restores the button's state and label, including after the
        // CLIENT_OUTDATED return below.
        btnSignIn.Enabled = false;
        btnSignIn.Text = loc.GetString("Forms.LoginForm.SigningIn");

        try
        {
            var result = await _loginService.LoginAsync(GetServerUrl(), email, password);

            if (result.Success)
            {
                // Uses the server URL returned by the service when there is one, otherwise the
                // built-in URL.
                SaveConfigAndFinish(
                    result.ServerUrl ?? GetServerUrl(), result.ApiKey!, result.TenantName!, result.UserName!);
            }
            else
            {
                // Checked before the message mapping, because an outdated client gets the update
                // dialog instead of an error box.
                if (result.ErrorCode == "CLIENT_OUTDATED")
                {
                    ShowForcedUpdate(result.DownloadUrl, result.ErrorMessage);
                    return;
                }

                // Known codes map to localized texts, and CONNECTION_ERROR includes the service's
                // message. Any other code shows the server's message, or a generic text if there
                // is none.
                var errorMessage = result.ErrorCode switch
                {
                    "INVALID_CREDENTIALS" => loc.GetString("Messages.Error.InvalidCredentials"),
                    "USER_NOT_IN_TENANT" => loc.GetString("Messages.Error.UserNotInTenant"),
                    "TENANT_INACTIVE" => loc.GetString("Messages.Error.TenantInactive"),
                    "CONNECTION_ERROR" => loc.GetString("Messages.Error.ConnectionError", result.ErrorMessage ?? ""),
                    _ => result.ErrorMessage ?? loc.GetString("Messages.Error.UnknownError")
                };
                MessageBox.Show(errorMessage, loc.GetString("Forms.LoginForm.LoginErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(loc.GetString("Messages.Error.ErrorWithMessage", ex.Message), loc.GetString("Common.ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            btnSignIn.Enabled = true;
            btnSignIn.Text = loc.GetString("Forms.LoginForm.SignInButton");
        }
    }

    /// <summary>
    /// The link toggles the panel, and focus moves to the key box only when the panel opens.
    /// </summary>
    private void LnkApiKey_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        apiKeyPanel.Visible = !apiKeyPanel.Visible;
        if (apiKeyPanel.Visible)
        {
            txtApiKey.Focus();
        }
    }

    private void TxtApiKey_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            if (btnConnect.Enabled)
                BtnConnect_Click(sender, e);
            e.Handled = true;
            e.SuppressKeyPress = true;
        }
    }

    private async void BtnConnect_Click(object? sender, EventArgs e)
    {
        var loc = LocalizationService.Instance;
        var apiKey = txtApiKey.Text?.Trim();

        if (string.IsNullOrEmpty(apiKey))
        {
            MessageBox.Show(loc.GetString("Forms.LoginForm.ErrorEnterApiKey"), loc.GetString("Common.AppName"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txtApiKey.Focus();
            return;
        }

        btnConnect.Enabled = false;
        btnConnect.Text = loc.GetString("Forms.LoginForm.Connecting");

        try
        {
            var result = await _loginService.ValidateApiKeyAsync(GetServerUrl(), apiKey);

            if (result.Success)
            {
                SaveConfigAndFinish(
                    result.ServerUrl ?? GetServerUrl(), result.ApiKey!, result.TenantName!, result.UserName!);
            }
            else
            {
                if (result.ErrorCode == "CLIENT_OUTDATED")
                {
                    ShowForcedUpdate(result.DownloadUrl, result.ErrorMessage);
                    return;
                }

                // INVALID_KEY reuses the invalid-credentials text. This map has no
                // USER_NOT_IN_TENANT case.
                var errorMessage = result.ErrorCode switch
                {
                    "INVALID_KEY" => loc.GetString("Messages.Error.InvalidCredentials"),
                    "TENANT_INACTIVE" => loc.GetString("Messages.Error.TenantInactive"),
                    "CONNECTION_ERROR" => loc.GetString("Messages.Error.ConnectionError", result.ErrorMessage ?? ""),
                    _ => result.ErrorMessage ?? loc.GetString("Messages.Error.UnknownError")
                };
                MessageBox.Show(errorMessage, loc.GetString("Forms.LoginForm.ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(loc.GetString("Messages.Error.ErrorWithMessage", ex.Message), loc.GetString("Common.ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            btnConnect.Enabled = true;
            btnConnect.Text = loc.GetString("Forms.LoginForm.ConnectButton");
        }
    }

    /// <summary>
    /// When ConfigForm returns OK, the stored config is read back through ConfigService.Load,
    /// because ConfigForm does not return one.
    /// </summary>
    private void LnkAdvanced_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        using var configForm = new ConfigForm();
        if (configForm.ShowDialog(this) == DialogResult.OK)
        {
            ResultConfig = _configService.Load();
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// Builds an UpdateCheckResult marked available and critical from the login error, so that
    /// UpdateAvailableForm can be reused. The release notes hold the server's message, and the
    /// version is left empty because none is known.
    /// </summary>
    private void ShowForcedUpdate(string? downloadUrl, string? message)
    {
        var loc = LocalizationService.Instance;
        var fakeInfo = new UpdateCheckResult
        {
            Success = true,
            UpdateAvailable = true,
            IsCritical = true,
            DownloadUrl = downloadUrl
        };
        fakeInfo.ReleaseNotes = message ?? loc.GetString("Messages.Error.ClientOutdated");
        fakeInfo.LatestVersion = "";

        using var updateForm = new UpdateAvailableForm(fakeInfo, GetServerUrl());
        updateForm.ShowDialog(this);
        // Under Mono the dialog's Application.Exit ends only its own loop, not this window's.
        if (updateForm.UpdateApplied)
            Environment.Exit(0);

        // After update form closes, allow app to exit
        DialogResult = DialogResult.Cancel;
        // Closing with Cancel leaves ResultConfig null.
        Close();
    }

    /// <summary>
    /// Only developer mode reads the GARRENIA_SERVER variable. If it is unset, the built-in URL is
    /// used.
    /// </summary>
    private static string GetServerUrl()
    {
        // In developer mode, allow overriding with environment variable
        if (AppConfig.IsDeveloperMode)
        {
            return Environment.GetEnvironmentVariable("GARRENIA_SERVER")
                ?? "https://app.garrenia.example";
        }
        return "https://app.garrenia.example";
    }

    private void SaveConfigAndFinish(string serverUrl, string apiKey, string tenantName, string userName)
    {
        var loc = LocalizationService.Instance;

        // A new config is built instead of merging with stored settings. Only these six properties
        // are set, and the rest keep their defaults.
        var config = new AppConfig
        {
            ServerUrl = serverUrl,
            ApiKey = apiKey,
            ShowNotifications = true,
            AutoCopyToClipboard = true,
            CheckForDuplicates = true,
            RequireAccessCode = false
        };

        // All three callers run this inside a try block. If Save or the shortcut step throws, the
        // caller shows the error and the form stays open with ResultConfig unset.
        _configService.Save(config);

        // Create Send To shortcut if it doesn't exist
        if (!_shellService.SendToShortcutExists())
        {
            _shellService.CreateSendToShortcut();
        }

        ResultConfig = config;

        MessageBox.Show(
            loc.GetString("Forms.LoginForm.SetupCompleted", tenantName ?? "", userName ?? ""),
            loc.GetString("Common.AppName"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);

        // Setting DialogResult to OK tells the caller that ResultConfig now holds the saved
        // config.
        DialogResult = DialogResult.OK;
        Close();
    }
}
