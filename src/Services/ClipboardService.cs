namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for clipboard operations
/// </summary>
public class ClipboardService
{
    public void SetText(string text) => CopyToClipboard(text);
    
    /// <summary>
    /// Copy text to clipboard (for Send To context menu)
    /// </summary>
    public void CopyToClipboard(string text)
    {
        // A null or empty string leaves the clipboard unchanged.
        if (string.IsNullOrEmpty(text))
            return;
            
        // Clipboard operations require STA thread
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            var thread = new Thread(() => SetClipboardText(text));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join makes the call synchronous, so the text is set when this returns.
            thread.Join();
        }
        else
        {
            SetClipboardText(text);
        }
    }
    
    private static void SetClipboardText(string text)
    {
        try
        {
            // Failures, for example the clipboard held by another process, are ignored, and
            // callers get no signal.
            Clipboard.SetText(text);
        }
        catch
        {
            // Ignore clipboard errors
        }
    }
}
