namespace GarreNia.Client.WinForms;

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        Application.EnableVisualStyles();
        // Must run before any window is created. False makes controls draw text with GDI by
        // default instead of GDI+.
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
