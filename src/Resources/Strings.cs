using System.Globalization;
using System.Resources;

namespace GarreNia.Client.WinForms.Resources;

/// <summary>
/// Localized UI text from Strings.resx and its satellite languages (es, pt).
/// </summary>
internal static class Strings
{
    private static readonly ResourceManager ResourceManager =
        new("GarreNia.Client.WinForms.Resources.Strings", typeof(Strings).Assembly);

    public static CultureInfo? Culture { get; set; }

    public static string? GetString(string name, CultureInfo? culture) =>
        ResourceManager.GetString(name, culture ?? Culture);
}
