using GarreNia.Client.WinForms.Services;
using GarreNiaServer;

namespace GarreNia.Client.WinForms.Tests;

public class LoginTests : IDisposable
{
    private readonly StubServer _server = TestSupport.StartServer();
    private readonly LoginService _login = new();

    [Fact]
    public async Task SignInGivesAKeyThatValidatesAndAWrongPasswordIsRefused()
    {
        var result = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "alice-pass");
        Assert.True(result.Success);
        Assert.Equal(_server.BaseUrl, result.ServerUrl);
        Assert.Equal("Acme Corp", result.TenantName);

        var validated = await _login.ValidateApiKeyAsync(_server.BaseUrl, result.ApiKey!);
        Assert.True(validated.Success);
        Assert.Equal("Alice Smith", validated.UserName);

        var wrong = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "nope");
        Assert.Equal("INVALID_CREDENTIALS", wrong.ErrorCode);
        Assert.Equal("INVALID_KEY", (await _login.ValidateApiKeyAsync(_server.BaseUrl, "fld_never_issued")).ErrorCode);
        Assert.Equal("TENANT_INACTIVE", (await _login.LoginAsync(_server.BaseUrl, "bob@example.com", "bob-pass")).ErrorCode);
    }

    [Fact]
    public async Task ClientBelowMinimumVersionIsToldToUpdate()
    {
        _server.Seed.Release.MinimumSupportedVersion = "10.0.0";

        var result = await _login.LoginAsync(_server.BaseUrl, "alice@example.com", "alice-pass");

        Assert.False(result.Success);
        Assert.Equal("CLIENT_OUTDATED", result.ErrorCode);
        Assert.Equal(_server.BaseUrl + "/download/GarreNia-1.1.0.exe", result.DownloadUrl);
    }

    [Fact]
    public async Task SetupTokenWorksOnce()
    {
        var first = await _login.ExchangeSetupTokenAsync(_server.BaseUrl, "setup-alice-1", "PC-1");
        Assert.True(first.Success);
        Assert.StartsWith("fld_", first.ApiKey);

        var second = await _login.ExchangeSetupTokenAsync(_server.BaseUrl, "setup-alice-1", "PC-1");
        Assert.Equal("INVALID_TOKEN", second.ErrorCode);
    }

    [Fact]
    public async Task ProvidersAreThoseTheServerOffers()
    {
        Assert.Equal(new[] { "Google", "Microsoft" }, await _login.GetOAuthProvidersAsync(_server.BaseUrl));
    }

    [Theory]
    [InlineData("google", true)]
    [InlineData("github", false)]
    public async Task OAuthCallbackCarriesTheKeyOrTheError(string provider, bool succeeds)
    {
        using var listener = new OAuthListenerService();
        listener.Start();
        var wait = listener.WaitForCallbackAsync(TimeSpan.FromSeconds(20));

        // Follows the stand-in's redirect to the listener as a browser would.
        using var browser = new HttpClient();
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
            Assert.Equal("Unknown provider: github", result.ErrorMessage);
        }
    }

    public void Dispose()
    {
        _login.Dispose();
        _server.Dispose();
    }
}
