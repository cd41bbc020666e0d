namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Response from POST /api/setup or POST /api/auth/login.
/// Contains API key and server configuration for client setup.
/// </summary>
public class SetupResponse
{
    public bool Success { get; set; }
    public SetupData? Data { get; set; }
    public SetupError? Error { get; set; }
}

public class SetupData
{
    /// <summary>
    /// Defaults to empty rather than null, so a reply that omits a field yields an empty string in
    /// LoginResult instead of null.
    /// </summary>
    public string ServerUrl { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string TenantName { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
}

public class SetupError
{
    /// <summary>
    /// Empty when the reply omits it; LoginService still substitutes its own text only when the
    /// whole Error block is missing.
    /// </summary>
    public string Code { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string? DownloadUrl { get; set; }
}
