namespace GarreNia.Client.WinForms.Models;

/// <summary>
/// Envelope of the upload API's replies.
/// </summary>
public class ApiResponse<T>
{
    public bool Success { get; set; }
    public T? Data { get; set; }
    public ErrorInfo? Error { get; set; }
    public UpgradeInfo? Upgrade { get; set; }
}

public class ErrorInfo
{
    public string Code { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Plan offered when an upload goes past the account's quota.
/// </summary>
public class UpgradeInfo
{
    public string? NextPlan { get; set; }
    public string? NextPlanLimit { get; set; }
    public string? UpgradeUrl { get; set; }
}

public class CheckResult
{
    public bool Exists { get; set; }
    public string? Url { get; set; }
    public string? DownloadUrl { get; set; }
}

public class UploadResult
{
    public string Url { get; set; } = string.Empty;
    public string ShortCode { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public long FileSize { get; set; }
    public DateTime ExpiresAt { get; set; }
    public bool IsDuplicate { get; set; }
    public bool RequiresAccessCode { get; set; }
    public string? AccessCode { get; set; }
    public bool UsesCustomPassword { get; set; }
    public int MaxDownloads { get; set; }
    public string? Message { get; set; }
}

public class ChunkedUploadInitResult
{
    public string? SessionId { get; set; }
    public bool IsDuplicate { get; set; }
    public string? Url { get; set; }
    public string? ShortCode { get; set; }
    public string? FileName { get; set; }
    public long FileSize { get; set; }
    public DateTime? ExpiresAt { get; set; }
    public bool RequiresAccessCode { get; set; }
}

public class UploadProgress
{
    public long BytesSent { get; set; }
    public long TotalBytes { get; set; }
    public double SpeedBytesPerSecond { get; set; }
    public TimeSpan? EstimatedTimeRemaining { get; set; }
}
