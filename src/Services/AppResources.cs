using System.Drawing;
using System.IO;
using System.Reflection;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Provides access to embedded application resources (icons, images).
/// No external file dependencies — everything is embedded in the assembly.
/// </summary>
internal static class AppResources
{
    /// <summary>
    /// Resources are loaded on first access and kept for the process lifetime. They are never
    /// disposed here.
    /// </summary>
    private static readonly Assembly _asm = typeof(AppResources).Assembly;

    private static Icon? _appIcon;
    private static Image? _googleLogo;
    private static Image? _microsoftLogo;

    /// <summary>
    /// Application icon (embedded .ico).
    /// </summary>
    public static Icon AppIcon => _appIcon ??= LoadIcon("GarreNia.Client.WinForms.garrenia.ico");

    /// <summary>
    /// Google G logo PNG (embedded), HiDPI-aware.
    /// </summary>
    public static Image GoogleLogo => _googleLogo ??= LoadImage(
        GetLogoResourceName("google_logo"));

    /// <summary>
    /// Microsoft logo PNG (embedded), HiDPI-aware.
    /// </summary>
    public static Image MicrosoftLogo => _microsoftLogo ??= LoadImage(
        GetLogoResourceName("microsoft_logo"));

    private static string GetLogoResourceName(string baseName)
    {
        // The @2x image is used at 144 DPI and above. For example, 120 DPI gives 1.25 and the
        // plain image.
        var suffix = GetSystemDpiScale() >= 1.5f ? "@2x" : "";
        return $"GarreNia.Client.WinForms.Resources.Images.{baseName}{suffix}.png";
    }

    private static float GetSystemDpiScale()
    {
        try
        {
            // A zero handle gives the screen's device context, so this reads the system DPI, not a
            // window's.
            using var g = Graphics.FromHwnd(IntPtr.Zero);
            return g.DpiX / 96.0f;
        }
        catch
        {
            // When the DPI cannot be read, the plain image is used.
            return 1.0f;
        }
    }

    private static Icon LoadIcon(string resourceName)
    {
        // A resource name that does not match exactly throws instead of returning null.
        using var stream = _asm.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException($"Embedded resource not found: {resourceName}");
        return new Icon(stream);
    }

    private static Image LoadImage(string resourceName)
    {
        using var stream = _asm.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException($"Embedded resource not found: {resourceName}");

        // Copy to MemoryStream to avoid stream ownership issues
        var ms = new MemoryStream();
        stream.CopyTo(ms);
        ms.Position = 0;
        return Image.FromStream(ms);
    }
}
