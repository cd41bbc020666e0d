using System.Runtime.InteropServices;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Manages Windows Explorer SendTo shortcuts.
/// Creates a shortcut in the user's SendTo folder so users can right-click → Send To → GarreNia.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public class ShellIntegrationService
{
    /// <summary>
    /// Creates a GarreNia.lnk shortcut in the user's Send To folder.
    /// </summary>
    public void CreateSendToShortcut()
    {
        try
        {
            var sendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
            var shortcutPath = Path.Combine(sendToPath, "GarreNia.lnk");
            // The shortcut targets the running executable, so moving the app leaves a stale
            // shortcut until it is created again.
            var exePath = Application.ExecutablePath;

            CreateShortcutViaShell(shortcutPath, exePath, "Upload file to GarreNia");
        }
        catch (Exception ex)
        {
            // Wraps every failure, including a missing WScript.Shell, in one exception type with
            // the original as inner exception.
            throw new InvalidOperationException("Failed to create SendTo shortcut: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Removes the GarreNia.lnk shortcut from the SendTo folder.
    /// </summary>
    public void RemoveSendToShortcut()
    {
        // Removal is best effort; a locked or missing file is silently ignored.
        try
        {
            var sendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
            var shortcutPath = Path.Combine(sendToPath, "GarreNia.lnk");
            if (File.Exists(shortcutPath))
                File.Delete(shortcutPath);
        }
        catch { /* ignore */ }
    }

    /// <summary>
    /// Checks if the SendTo shortcut exists.
    /// </summary>
    public bool SendToShortcutExists()
    {
        var sendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
        return File.Exists(Path.Combine(sendToPath, "GarreNia.lnk"));
    }

    private static void CreateShortcutViaShell(string shortcutPath, string targetPath, string description)
    {
        // Use WScript.Shell COM to create the .lnk
        var shellType = Type.GetTypeFromProgID("WScript.Shell");
        if (shellType == null)
            throw new PlatformNotSupportedException("WScript.Shell is not available on this system");

        // Late-bound COM avoids a type-library reference; properties and Save are resolved at run
        // time.
        var shell = Activator.CreateInstance(shellType)!;
        try
        {
            dynamic wsh = shell;
            var shortcut = wsh.CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetPath;
            shortcut.Description = description;
            // Starting in the exe's folder keeps relative paths the app uses working when launched
            // from Explorer.
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortcut.Save();
        }
        finally
        {
            // Releases the shell COM object even if setting properties or Save throws.
            Marshal.ReleaseComObject(shell);
        }
    }
}
