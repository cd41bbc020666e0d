/*
 * Covers the language service and settings persistence. Both classes share the "Settings"
 * collection, so xUnit runs them one after another. That matters because they use the
 * LocalizationService singleton and the same config file in the temporary settings folder. The
 * last test checks that a language switch that cannot read the config leaves the saved key alone.
 */
using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;

namespace GarreNia.Client.WinForms.Tests;

[Collection("Settings")]
public class LocalizationTests
{
    [Fact]
    public void SwitchingLanguageGivesItsTextAndFallsBackToEnglish()
    {
        var loc = LocalizationService.Instance;
        var changes = 0;
        // Counts LanguageChanged events, one expected per SetLanguage call.
        EventHandler handler = (_, _) => changes++;
        loc.LanguageChanged += handler;
        try
        {
            loc.SetLanguage("es");
            Assert.Equal("No se encontró el archivo: a.txt", loc.GetString("Messages.Error.FileNotFound", "a.txt"));
            loc.SetLanguage("pt");
            Assert.Equal("Arquivo não encontrado: a.txt", loc.GetString("Messages.Error.FileNotFound", "a.txt"));
            // French has no strings, so the service falls back to English and reports "en" as the
            // current language.
            loc.SetLanguage("fr");
            Assert.Equal("en", loc.CurrentLanguage);
            Assert.Equal("File not found: a.txt", loc.GetString("Messages.Error.FileNotFound", "a.txt"));
            // An unknown key comes back as the key in brackets instead of throwing.
            Assert.Equal("[No.Such.Key]", loc.GetString("No.Such.Key"));
            Assert.Equal(3, changes);
        }
        finally
        {
            // The singleton outlives the test, so the handler is removed to keep it from counting
            // later switches.
            loc.LanguageChanged -= handler;
        }
    }
}

[Collection("Settings")]
public class ConfigServiceTests
{
    [Fact]
    public void SaveThenLoadKeepsEveryField()
    {
        var service = new ConfigService();
        var saved = new AppConfig
        {
            ServerUrl = "http://127.0.0.1:5080", ApiKey = "fld_key", ShowNotifications = false, AutoCopyToClipboard = false,
            CheckForDuplicates = false, RequireAccessCode = true, AccessPassword = "secret-pw", MaxDownloads = 7,
            CompressBeforeUpload = true, Language = "pt", LogLevel = LogLevel.Debug,
            LastUpdateCheck = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), SkippedVersion = "1.1.0"
        };
        // AppConfig and LogLevel here come from the client's Models namespace.
        service.Save(saved);

        var loaded = new ConfigService().Load();

        // Comparing the two JSON serializations checks every public property in one assertion,
        // including the UTC LastUpdateCheck and the access password.
        Assert.Equal(System.Text.Json.JsonSerializer.Serialize(saved), System.Text.Json.JsonSerializer.Serialize(loaded));
        // The stored file uses the camelCase property name apiKey.
        Assert.Contains("\"apiKey\"", File.ReadAllText(ConfigService.GetConfigPath()));
    }

    [Fact]
    public void ConfigExistsNeedsBothKeyAndServer()
    {
        var service = new ConfigService();
        // Each Save replaces the whole file, so the first two saves each leave one of the two
        // values empty.
        service.Save(new AppConfig { ServerUrl = "http://127.0.0.1:5080" });
        Assert.False(service.ConfigExists());
        service.Save(new AppConfig { ApiKey = "fld_key" });
        Assert.False(service.ConfigExists());
        service.Save(new AppConfig { ServerUrl = "http://127.0.0.1:5080", ApiKey = "fld_key" });
        Assert.True(service.ConfigExists());
    }

    [Fact]
    public void LanguageSwitchWhileTheFileCannotBeReadKeepsTheStoredKey()
    {
        var service = new ConfigService();
        service.Save(new AppConfig { ServerUrl = "http://127.0.0.1:5080", ApiKey = "fld_key" });

        // A reader that shares no reads, as another program may hold the file: Load fails, Save would not.
        using (new FileStream(ConfigService.GetConfigPath(), FileMode.Open, FileAccess.Read, FileShare.Write))
            LocalizationService.Instance.SetLanguage("en");

        // Reading fld_key back shows the language switch left the stored key in place, even though
        // it could not read the file.
        Assert.Equal("fld_key", service.Load().ApiKey);
    }
}
