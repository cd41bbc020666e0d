using System.Text.Json;
using GarreNia.Client.WinForms.Models;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for loading and saving application configuration
/// </summary>
public class ConfigService
{
    /// <summary>
    /// The file is %AppData%\GarreNia\config.json for the current user.
    /// </summary>
    private static readonly string ConfigFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "GarreNia");
    
    private static readonly string ConfigPath = Path.Combine(ConfigFolder, "config.json");
    
    /// <summary>
    /// Names are written in camelCase. Matching is case-sensitive, so changing this policy would
    /// make existing files load as defaults.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    
    /// <summary>
    /// Load configuration from disk
    /// </summary>
    public AppConfig Load()
    {
        try
        {
            if (File.Exists(ConfigPath))
            {
                var json = File.ReadAllText(ConfigPath);
                // A file holding JSON null also gives the default config.
                return JsonSerializer.Deserialize<AppConfig>(json, JsonOptions) ?? new AppConfig();
            }
        }
        catch (JsonException)
        {
            // Content that does not parse gives the default config; a read error goes to the
            // caller, so that no caller saves the defaults over the stored settings.
        }
        
        return new AppConfig();
    }
    
    /// <summary>
    /// Save configuration to disk
    /// </summary>
    public void Save(AppConfig config)
    {
        try
        {
            if (!Directory.Exists(ConfigFolder))
                Directory.CreateDirectory(ConfigFolder);
            
            var json = JsonSerializer.Serialize(config, JsonOptions);
            File.WriteAllText(ConfigPath, json);
        }
        catch (Exception ex)
        {
            // Any save failure reaches the caller as InvalidOperationException, with the cause
            // kept as the inner exception.
            throw new InvalidOperationException($"Error saving configuration: {ex.Message}", ex);
        }
    }
    
    /// <summary>
    /// Check if configuration exists and API key is set
    /// </summary>
    public bool ConfigExists()
    {
        if (!File.Exists(ConfigPath))
            return false;
            
        var config = Load();
        // Both the API key and the server URL must be set. A file holding only a language does not
        // count.
        return !string.IsNullOrEmpty(config.ApiKey) && !string.IsNullOrEmpty(config.ServerUrl);
    }
    
    /// <summary>
    /// Get the config folder path for UI display
    /// </summary>
    public static string GetConfigPath() => ConfigPath;
}
