using GarreNia.Client.WinForms.Forms;
using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms;

static class Program
{
    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();

        var configService = new ConfigService();

        // Load config and init localization + log level early
        var config = configService.Load();
        // The log level and language are set first so that everything below logs and shows
        // messages in the configured language. Initialize also saves the language to the config
        // file, so on a first run the file can exist with no API key.
        LogService.Instance.CurrentLevel = config.LogLevel;
        LocalizationService.Instance.Initialize(config.Language);

        if (LogService.Instance.CurrentLevel != LogLevel.Off)
        {
            LogService.Instance.Info("GarreNia Client started", "Main");
            // Only the part before '?' is logged, so the token in a setup link never reaches the
            // log.
            LogService.Instance.Info($"Arguments: {string.Join(", ", args.Select(a => a.Split('?')[0]))}", "Main");
            LogService.Instance.Info($"Log level: {config.LogLevel}", "Main");
        }
        
        // Handle garrenia:// protocol URLs
        if (args.Length > 0 && args[0].StartsWith("garrenia://", StringComparison.OrdinalIgnoreCase))
        {
            // Protocol links are handled before the version barrier and the first-run login, and
            // nothing else runs after them.
            HandleProtocolUrl(args[0], configService);
            return;
        }

        // FORCE UPGRADE BARRIER — runs before anything else (file-arg or settings-mode)
        // If the running client is below the server's MinimumSupportedVersion, the user
        // is shown a blocking critical prompt and cannot reach the rest of the app.
        // Best-effort: if the server is unreachable or the version endpoint is missing,
        // we allow the user to continue.
        if (BlockIfBelowMinimum(configService))
            return;

        // Check if config exists (first run)
        if (!configService.ConfigExists())
        {
            // Show login form for first-time setup
            using var loginForm = new LoginForm();
            // Cancelling the first-run login ends the program without going on to any mode.
            if (loginForm.ShowDialog() != DialogResult.OK)
                return;

            // Reload config and apply log level
            config = configService.Load();
            // The language is not re-initialized here. Only the log level is taken from the
            // reloaded config.
            LogService.Instance.CurrentLevel = config.LogLevel;
        }

        // Background update check (non-blocking, respects 24h cooldown)
        // Its continuation comes back to this UI thread, whose windows below pump its messages.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        // This is async void and returns at its first await. It catches its own exceptions, so
        // none reach Main.
        CheckForUpdates(config, configService);

        // If no file provided, show config window
        if (args.Length == 0)
        {
            using var configForm = new ConfigForm();
            // ShowDialog runs its own message loop, which also carries the update check's
            // continuation.
            configForm.ShowDialog();
            return;
        }

        // File upload mode
        var filePath = args[0];

        if (!File.Exists(filePath))
        {
            var locService = LocalizationService.Instance;
            MessageBox.Show(
                locService.GetString("Messages.Error.FileNotFound", filePath),
                locService.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return;
        }

        using var form = new UploadProgressForm(filePath);
        // The message loop runs until the upload form closes.
        Application.Run(form);
    }

    /// <summary>
    /// Synchronously checks the server for MinimumSupportedVersion and shows a blocking
    /// critical update prompt if the local client version is below it.
    /// Returns true when the UI was shown (caller should halt before doing other work).
    /// Network/HTTP failures (server unreachable, old API without the new endpoint) are logged
    /// and treated as "allow launch" so the user is never bricked by version-check transients.
    /// </summary>
    private static bool BlockIfBelowMinimum(ConfigService configService)
    {
        try
        {
            // A read error from Load is caught below and the launch goes ahead.
            var config = configService.Load();
            // An empty ServerUrl, such as before first-run setup, falls back to the hosted server.
            var serverUrl = string.IsNullOrWhiteSpace(config.ServerUrl)
                ? "https://app.garrenia.example"
                : config.ServerUrl;
            var currentVersion = UpdateService.GetCurrentVersion();

            using var updateService = new UpdateService();
            // GetAwaiter().GetResult() is OK here: we are pre-WinForms message pump,
            // no UI context to deadlock with, and this is a brief blocking call.
            var result = updateService.CheckForUpdateAsync(serverUrl, currentVersion)
                .GetAwaiter().GetResult();

            // A failed check, or a version at or above the minimum, lets the launch continue.
            if (!result.Success || !result.BelowMinimum)
                return false;

            LogService.Instance.Warning(
                $"Client version {currentVersion} is below MinimumSupportedVersion {result.MinimumSupportedVersion}. Forcing upgrade.",
                "UPDATE");

            using var dialog = new UpdateAvailableForm(result, serverUrl);
            dialog.ShowDialog();

            // Regardless of whether they install via the in-dialog updater or bail to the
            // download page, we always exit the app — the running copy is unsupported.
            return true;
        }
        catch (Exception ex)
        {
            // Don't brick the user when the version endpoint is unreachable or this is a
            // pre-MinimumSupportedVersion server. Re-check happens on the next launch.
            LogService.Instance.Warning($"Force-upgrade check failed (allowing launch): {ex.Message}", "UPDATE");
            return false;
        }
    }
    
    /// <summary>
    /// Handle garrenia:// protocol URL
    /// Format: garrenia://setup?token=&lt;TOKEN&gt;&amp;server=&lt;SERVER_URL&gt;[&amp;tenant=&lt;TENANT_OID&gt;]
    /// The `server` parameter counts only in developer mode (GARRENIA_DEV_MODE=1).
    /// The optional `tenant` parameter pins subsequent requests to a chosen tenant.
    /// </summary>
    private static void HandleProtocolUrl(string url, ConfigService configService)
    {
        LogService.Instance.Info($"Handling protocol URL: {url.Split('?')[0]}", "Protocol");
        
        try
        {
            // A malformed link makes this throw. The exception is caught below and shown as an
            // error.
            var uri = new Uri(url);
            
            // Action is either the URL host (e.g., "setup" from "garrenia://setup?token=...") or the path
            if (uri.Host.Equals("setup", StringComparison.OrdinalIgnoreCase) ||
                uri.AbsolutePath.TrimStart('/').Equals("setup", StringComparison.OrdinalIgnoreCase))
            {
                // Parse query parameters
                var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
                // ParseQueryString decodes the values. A missing key gives null.
                var token = query["token"];
                var server = query["server"];
                var tenant = query["tenant"];

                if (string.IsNullOrEmpty(token))
                {
                    var locService = LocalizationService.Instance;
                    MessageBox.Show(
                        locService.GetString("Messages.Error.InvalidToken_Protocol"),
                        locService.GetString("Common.ErrorTitle"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // The hosted server, unless developer mode lets the link name another
                if (string.IsNullOrEmpty(server) || !AppConfig.IsDeveloperMode)
                {
                    // Outside developer mode, a server named in the link is always replaced.
                    server = "https://app.garrenia.example";
                }

                // Process setup token
                // The message loop keeps the program up until the exchange and its message box end.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // The context is set first for two reasons. The exchange's awaits must resume on
                // this thread, and FromCurrentSynchronizationContext throws when no context is
                // set. ContinueWith runs whether the task succeeds or fails, so the loop always
                // ends.
                ProcessSetupToken(token, server, tenant, configService)
                    .ContinueWith(_ => Application.ExitThread(), TaskScheduler.FromCurrentSynchronizationContext());
                // With no main form, the loop ends only through the ExitThread call above.
                Application.Run();
            }
            else
            {
                // Only the host is shown here, not the query with its token.
                var locService = LocalizationService.Instance;
                MessageBox.Show(
                    locService.GetString("Messages.Error.ErrorWithMessage", $"Unrecognized action: {uri.Host}"),
                    locService.GetString("Common.AppName"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, never the link itself.
            LogService.Instance.Error($"Protocol URL handling failed: {ex.Message}", "Protocol");
            var locService = LocalizationService.Instance;
            MessageBox.Show(
                locService.GetString("Messages.Error.ErrorWithMessage", ex.Message),
                locService.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
    
    /// <summary>
    /// Check for updates in background and show UpdateAvailableForm if needed.
    /// Respects 24h cooldown (LastUpdateCheck) and user's SkippedVersion (except for critical).
    /// </summary>
    private static async void CheckForUpdates(AppConfig config, ConfigService configService)
    {
        // Being async void, any exception that escaped here would surface on the UI thread, so
        // every failure is caught and only logged.
        try
        {
            // Respect 24h cooldown
            if (config.LastUpdateCheck.HasValue &&
                (DateTime.UtcNow - config.LastUpdateCheck.Value).TotalHours < 24)
            {
                // Checks within 24 hours are skipped: a check at 10:00 means the next one runs at
                // 10:00 the following day or later. A stored time in the future also counts as
                // under 24 hours.
                LogService.Instance.Debug("Skipping update check (last check < 24h ago)", "UPDATE");
                return;
            }

            var currentVersion = UpdateService.GetCurrentVersion();
            LogService.Instance.Debug($"Checking for updates (current: {currentVersion})", "UPDATE");

            using var updateService = new UpdateService();
            var result = await updateService.CheckForUpdateAsync(config.ServerUrl, currentVersion);

            // Always update last check time (even if no update or error)
            config.LastUpdateCheck = DateTime.UtcNow;
            // An exception from the check skips this save, so the next launch checks again.
            configService.Save(config);

            if (!result.Success || !result.UpdateAvailable)
                return;

            // Skip if user chose this version before (never skip critical)
            if (!result.IsCritical &&
                !string.IsNullOrEmpty(config.SkippedVersion) &&
                config.SkippedVersion == result.LatestVersion)
            {
                LogService.Instance.Debug($"Skipping version {result.LatestVersion} (user chose to skip)", "UPDATE");
                return;
            }

            // Show update dialog sync on UI thread
            using var dialog = new UpdateAvailableForm(result, config.ServerUrl);
            // After the await, this resumes on the UI thread through the WindowsForms context set
            // in Main, so showing the dialog there is valid.
            dialog.ShowDialog();

            // Persist skip decision
            if (dialog.UpdateApplied)
            {
                config.SkippedVersion = result.LatestVersion; // remember what we installed
                configService.Save(config);
                // The updater replaces this program once it has exited; under Mono the dialog's
                // Application.Exit ends only the dialog's own loop, not the window's under it.
                Environment.Exit(0);
            }
            else if (dialog.UserSkippedVersion)
            {
                config.SkippedVersion = result.LatestVersion;
                configService.Save(config);
            }

            // Critical update not applied → close current instance
            if (result.IsCritical && !dialog.UpdateApplied)
            {
                LogService.Instance.Warning("Critical update dismissed, closing application.", "UPDATE");
                // Exit closes every open form and ends every message loop on this thread.
                Application.Exit();
            }
        }
        catch (Exception ex)
        {
            LogService.Instance.Warning($"Update check failed: {ex.Message}", "UPDATE");
        }
    }

    /// <summary>
    /// Process setup token from protocol URL
    /// Exchanges token for API key and saves config
    /// </summary>
    private static async Task ProcessSetupToken(string token, string serverUrl, string? preferredTenantOid, ConfigService configService)
    {
        using var loginService = new LoginService();
        
        // Show loading indicator
        var loc = LocalizationService.Instance;
        // Without a control box, the user cannot close this window while the exchange runs.
        var waitForm = new Form
        {
            Text = loc.GetString("Common.AppName"),
            Size = new System.Drawing.Size(400, 150),
            StartPosition = FormStartPosition.CenterScreen,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            MaximizeBox = false,
            MinimizeBox = false,
            ControlBox = false
        };
        var waitLabel = new Label
        {
            Text = loc.GetString("Forms.LoginForm.ValidatingToken"),
            Dock = DockStyle.Fill,
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
            Font = new System.Drawing.Font("Segoe UI", 12f)
        };
        waitForm.Controls.Add(waitLabel);
        waitForm.Show();
        // DoEvents lets the window paint before the await, since no message loop is running yet.
        Application.DoEvents();
        
        try
        {
            var result = await loginService.ExchangeSetupTokenAsync(serverUrl, token, Environment.MachineName, preferredTenantOid);
            
            // The wait window is closed before any message box so that it does not sit behind it.
            waitForm.Close();
            
            if (result.Success)
            {
                // Save config with API key
                var config = new AppConfig
                {
                    ServerUrl = result.ServerUrl ?? serverUrl,
                    ApiKey = result.ApiKey,
                    ShowNotifications = true,
                    AutoCopyToClipboard = true,
                    CheckForDuplicates = true,
                    RequireAccessCode = false
                };
                
                configService.Save(config);
                
                // Create Windows Explorer "Send to" context menu shortcut
                // This allows right-click → Send to → GarreNia
                var shellService = new ShellIntegrationService();
                // The shortcut is created only when missing, so a repeated setup leaves an
                // existing one alone.
                if (!shellService.SendToShortcutExists())
                {
                    shellService.CreateSendToShortcut();
                }
                
                // Show success message
                MessageBox.Show(
                    loc.GetString("Forms.LoginForm.SetupCompleted", result.TenantName, result.UserName),
                    loc.GetString("Common.AppName"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                // Handle specific error codes
                if (result.ErrorCode == "CLIENT_OUTDATED")
                {
                    // Client is outdated - show update dialog
                    var updateResult = new UpdateCheckResult
                    {
                        Success = true,
                        UpdateAvailable = true,
                        IsCritical = true,
                        DownloadUrl = result.DownloadUrl
                    };
                    updateResult.ReleaseNotes = result.ErrorMessage ?? loc.GetString("Messages.Error.ClientOutdated");
                    updateResult.LatestVersion = "";
                    
                    using var updateDialog = new UpdateAvailableForm(updateResult, serverUrl);
                    updateDialog.ShowDialog();
                    return;
                }
                
                // Unknown codes show the server's message, or a generic text when there is none.
                var errorMessage = result.ErrorCode switch
                {
                    "INVALID_TOKEN" => loc.GetString("Messages.Error.InvalidToken"),
                    "TENANT_INACTIVE" => loc.GetString("Messages.Error.TenantInactive"),
                    "CONNECTION_ERROR" => loc.GetString("Messages.Error.ConnectionError", result.ErrorMessage ?? ""),
                    _ => result.ErrorMessage ?? loc.GetString("Messages.Error.UnknownError")
                };
                
                MessageBox.Show(
                    errorMessage,
                    loc.GetString("Common.ErrorTitle"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        catch (Exception ex)
        {
            waitForm.Close();
            
            LogService.Instance.Error($"Setup token processing failed: {ex.Message}", "Protocol");
            
            MessageBox.Show(
                loc.GetString("Messages.Error.ErrorWithMessage", ex.Message),
                loc.GetString("Common.ErrorTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
