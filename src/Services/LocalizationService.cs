using System.Globalization;
using System.Resources;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for managing application localization
/// Provides centralized language switching and culture management
/// </summary>
public class LocalizationService
{
    /// <summary>
    /// Lazy builds the single instance once, even when several threads ask at the same time.
    /// </summary>
    private static readonly Lazy<LocalizationService> _instance = new(() => new LocalizationService());
    
    public static LocalizationService Instance => _instance.Value;
    
    private CultureInfo _currentCulture;
    public string CurrentLanguage { get; private set; }

    /// <summary>
    /// Fires after every successful SetLanguage call.
    /// Forms subscribe to refresh their controls' Text without restart.
    /// </summary>
    public event EventHandler? LanguageChanged;

    private LocalizationService()
    {
        // English applies until Initialize or SetLanguage runs.
        _currentCulture = new CultureInfo("en");
        CurrentLanguage = "en";
    }
    
    /// <summary>
    /// Initialize with language from configuration
    /// </summary>
    public void Initialize(string? languageCode = null)
    {
        // Use provided language or detect from system
        if (string.IsNullOrEmpty(languageCode))
        {
            var systemLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Only es, en and pt are supported. A system language such as fr falls back to en.
            languageCode = systemLang == "es" || systemLang == "en" || systemLang == "pt" ? systemLang : "en";
        }
        
        SetLanguage(languageCode);
    }
    
    /// <summary>
    /// Change the current language
    /// </summary>
    public void SetLanguage(string languageCode)
    {
        // Validate language code
        if (languageCode != "es" && languageCode != "en" && languageCode != "pt")
            languageCode = "en"; // Default to English
        
        CurrentLanguage = languageCode;
        _currentCulture = new CultureInfo(languageCode);
        
        // Set culture for resource manager
        Resources.Strings.Culture = _currentCulture;
        
        // Save to config
        try
        {
            // Every call, including the startup one from Initialize, reads and rewrites the whole
            // config file. A failure there leaves the language change in effect.
            var configService = new ConfigService();
            var config = configService.Load();
            config.Language = languageCode;
            configService.Save(config);
        }
        catch
        {
            // Silently fail if config save fails
        }

        // The event fires even when the language is unchanged or the save failed.
        LanguageChanged?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Get localized string by key
    /// </summary>
    public string GetString(string key)
    {
        try
        {
            // A missing key returns "[key]", so the gap shows in the UI instead of throwing.
            return Resources.Strings.GetString(key, _currentCulture) ?? $"[{key}]";
        }
        catch
        {
            return $"[{key}]";
        }
    }
    
    /// <summary>
    /// Get localized string with parameters
    /// </summary>
    public string GetString(string key, params object[] args)
    {
        var template = GetString(key);
        try
        {
            // A template whose placeholders do not fit the arguments is returned unformatted.
            return string.Format(template, args);
        }
        catch
        {
            return template;
        }
    }
    
    /// <summary>
    /// Get list of available languages
    /// </summary>
    public Dictionary<string, string> GetAvailableLanguages()
    {
        return new Dictionary<string, string>
        {
            { "en", "English" },
            { "es", "Español" },
            { "pt", "Português" }
        };
    }
    
    /// <summary>
    /// Get language display name
    /// </summary>
    public string GetLanguageDisplayName(string languageCode)
    {
        var languages = GetAvailableLanguages();
        // An unknown code is shown as the code itself.
        return languages.TryGetValue(languageCode, out var name) ? name : languageCode;
    }
}
