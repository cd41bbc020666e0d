/*
 * Checks a server for a newer Windows client, downloads the installer file, and swaps it in for
 * the running executable. CheckForUpdateAsync queries the server's update endpoint through a
 * shared client with a five-second timeout and turns every outcome, including timeouts and
 * exceptions, into an UpdateCheckResult. DownloadUpdateAsync streams the file to disk through its
 * own client with a longer timeout and reports percent progress. ApplyUpdate then writes and
 * launches a batch script that replaces the executable once the app has exited. UpdateApiResponse
 * and UpdateApiData mirror the server's JSON, and UpdateCheckResult is what callers receive.
 */
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for checking and applying client updates
/// </summary>
public class UpdateService : IDisposable
{
    /// <summary>
    /// Used only for the update check, so its five-second timeout never applies to the large
    /// download in DownloadUpdateAsync.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly LogService _log = LogService.Instance;
    private readonly JsonSerializerOptions _jsonOptions;

    public UpdateService()
    {
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(5)
        };
        // Camel-case naming with case-insensitive matching lets server fields such as
        // "updateAvailable" bind to the PascalCase properties below.
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };
    }

    /// <summary>
    /// Gets the current application version from assembly
    /// </summary>
    public static string GetCurrentVersion()
    {
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        return version is not null ? $"{version.Major}.{version.Minor}.{version.Build}" : "1.0.0";
    }

    /// <summary>
    /// Checks for updates from the server
    /// </summary>
    public async Task<UpdateCheckResult?> CheckForUpdateAsync(string serverUrl, string currentVersion)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/client/update?platform=windows&currentVersion={currentVersion}";
            _log.Debug($"GET {url}", "UPDATE");

            // A non-success status does not throw here; the body is still read and parsed, and a
            // server error simply yields Success false below.
            var response = await _httpClient.GetAsync(url);
            var json = await response.Content.ReadAsStringAsync();
            
            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "UPDATE");
            _log.Verbose($"Response Body: {json}", "UPDATE");

            var result = JsonSerializer.Deserialize<UpdateApiResponse>(json, _jsonOptions);
            
            // Fields are copied only when the server reports success and includes a data object;
            // otherwise the result says no update is available.
            if (result?.Success == true && result.Data is not null)
            {
                return new UpdateCheckResult
                {
                    Success = true,
                    UpdateAvailable = result.Data.UpdateAvailable,
                    LatestVersion = result.Data.LatestVersion,
                    DownloadUrl = result.Data.DownloadUrl,
                    ReleaseNotes = result.Data.ReleaseNotes,
                    IsCritical = result.Data.IsCritical,
                    MinimumSupportedVersion = result.Data.MinimumSupportedVersion,
                    BelowMinimum = result.Data.BelowMinimum
                };
            }

            // A reply that parses but lacks data can still report Success true with
            // UpdateAvailable false; a body that deserializes to null gives Success false.
            return new UpdateCheckResult { Success = result?.Success == true, UpdateAvailable = false };
        }
        catch (TaskCanceledException)
        {
            _log.Warning("Update check timed out", "UPDATE");
            // HttpClient reports its five-second timeout as a TaskCanceledException, so this
            // branch catches timeouts before the general handler.
            return new UpdateCheckResult { Success = false, ErrorMessage = "Timeout" };
        }
        catch (Exception ex)
        {
            _log.Error($"Update check failed: {ex.Message}", "UPDATE");
            return new UpdateCheckResult { Success = false, ErrorMessage = ex.Message };
        }
    }

    /// <summary>
    /// Downloads the update to a temp file
    /// </summary>
    public async Task DownloadUpdateAsync(string downloadUrl, string destinationPath, Action<int>? progressCallback = null, CancellationToken cancellationToken = default)
    {
        // A separate client with a ten-minute timeout is created per download and disposed when
        // the method returns.
        using var downloadClient = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        // ResponseHeadersRead returns once the headers arrive, so the body can be streamed to disk
        // in pieces instead of being buffered whole in memory.
        using var response = await downloadClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        response.EnsureSuccessStatusCode();

        // Without a Content-Length header this is -1, and no progress is reported during the
        // download.
        var totalBytes = response.Content.Headers.ContentLength ?? -1;
        var buffer = new byte[81920];
        long totalRead = 0;

        using var contentStream = await response.Content.ReadAsStreamAsync(cancellationToken);
        using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true);

        int bytesRead;
        while ((bytesRead = await contentStream.ReadAsync(buffer, cancellationToken)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken);
            totalRead += bytesRead;

            if (totalBytes > 0)
            {
                // Multiplying before dividing keeps whole percents; for example, 5,000,000 of
                // 20,000,000 bytes gives 25.
                var progress = (int)((totalRead * 100) / totalBytes);
                progressCallback?.Invoke(progress);
            }
        }

        _log.Info($"Downloaded update to {destinationPath} ({totalRead} bytes)", "UPDATE");
    }

    /// <summary>
    /// Applies the update by creating a batch script and launching it
    /// </summary>
    public void ApplyUpdate(string downloadedExePath)
    {
        // Environment.ProcessPath can be null, so the fallback points at the executable name
        // inside the application's base directory.
        var currentExePath = Environment.ProcessPath ?? Path.Combine(AppContext.BaseDirectory, "GarreNia.exe");
        _log.Info($"Applying update: {downloadedExePath} -> {currentExePath}", "UPDATE");

        // Create a batch script that:
        // 1. Waits 2 seconds for the app to exit
        // 2. Moves the new exe over the old one
        // 3. Starts the new exe
        // 4. Deletes itself
        var scriptPath = Path.Combine(Path.GetTempPath(), "garrenia-update.cmd");
        // A batch file treats percent signs as variable markers, so doubling them keeps any "%" in
        // a path literal.
        var scriptSource = downloadedExePath.Replace("%", "%%");
        var scriptTarget = currentExePath.Replace("%", "%%");
        // The two-second wait gives the app time to exit, because Windows cannot replace a running
        // executable; "%~f0" expands to the script's own full path, so the last line deletes the
        // script.
        var script = "@echo off\r\n" +
            "timeout /t 2 /nobreak >nul\r\n" +
            $"move /y \"{scriptSource}\" \"{scriptTarget}\"\r\n" +
            $"start \"\" \"{scriptTarget}\"\r\n" +
            "del \"%~f0\"\r\n";
        
        File.WriteAllText(scriptPath, script);
        
        // The script runs hidden in a separate cmd.exe process that keeps running after this
        // process exits.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = $"/c \"{scriptPath}\"",
            UseShellExecute = false,
            CreateNoWindow = true
        });
    }

    public void Dispose()
    {
        // Disposes only the shared check client; download clients are disposed inside
        // DownloadUpdateAsync.
        _httpClient.Dispose();
    }
}

/// <summary>
/// Result from CheckForUpdateAsync
/// </summary>
public class UpdateCheckResult
{
    public bool Success { get; set; }
    public bool UpdateAvailable { get; set; }
    public string? LatestVersion { get; set; }
    public string? DownloadUrl { get; set; }
    public string? ReleaseNotes { get; set; }
    public bool IsCritical { get; set; }
    public string? ErrorMessage { get; set; }
    /// <summary>Server-reported minimum supported client version (e.g., "2.0.0")</summary>
    public string? MinimumSupportedVersion { get; set; }
    /// <summary>True when the running client is below the server's minimum supported version</summary>
    public bool BelowMinimum { get; set; }
}

/// <summary>
/// API response wrapper for update check
/// </summary>
public class UpdateApiResponse
{
    public bool Success { get; set; }
    public UpdateApiData? Data { get; set; }
}

public class UpdateApiData
{
    public bool UpdateAvailable { get; set; }
    public string? LatestVersion { get; set; }
    public string? DownloadUrl { get; set; }
    public string? ReleaseNotes { get; set; }
    public bool IsCritical { get; set; }
    public string? MinimumSupportedVersion { get; set; }
    public bool BelowMinimum { get; set; }
}
