using ZstdSharp;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Progress information for compression operations.
/// </summary>
public class CompressionProgress
{
    public long BytesProcessed { get; set; }
    public long TotalBytes { get; set; }
}

/// <summary>
/// Service for Zstd compression operations.
/// </summary>
public static class CompressionService
{
    private const int CompressionLevel = 3; // Balance between speed and ratio
    private const int BufferSize = 81920; // 80KB buffer for streaming

    /// <summary>
    /// Files with these extensions are skipped for compression (already compressed).
    /// </summary>
    private static readonly HashSet<string> SkipExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".zip", ".rar", ".7z", ".gz", ".bz2", ".xz", ".zst", ".lz4", ".lzma",
        ".mp4", ".mkv", ".avi", ".mov", ".webm",
        ".mp3", ".aac", ".ogg", ".flac",
        ".jpg", ".jpeg", ".png", ".gif", ".webp", ".avif", ".heic",
        ".pdf", ".docx", ".xlsx", ".pptx",
        ".cab", ".msi"
    };

    /// <summary>
    /// Check if a file should be compressed based on its extension.
    /// </summary>
    public static bool ShouldCompress(string filePath)
    {
        var extension = Path.GetExtension(filePath);
        // Files with no extension are never compressed. The list is matched case-insensitively, so
        // ".ZIP" is skipped too.
        return !string.IsNullOrEmpty(extension) && !SkipExtensions.Contains(extension);
    }

    /// <summary>
    /// Compress a file to a temporary file using Zstd.
    /// Returns the path to the compressed temporary file.
    /// </summary>
    public static async Task<string> CompressToTempFileAsync(
        string filePath,
        IProgress<CompressionProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        // Every call makes a new file. The caller owns it and must delete it.
        var tempPath = Path.Combine(Path.GetTempPath(), $"garrenia_{Guid.NewGuid()}.zst");
        var fileInfo = new FileInfo(filePath);
        var totalBytes = fileInfo.Length;
        long bytesProcessed = 0;

        using var inputStream = new FileStream(
            filePath,
            FileMode.Open,
            FileAccess.Read,
            FileShare.Read,
            BufferSize,
            FileOptions.SequentialScan | FileOptions.Asynchronous);

        using var outputStream = new FileStream(
            tempPath,
            FileMode.Create,
            FileAccess.Write,
            FileShare.None,
            BufferSize,
            FileOptions.Asynchronous);

        // Declared last, this is disposed first, which flushes the final frame into the output
        // file before that file closes. Disposal runs as the method returns, so the file is
        // complete when the caller gets the path.
        using var compressionStream = new CompressionStream(outputStream, CompressionLevel);

        var buffer = new byte[BufferSize];
        int bytesRead;

        try
        {
            while ((bytesRead = await inputStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
            {
                await compressionStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                bytesProcessed += bytesRead;
                // Progress counts input bytes read, not compressed bytes written, so
                // BytesProcessed ends equal to TotalBytes.
                progress?.Report(new CompressionProgress { BytesProcessed = bytesProcessed, TotalBytes = totalBytes });
            }
        }
        catch
        {
            // A cancelled or failed compression leaves no partial file behind.
            try { compressionStream.Dispose(); } catch { }
            // The file is opened with FileShare.None, so its handle must be closed before the
            // delete can succeed.
            outputStream.Dispose();
            File.Delete(tempPath);
            throw;
        }

        return tempPath;
    }
}
