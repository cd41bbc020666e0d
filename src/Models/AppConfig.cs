using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Models;

/// <summary>
/// Application settings, saved by ConfigService as camelCase JSON.
/// </summary>
public class AppConfig
{
    /// <summary>
    /// True when the environment variable GARRENIA_DEV_MODE is 1: the settings show the server box
    /// and the login window takes its server from GARRENIA_SERVER.
    /// </summary>
    public static bool IsDeveloperMode => Environment.GetEnvironmentVariable("GARRENIA_DEV_MODE") == "1";

    public string ServerUrl { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public bool ShowNotifications { get; set; } = true;
    public bool AutoCopyToClipboard { get; set; } = true;
    public bool CheckForDuplicates { get; set; } = true;
    public bool RequireAccessCode { get; set; }
    public string AccessPassword { get; set; } = string.Empty;
    public int MaxDownloads { get; set; }
    public bool CompressBeforeUpload { get; set; }

    /// <summary>Null lets LocalizationService pick the system language.</summary>
    public string? Language { get; set; }

    public LogLevel LogLevel { get; set; } = LogLevel.Off;
    public DateTime? LastUpdateCheck { get; set; }
    public string? SkippedVersion { get; set; }
}
