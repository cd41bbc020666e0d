/*
 * Talks to the backend's authentication endpoints over one HttpClient, which sends client version
 * and platform headers on every request. The three POST methods share one flow: trim a trailing
 * slash from the server URL, serialize a camelCase JSON payload, post it, log the status and a
 * redacted body, then map the SetupResponse envelope into a LoginResult. Success depends only on
 * the envelope's Success flag and Data block, not on the HTTP status. Every thrown exception,
 * including timeouts and unparseable bodies, becomes a CONNECTION_ERROR result instead of
 * propagating. Dispose releases the HttpClient, so the instance can't be used afterwards.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Handles login and setup token exchange against the GarreNia backend.
/// </summary>
public class LoginService : IDisposable
{
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _jsonOptions;
    private readonly LogService _log = LogService.Instance;

    public LoginService()
    {
        // The thirty-second limit applies per request; when it runs out HttpClient throws
        // TaskCanceledException, which the catch blocks turn into CONNECTION_ERROR.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        _httpClient.DefaultRequestHeaders.Add("X-Client-Version", UpdateService.GetCurrentVersion());
        _httpClient.DefaultRequestHeaders.Add("X-Client-Platform", "windows");

        // CamelCase writes payload properties as userName, password and so on, and
        // case-insensitive reading lets the envelope bind whether the server sends success or
        // Success.
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };
    }

    /// <summary>
    /// Logs in with username and password against the server URL.
    /// Returns the API key and user info on success.
    /// </summary>
    public async Task<LoginResult> LoginAsync(string serverUrl, string userName, string password)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/auth/login";
            _log.Debug($"POST {url}", "LOGIN");

            // Only the response body is ever logged, never this payload, so the password stays out
            // of the log.
            var payload = new { userName, password, serverUrl, disableApiKeyExpiration = false };
            var json = JsonSerializer.Serialize(payload, _jsonOptions);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content);
            var responseBody = await response.Content.ReadAsStringAsync();

            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "LOGIN");
            // The body is logged only at Verbose level and passes through RedactSecrets first, so
            // an apiKey value is masked before it reaches the buffer or the file.
            _log.Verbose($"Response Body: {RedactSecrets(responseBody)}", "LOGIN");

            // A body that isn't JSON throws JsonException and lands in the catch as
            // CONNECTION_ERROR even though the server did answer. A body of JSON null gives a null
            // result, which is reported as UNKNOWN_ERROR.
            var result = JsonSerializer.Deserialize<SetupResponse>(responseBody, _jsonOptions);

            // Both checks are needed: a success flag without a data block counts as failure and
            // falls through to the error mapping below.
            if (result?.Success == true && result.Data != null)
            {
                return new LoginResult
                {
                    Success = true,
                    ServerUrl = result.Data.ServerUrl,
                    ApiKey = result.Data.ApiKey,
                    TenantName = result.Data.TenantName,
                    UserName = result.Data.UserName
                };
            }

            // The server's code and message win, and each missing piece falls back on its own, so
            // a response with only an error code still gets the generic message. DownloadUrl stays
            // null unless the server sent one.
            return new LoginResult
            {
                Success = false,
                ErrorCode = result?.Error?.Code ?? "UNKNOWN_ERROR",
                ErrorMessage = result?.Error?.Message ?? "Login failed",
                DownloadUrl = result?.Error?.DownloadUrl
            };
        }
        catch (Exception ex)
        {
            _log.Error($"Login failed: {ex.Message}", "LOGIN");
            return new LoginResult
            {
                Success = false,
                ErrorCode = "CONNECTION_ERROR",
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Exchanges a single-use setup token for an API key and server URL.
    /// </summary>
    public async Task<LoginResult> ExchangeSetupTokenAsync(string serverUrl, string token, string? machineName = null, string? preferredTenantOid = null)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/setup";
            _log.Debug($"POST {url}", "SETUP");

            // Without an explicit name the local machine name is sent. An absent
            // preferredTenantOid is still serialized, as null, because these options don't skip
            // null values.
            var payload = new { token, machineName = machineName ?? Environment.MachineName, preferredTenantOid };
            var json = JsonSerializer.Serialize(payload, _jsonOptions);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content);
            var responseBody = await response.Content.ReadAsStringAsync();

            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "SETUP");
            _log.Verbose($"Response Body: {RedactSecrets(responseBody)}", "SETUP");

            var result = JsonSerializer.Deserialize<SetupResponse>(responseBody, _jsonOptions);

            if (result?.Success == true && result.Data != null)
            {
                return new LoginResult
                {
                    Success = true,
                    ServerUrl = result.Data.ServerUrl,
                    ApiKey = result.Data.ApiKey,
                    TenantName = result.Data.TenantName,
                    UserName = result.Data.UserName
                };
            }

            return new LoginResult
            {
                Success = false,
                ErrorCode = result?.Error?.Code ?? "UNKNOWN_ERROR",
                ErrorMessage = result?.Error?.Message ?? "Setup token exchange failed",
                DownloadUrl = result?.Error?.DownloadUrl
            };
        }
        catch (Exception ex)
        {
            _log.Error($"Setup token exchange failed: {ex.Message}", "SETUP");
            return new LoginResult
            {
                Success = false,
                ErrorCode = "CONNECTION_ERROR",
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Validates an existing API key against the server and returns the server URL if valid.
    /// </summary>
    public async Task<LoginResult> ValidateApiKeyAsync(string serverUrl, string apiKey)
    {
        try
        {
            // Same flow as login, with the key carried in the JSON body rather than a header.
            // ServerUrl in the result comes from the response, not from the argument.
            var url = $"{serverUrl.TrimEnd('/')}/api/auth/validate-key";
            _log.Debug($"POST {url}", "VALIDATE-KEY");

            var payload = new { apiKey };
            var json = JsonSerializer.Serialize(payload, _jsonOptions);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(url, content);
            var responseBody = await response.Content.ReadAsStringAsync();

            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "VALIDATE-KEY");
            _log.Verbose($"Response Body: {RedactSecrets(responseBody)}", "VALIDATE-KEY");

            var result = JsonSerializer.Deserialize<SetupResponse>(responseBody, _jsonOptions);

            if (result?.Success == true && result.Data != null)
            {
                return new LoginResult
                {
                    Success = true,
                    ServerUrl = result.Data.ServerUrl,
                    ApiKey = result.Data.ApiKey,
                    TenantName = result.Data.TenantName,
                    UserName = result.Data.UserName
                };
            }

            return new LoginResult
            {
                Success = false,
                ErrorCode = result?.Error?.Code ?? "UNKNOWN_ERROR",
                ErrorMessage = result?.Error?.Message ?? "API key validation failed",
                DownloadUrl = result?.Error?.DownloadUrl
            };
        }
        catch (Exception ex)
        {
            _log.Error($"API key validation failed: {ex.Message}", "VALIDATE-KEY");
            return new LoginResult
            {
                Success = false,
                ErrorCode = "CONNECTION_ERROR",
                ErrorMessage = ex.Message
            };
        }
    }

    /// <summary>
    /// Gets available OAuth providers from the server.
    /// </summary>
    public async Task<List<string>> GetOAuthProvidersAsync(string serverUrl)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/auth/oauth-providers";
            _log.Debug($"GET {url}", "OAUTH");

            var response = await _httpClient.GetAsync(url);
            var body = await response.Content.ReadAsStringAsync();
            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "OAUTH");

            // A non-success status, a JSON null body and any exception all yield an empty list;
            // only exceptions are logged as warnings.
            if (response.IsSuccessStatusCode)
            {
                return JsonSerializer.Deserialize<List<string>>(body, _jsonOptions) ?? [];
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"Failed to get OAuth providers: {ex.Message}", "OAUTH");
        }

        return [];
    }

    /// <summary>
    /// Masks API key values in a JSON body before it is written to the log.
    /// </summary>
    private static string RedactSecrets(string body)
    {
        if (string.IsNullOrEmpty(body)) return body;
        // The regex keeps both capture groups and replaces only the value: {"apiKey": "abc"}
        // becomes {"apiKey": "***"}. IgnoreCase also matches "ApiKey", and only string values are
        // matched.
        return Regex.Replace(body, "(\"apiKey\"\\s*:\\s*\")[^\"]*(\")", "$1***$2", RegexOptions.IgnoreCase);
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}

/// <summary>
/// Result of a login or setup token exchange.
/// </summary>
public class LoginResult
{
    /// <summary>
    /// True only when the envelope reported success with data. On false, ErrorCode and ErrorMessage
    /// are always set, and CONNECTION_ERROR marks a thrown exception.
    /// </summary>
    public bool Success { get; set; }

    /// <summary>Server URL (from setup response, or the one entered by user).</summary>
    public string? ServerUrl { get; set; }

    /// <summary>API key for authenticating requests.</summary>
    public string? ApiKey { get; set; }

    /// <summary>Display name of the organization/tenant.</summary>
    public string? TenantName { get; set; }

    /// <summary>Display name of the user.</summary>
    public string? UserName { get; set; }

    /// <summary>Error code on failure (CLIENT_OUTDATED, INVALID_TOKEN, etc.).</summary>
    public string? ErrorCode { get; set; }

    /// <summary>Human-readable error message on failure.</summary>
    public string? ErrorMessage { get; set; }

    /// <summary>Download URL provided when client version is too old.</summary>
    public string? DownloadUrl { get; set; }
}
