/*
 * Exercises the client's sign-in paths against a test server started fresh for each test.
 * LoginTests calls the login service directly for password sign-in, API key validation, setup
 * tokens, provider listing and the OAuth browser round trip. SetupLinkTests launches GarreNia.exe
 * under mono with a setup link, using a throwaway home folder. It then inspects the config and log
 * files the child process left behind.
 */
using System.Diagnostics;
using GarreNia.Client.WinForms.Services;
using GarreNiaServer;

namespace GarreNia.Client.WinForms.Tests;

/// <summary>
/// xUnit builds a new instance for every test, so each test gets its own server and login service,
/// and seed changes such as the one in ClientBelowMinimumVersionIsToldToUpdate never reach another
/// test.
/// </summary>
public class LoginTests : IDisposable
{
    private readonly StubServer _server = TestSupport.StartServer();
    private readonly LoginService _login = new();

    [Fact]
    public async Task SignInGivesAKeyThatValidatesAndAWrongPasswordIsRefused()
    {
        var result = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "alice-pass");
        Assert.True(result.Success);
        // The result echoes the server URL the caller passed in, so the caller can store the key
        // together with the URL it belongs to.
        Assert.Equal(_server.BaseUrl, result.ServerUrl);
        Assert.Equal("Acme Corp", result.TenantName);

        var validated = await _login.ValidateApiKeyAsync(_server.BaseUrl, result.ApiKey!);
        Assert.True(validated.Success);
        Assert.Equal("Alice Smith", validated.UserName);

        var wrong = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "nope");
        Assert.Equal("INVALID_CREDENTIALS", wrong.ErrorCode);
        // A key with the right prefix that the server never issued must still be refused.
        Assert.Equal("INVALID_KEY", (await _login.ValidateApiKeyAsync(_server.BaseUrl, "fld_never_issued")).ErrorCode);
        // Bob's credentials are accepted as such, but the call comes back with TENANT_INACTIVE
        // rather than INVALID_CREDENTIALS.
        Assert.Equal("TENANT_INACTIVE", (await _login.LoginAsync(_server.BaseUrl, "bob@example.com", "bob-pass")).ErrorCode);
    }

    [Fact]
    public async Task ClientBelowMinimumVersionIsToldToUpdate()
    {
        // Raising the minimum far above the 1.1.0 release puts the client below it.
        _server.Seed.Release.MinimumSupportedVersion = "10.0.0";

        var result = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "alice-pass");

        Assert.False(result.Success);
        Assert.Equal("CLIENT_OUTDATED", result.ErrorCode);
        // The download link is the server base URL plus /download/ and the file name of the latest
        // release.
        Assert.Equal(_server.BaseUrl + "/download/GarreNia-1.1.0.exe", result.DownloadUrl);
    }

    [Fact]
    public async Task SetupTokenWorksOnce()
    {
        var first = await _login.ExchangeSetupTokenAsync(_server.BaseUrl, "setup-alice-1", "PC-1");
        Assert.True(first.Success);
        Assert.StartsWith("fld_", first.ApiKey);

        // Reusing the token after a successful exchange is refused, so a setup token is
        // single-use.
        var second = await _login.ExchangeSetupTokenAsync(_server.BaseUrl, "setup-alice-1", "PC-1");
        Assert.Equal("INVALID_TOKEN", second.ErrorCode);
    }

    [Fact]
    public async Task ProvidersAreThoseTheServerOffers()
    {
        // Assert.Equal on sequences also checks order, so the providers must come back in the
        // server's order.
        Assert.Equal(new[] { "Google", "Microsoft" }, await _login.GetOAuthProvidersAsync(_server.BaseUrl));
    }

    [Theory]
    [InlineData("google", true)]
    [InlineData("github", false)]
    public async Task OAuthCallbackCarriesTheKeyOrTheError(string provider, bool succeeds)
    {
        // The listener is started and the wait begun before any request is made, so the redirect
        // has a port to land on; the 20-second timeout keeps a missed callback from hanging the
        // test.
        using var listener = new OAuthListenerService();
        listener.Start();
        var wait = listener.WaitForCallbackAsync(TimeSpan.FromSeconds(20));

        // Follows the stand-in's redirect to the listener as a browser would.
        using var browser = new HttpClient();
        // HttpClient follows redirects by default, so page ends up holding the listener's reply,
        // not the server's.
        var page = await browser.GetStringAsync($"{_server.BaseUrl}/api/oauth/login/{provider}?source=desktop&callback_port={listener.Port}");
        var result = await wait;

        Assert.Equal(succeeds, result.Success);
        if (succeeds)
        {
            Assert.Contains("Sign in complete", page);
            Assert.Equal("Acme Corp", result.TenantName);
            Assert.Equal("Alice Smith", result.UserName);
            Assert.True((await _login.ValidateApiKeyAsync(_server.BaseUrl, result.ApiKey!)).Success);
        }
        else
        {
            // On failure, the server's error text reaches the result unchanged through the
            // callback.
            Assert.Equal("Unknown provider: github", result.ErrorMessage);
        }
    }

    public void Dispose()
    {
        _login.Dispose();
        _server.Dispose();
    }
}

/// <summary>The setup link as a user runs it: GarreNia.exe started with the link, logging on.</summary>
public class SetupLinkTests : IDisposable
{
    private readonly StubServer _server = TestSupport.StartServer();
    private readonly string _home = TestSupport.TempFolder();

    /// <summary>
    /// The path matches the XDG_CONFIG_HOME given to the child process; RunClient writes this file
    /// before launch, so polling it never hits a missing file.
    /// </summary>
    private string SavedConfig => File.ReadAllText(Path.Combine(_home, ".config", "GarreNia", "config.json"));

    private string LogText
    {
        get
        {
            // Returns an empty string until the client creates its log folder, so a done predicate
            // can poll from the start; every log file is joined into one string.
            var logs = Path.Combine(_home, "GarreNia", "logs");
            return Directory.Exists(logs) ? string.Concat(Directory.GetFiles(logs).Select(File.ReadAllText)) : "";
        }
    }

    /// <summary>Runs the client on the link until <paramref name="done"/> holds or it exits, then ends it.</summary>
    private void RunClient(string link, bool developerMode, Func<bool> done)
    {
        Directory.CreateDirectory(Path.Combine(_home, ".config", "GarreNia"));
        // Pre-writing a config that sets only logLevel means the client starts from a known level,
        // and the file exists before the client saves anything.
        File.WriteAllText(Path.Combine(_home, ".config", "GarreNia", "config.json"), "{\"logLevel\": 4}");
        File.WriteAllText(Path.Combine(_home, "GarreNia.lnk"), ""); // the Send To shortcut exists
        // The exe is taken from the test output folder, and the link is quoted so its ? and &
        // reach the client as one argument.
        var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarreNia.exe")}\" \"{link}\"")
        {
            UseShellExecute = false,
            WorkingDirectory = _home
        };
        // HOME, config, temp and developer mode are all redirected, so the child's settings, logs
        // and temp files land in _home and no real user's data is touched.
        start.EnvironmentVariables["HOME"] = _home;
        start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_home, ".config");
        start.EnvironmentVariables["TMPDIR"] = _home;
        start.EnvironmentVariables["GARRENIA_DEV_MODE"] = developerMode ? "1" : "0";

        using var client = Process.Start(start)!;
        var deadline = DateTime.UtcNow.AddSeconds(60);
        // Polls every 200 ms and stops on the first of three events: the client exits, done holds,
        // or 60 seconds pass.
        while (!client.HasExited && DateTime.UtcNow < deadline && !done())
            Thread.Sleep(200);
        if (!client.HasExited)
            client.Kill();
        // The client is killed once done holds, and waiting for its exit lets its files be
        // released before the asserts read them.
        client.WaitForExit();
    }

    [Fact]
    public void SetupLinkSavesTheKeyAndLogsNoToken()
    {
        // Waits until the saved config holds a key with the fld_ prefix.
        RunClient($"garrenia://setup?token=setup-alice-1&server={_server.BaseUrl}", true, () => SavedConfig.Contains("fld_"));

        Assert.Contains($"\"serverUrl\": \"{_server.BaseUrl}\"", SavedConfig);
        Assert.Contains("\"apiKey\": \"fld_", SavedConfig);
        Assert.Contains("Handling protocol URL: garrenia://setup", LogText);
        // The log must name the link's scheme and action but never the token value.
        Assert.DoesNotContain("setup-alice-1", LogText);
    }

    [Fact]
    public async Task SetupLinkOutsideDeveloperModeSendsTheTokenOnlyToTheHostedServer()
    {
        // Stops on whichever log line comes first, a server response or a failed exchange.
        RunClient($"garrenia://setup?token=setup-alice-1&server={_server.BaseUrl}", false,
            () => LogText.Contains("Response:") || LogText.Contains("Setup token exchange failed"));

        // Outside developer mode the client posts to the hosted server address, not to the server
        // named in the link.
        Assert.Contains("POST https://app.garrenia.example/api/setup", LogText);
        using var login = new LoginService();
        // The token still exchanges on the test server, which shows the client never spent it
        // there.
        Assert.True((await login.ExchangeSetupTokenAsync(_server.BaseUrl, "setup-alice-1")).Success);
    }

    public void Dispose() => _server.Dispose();
}
