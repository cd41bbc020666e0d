/*
 * Computes SHA-256 digests of files or byte arrays as lowercase hex prefixed "sha256:". File
 * hashing streams 80 KB chunks into one incremental hash, reporting cumulative bytes and honoring
 * cancellation.
 */
using System.Security.Cryptography;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for computing file hashes
/// </summary>
public class HashService
{
    /// <summary>
    /// Compute hash of a file (defaults to SHA256)
    /// </summary>
    public async Task<string> ComputeHashAsync(string filePath, CancellationToken cancellationToken = default)
    {
        return await ComputeSha256Async(filePath, null, cancellationToken);
    }
    
    /// <summary>
    /// Compute SHA256 hash of a file asynchronously
    /// </summary>
    public async Task<string> ComputeSha256Async(string filePath, IProgress<long>? progress = null, CancellationToken cancellationToken = default)
    {
        using var sha256 = SHA256.Create();
        using var stream = new FileStream(
            filePath, 
            FileMode.Open, 
            FileAccess.Read, 
            FileShare.Read, 
            bufferSize: 81920, // 80KB buffer
            FileOptions.SequentialScan | FileOptions.Asynchronous);
        
        var buffer = new byte[81920];
        int bytesRead;
        long totalBytesRead = 0;
        
        // TransformBlock per chunk, then an empty TransformFinalBlock, so an empty file yields the
        // digest of zero bytes.
        while ((bytesRead = await stream.ReadAsync(buffer, cancellationToken)) > 0)
        {
            sha256.TransformBlock(buffer, 0, bytesRead, buffer, 0);
            totalBytesRead += bytesRead;
            progress?.Report(totalBytesRead);
            
            // Cancellation is checked after each chunk is hashed and reported, not only inside
            // ReadAsync.
            cancellationToken.ThrowIfCancellationRequested();
        }
        
        sha256.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
        
        var hash = sha256.Hash!;
        // The 32 digest bytes become 64 hex characters, 71 with the prefix.
        return "sha256:" + Convert.ToHexString(hash).ToLowerInvariant();
    }
    
    /// <summary>
    /// Compute SHA256 hash of bytes
    /// </summary>
    public string ComputeSha256(byte[] data)
    {
        using var sha256 = SHA256.Create();
        var hash = sha256.ComputeHash(data);
        // Same format as the file path, so a file and its bytes give equal strings.
        return "sha256:" + Convert.ToHexString(hash).ToLowerInvariant();
    }
}
