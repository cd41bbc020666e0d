/*
 * Receives a browser redirect on a local loopback HTTP endpoint during OAuth sign-in. Start must
 * run first: it picks a free port and begins listening on the /oauth-callback/ prefix.
 * WaitForCallbackAsync then accepts one request, reads the apikey, tenant and user query values,
 * answers the browser with a success or error page, and returns the values as an
 * OAuthCallbackResult. Failures come back in the result rather than as exceptions, except when it
 * is called before Start. Dispose stops the listener and clears it.
 */
using System.Net;
using System.Text;
using System.Web;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Starts a local HTTP listener to receive the OAuth callback from the server.
/// Shows a success page after receiving the callback.
/// </summary>
public class OAuthListenerService : IDisposable
{
    private readonly LogService _log = LogService.Instance;
    private HttpListener? _listener;

    /// <summary>
    /// Zero until Start runs; after that it is the port embedded in the callback prefix.
    /// </summary>
    public int Port { get; private set; }

    /// <summary>
    /// Starts listening for a single OAuth callback on a random available port.
    /// </summary>
    public void Start()
    {
        Port = GetAvailablePort();
        // HttpListener prefixes must end with a slash, and any path below oauth-callback matches.
        var prefix = $"http://localhost:{Port}/oauth-callback/";

        _listener = new HttpListener();
        _listener.Prefixes.Add(prefix);
        _listener.Start();

        _log.Debug($"OAuth listener started on {prefix}", "OAUTH");
    }

    /// <summary>
    /// Waits for the OAuth callback. Returns the API key, server URL, and user/tenant info.
    /// Times out after the specified duration (default 5 minutes).
    /// </summary>
    public async Task<OAuthCallbackResult> WaitForCallbackAsync(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        if (_listener == null || !_listener.IsListening)
            throw new InvalidOperationException("Listener is not started");

        using var timeoutCts = new CancellationTokenSource(timeout);
        // The caller's token and the timeout feed one linked token, so either one ends the wait.
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

        try
        {
            var contextTask = _listener.GetContextAsync();

            // Race between callback and timeout
            var completed = await Task.WhenAny(contextTask, Task.Delay(Timeout.Infinite, linkedCts.Token));
            // A delay with an infinite period finishes only when the linked token cancels, so
            // reaching here means the timeout or the caller's token fired before a request
            // arrived. Caller cancellation also reports the timeout message.
            if (completed != contextTask)
            {
                return new OAuthCallbackResult { Success = false, ErrorMessage = "Sign in timed out. Please try again." };
            }

            var context = await contextTask;
            // ParseQueryString URL-decodes the values, and a missing key gives null; for example
            // "?error=access_denied" yields a null apikey.
            var query = HttpUtility.ParseQueryString(context.Request.Url?.Query ?? "");
            var apiKey = query["apikey"];
            var tenant = query["tenant"];
            var user = query["user"];

            // Send success/error HTML response
            var html = !string.IsNullOrEmpty(apiKey) ? GetSuccessHtml() : GetErrorHtml(query["error"] ?? "Unknown error");
            var buffer = Encoding.UTF8.GetBytes(html);
            context.Response.ContentType = "text/html; charset=utf-8";
            // This is the UTF-8 byte count, not the character count, and it is set before any body
            // bytes are written.
            context.Response.ContentLength64 = buffer.Length;
            await context.Response.OutputStream.WriteAsync(buffer, linkedCts.Token);
            context.Response.Close();

            // The browser has already received its page by this point, so the request is finished
            // even when sign-in failed.
            if (string.IsNullOrEmpty(apiKey))
            {
                return new OAuthCallbackResult { Success = false, ErrorMessage = query["error"] ?? "No API key received" };
            }

            _log.Info("OAuth callback received successfully", "OAUTH");
            return new OAuthCallbackResult
            {
                Success = true,
                ApiKey = apiKey,
                TenantName = tenant,
                UserName = user
            };
        }
        catch (OperationCanceledException)
        {
            // Reached when the write to the browser is cancelled through the linked token.
            return new OAuthCallbackResult { Success = false, ErrorMessage = "Sign in was cancelled." };
        }
        catch (Exception ex)
        {
            _log.Error($"OAuth listener error: {ex.Message}", "OAUTH");
            return new OAuthCallbackResult { Success = false, ErrorMessage = ex.Message };
        }
    }

    private static int GetAvailablePort()
    {
        // Binding port 0 lets the OS choose a free loopback port. The socket is closed right away
        // so HttpListener can take that number.
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string GetSuccessHtml()
    {
        return """
            <!DOCTYPE html>
            <html>
            <head>
                <meta charset="utf-8">
                <title>GarreNia</title>
                <style>
                    body { font-family: 'Segoe UI', sans-serif; display: flex; justify-content: center;
                           align-items: center; height: 100vh; margin: 0; background: #f5f5f5; }
                    .card { text-align: center; background: white; padding: 48px; border-radius: 12px;
                            box-shadow: 0 2px 8px rgba(0,0,0,0.1); }
                    h1 { color: #333; margin-bottom: 8px; }
                    p { color: #666; }
                </style>
            </head>
            <body>
                <div class="card">
                    <h1>Sign in complete!</h1>
                    <p>You can close this tab and return to GarreNia.</p>
                </div>
            </body>
            </html>
            """;
    }

    private static string GetErrorHtml(string error)
    {
        // The $$ prefix keeps the single CSS braces literal and makes {{...}} the interpolation
        // hole. The error text comes from the callback URL, so it is HTML-encoded.
        return $$"""
            <!DOCTYPE html>
            <html>
            <head>
                <meta charset="utf-8">
                <title>GarreNia - Error</title>
                <style>
                    body { font-family: 'Segoe UI', sans-serif; display: flex; justify-content: center;
                           align-items: center; height: 100vh; margin: 0; background: #f5f5f5; }
                    .card { text-align: center; background: white; padding: 48px; border-radius: 12px;
                            box-shadow: 0 2px 8px rgba(0,0,0,0.1); }
                    h1 { color: #c00; margin-bottom: 8px; }
                    p { color: #666; }
                </style>
            </head>
            <body>
                <div class="card">
                    <h1>Sign in failed</h1>
                    <p>{{WebUtility.HtmlEncode(error)}}</p>
                    <p>Please close this tab and try again.</p>
                </div>
            </body>
            </html>
            """;
    }

    public void Dispose()
    {
        try
        {
            _listener?.Stop();
            _listener?.Close();
        }
        catch { /* ignore */ }
        // Clearing the field makes a later WaitForCallbackAsync throw InvalidOperationException
        // instead of touching a closed listener.
        _listener = null;
    }
}

public class OAuthCallbackResult
{
    public bool Success { get; set; }
    public string? ApiKey { get; set; }
    public string? TenantName { get; set; }
    public string? UserName { get; set; }
    public string? ErrorMessage { get; set; }
}
