/*
 * Sends files and related requests to the server, with every call carrying the caller's API key in
 * an X-API-Key header except the connectivity test. UploadFileAsync decides by file size. Files up
 * to 50 MB go as one multipart POST. Larger files use a session: an INIT request returns a session
 * id or a duplicate match, 10 MB chunks are sent as PATCH requests with retries, and a COMPLETE
 * request finalizes the upload. If a started session fails or is cancelled, CancelSessionAsync
 * deletes it. All requests share one HttpClient with a two-hour timeout and a version-stamped
 * User-Agent. Most failures are returned as an ApiResponse with an error code rather than thrown.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using GarreNia.Client.WinForms.Models;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Service for uploading files to GarreNia server
/// </summary>
public class UploadService : IDisposable
{
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _jsonOptions;
    private readonly LogService _log = LogService.Instance;
    
    // Chunked upload constants
    private const long ChunkedUploadThreshold = 50 * 1024 * 1024; // 50 MB
    /// <summary>
    /// Each PATCH request carries at most this many bytes; the chunk buffer is this size as well.
    /// </summary>
    private const int ChunkSize = 10 * 1024 * 1024; // 10 MB
    /// <summary>
    /// Total attempts per chunk, counting the first one, not retries after it.
    /// </summary>
    private const int MaxChunkRetries = 3;

    public UploadService()
    {
        var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "1.0.0";
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromHours(2), // Long timeout for large uploads
        };
        _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("GarreNia-Windows/" + version);
        
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };
    }

    /// <summary>
    /// Check if file hash already exists on server
    /// </summary>
    public async Task<ApiResponse<CheckResult>> CheckHashAsync(string serverUrl, string apiKey, string hash, CancellationToken cancellationToken = default)
    {
        try
        {
            // The hash is escaped because it becomes a path segment of the request URL.
            var escapedHash = Uri.EscapeDataString(hash);
            var url = $"{serverUrl.TrimEnd('/')}/api/check/{escapedHash}";
            _log.Debug($"GET {url}", "HTTP");
            // The key is masked in the log, while the real key goes in the request header below.
            _log.Verbose($"Headers: X-API-Key={MaskApiKey(apiKey)}", "HTTP");
            
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("X-API-Key", apiKey);

            var response = await _httpClient.SendAsync(request, cancellationToken);
            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "HTTP");
            
            var json = await response.Content.ReadAsStringAsync(cancellationToken);
            _log.Verbose($"Response Body: {TruncateJson(json)}", "HTTP");

            // A non-success status is not treated as an exception; the server's JSON error body is
            // parsed and returned like a normal reply.
            var result = JsonSerializer.Deserialize<ApiResponse<CheckResult>>(json, _jsonOptions);
            // A body that deserializes to null, such as the literal "null", is reported as
            // PARSE_ERROR.
            return result ?? new ApiResponse<CheckResult> 
            { 
                Success = false, 
                Error = new ErrorInfo { Code = "PARSE_ERROR", Message = "Failed to parse response" } 
            };
        }
        catch (Exception ex)
        {
            _log.Error($"CheckHash failed: {ex.Message}", "HTTP");
            return new ApiResponse<CheckResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "REQUEST_ERROR", Message = ex.Message }
            };
        }
    }

    /// <summary>
    /// Uploads a file to the server with progress reporting
    /// Uses chunked upload for files > 50MB
    /// </summary>
    public async Task<ApiResponse<UploadResult>> UploadFileAsync(
        string serverUrl, 
        string apiKey, 
        string filePath, 
        string? fileHash = null,
        IProgress<UploadProgress>? progress = null,
        CancellationToken cancellationToken = default,
        long? originalFileSize = null,
        bool isCompressed = false,
        string? originalFileName = null,
        bool requireAccessCode = false,
        string? accessPassword = null,
        int maxDownloads = 0)
    {
        // FileInfo.Length throws for a missing file, and that exception is not caught here, unlike
        // the failures handled inside the two upload paths.
        var fileInfo = new FileInfo(filePath);
        
        // Use chunked upload for large files
        if (fileInfo.Length > ChunkedUploadThreshold)
        {
            // The comparison is strict, so a file of exactly 52,428,800 bytes (50 MB) still goes
            // through the single-request path.
            return await UploadFileChunkedAsync(serverUrl, apiKey, filePath, fileHash, progress, cancellationToken, originalFileSize, isCompressed, originalFileName, requireAccessCode, accessPassword, maxDownloads);
        }
        
        // Regular upload for small files
        return await UploadFileSingleAsync(serverUrl, apiKey, filePath, fileHash, progress, cancellationToken, originalFileSize, isCompressed, originalFileName, requireAccessCode, accessPassword, maxDownloads);
    }
    
    /// <summary>
    /// Helper method to add file protection headers to HTTP request
    /// </summary>
    private static void AddProtectionHeaders(HttpRequestMessage request, bool requireAccessCode, string? accessPassword, int maxDownloads)
    {
        // The access-code flag is sent whenever it is requested, even without a password.
        if (requireAccessCode)
        {
            request.Headers.Add("X-Require-Access-Code", "true");
        }
        // A password is sent only together with the access-code flag and only when it is
        // non-empty.
        if (requireAccessCode && !string.IsNullOrEmpty(accessPassword))
        {
            request.Headers.Add("X-Access-Password", accessPassword);
        }
        // A value of zero or less adds no header, so the download count is not limited.
        if (maxDownloads > 0)
        {
            request.Headers.Add("X-Max-Downloads", maxDownloads.ToString());
        }
    }
    
    /// <summary>
    /// Single-part upload for files <= 50MB
    /// </summary>
    private async Task<ApiResponse<UploadResult>> UploadFileSingleAsync(
        string serverUrl, 
        string apiKey, 
        string filePath, 
        string? fileHash,
        IProgress<UploadProgress>? progress,
        CancellationToken cancellationToken,
        long? originalFileSize = null,
        bool isCompressed = false,
        string? originalFileName = null,
        bool requireAccessCode = false,
        string? accessPassword = null,
        int maxDownloads = 0)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/upload";
            var fileInfo = new FileInfo(filePath);
            
            _log.Debug($"POST {url} (single upload)", "HTTP");
            _log.Debug($"File: {fileInfo.Name}, Size: {fileInfo.Length} bytes", "HTTP");

            // The file is opened with shared read access and asynchronous sequential reads, so
            // other readers are not blocked while it streams.
            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, FileOptions.SequentialScan | FileOptions.Asynchronous);
            // ProgressStream wraps the file stream with its length and the progress sink, and that
            // wrapped stream is what the multipart body reads.
            using var progressStream = new ProgressStream(fileStream, fileInfo.Length, progress);
            using var content = new MultipartFormDataContent();
            
            var fileContent = new StreamContent(progressStream);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            
            // Use original file name for display (before merging images into ZIP)
            var displayFileName = originalFileName ?? fileInfo.Name;
            content.Add(fileContent, "file", displayFileName);
            // The machine name is sent as a form field and again as the X-Source-Machine header
            // below.
            content.Add(new StringContent(System.Environment.MachineName), "machineName");
            
            // The hash is sent only when one is provided, as a form field and again as the
            // X-File-Hash header.
            if (!string.IsNullOrEmpty(fileHash))
            {
                content.Add(new StringContent(fileHash), "fileHash");
            }

            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = content
            };
            request.Headers.Add("X-API-Key", apiKey);
            
            // Add file hash header for duplicate detection
            if (!string.IsNullOrEmpty(fileHash))
            {
                request.Headers.Add("X-File-Hash", fileHash);
            }
            
            // Add source machine header
            request.Headers.Add("X-Source-Machine", System.Environment.MachineName);
            
            // Add protection headers
            AddProtectionHeaders(request, requireAccessCode, accessPassword, maxDownloads);
            
            // Add compression headers if file was zstd-compressed
            if (isCompressed)
            {
                request.Headers.Add("X-Content-Encoding", "zstd");
                if (originalFileSize.HasValue)
                {
                    request.Headers.Add("X-Original-Size", originalFileSize.Value.ToString());
                }
            }

            // ResponseContentRead waits until the whole reply has arrived before returning.
            var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
            var json = await response.Content.ReadAsStringAsync(cancellationToken);

            var result = JsonSerializer.Deserialize<ApiResponse<UploadResult>>(json, _jsonOptions);
            return result ?? new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "PARSE_ERROR", Message = "Failed to parse response" }
            };
        }
        catch (OperationCanceledException)
        {
            // Covers cancellation by the caller's token and also HttpClient timeouts, which
            // surface as TaskCanceledException, a subclass.
            return new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "CANCELLED", Message = "Upload was cancelled" }
            };
        }
        catch (Exception ex)
        {
            _log.Error($"Single upload failed: {ex.Message}", "HTTP");
            return new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "REQUEST_ERROR", Message = ex.Message }
            };
        }
    }
    
    /// <summary>
    /// Chunked upload for files > 50MB
    /// Upload sequence: INIT → chunks (10MB each) → COMPLETE
    /// </summary>
    private async Task<ApiResponse<UploadResult>> UploadFileChunkedAsync(
        string serverUrl, 
        string apiKey, 
        string filePath, 
        string? fileHash,
        IProgress<UploadProgress>? progress,
        CancellationToken cancellationToken,
        long? originalFileSize = null,
        bool isCompressed = false,
        string? originalFileName = null,
        bool requireAccessCode = false,
        string? accessPassword = null,
        int maxDownloads = 0)
    {
        var baseUrl = serverUrl.TrimEnd('/');
        var fileInfo = new FileInfo(filePath);
        var uploadFileName = originalFileName ?? fileInfo.Name;
        // Declared outside the try so that both catch blocks can delete a session that INIT
        // already created.
        string? sessionId = null;
        
        try
        {
            _log.Debug($"Starting chunked upload for {uploadFileName} ({fileInfo.Length} bytes)", "HTTP");

            // Step 1: INIT - Create upload session
            var initPayload = new
            {
                fileName = uploadFileName,
                fileSize = fileInfo.Length,
                fileHash = fileHash ?? "",
                isCompressed = isCompressed,
                originalSize = originalFileSize ?? 0,
                requireAccessCode = requireAccessCode,
                accessPassword = requireAccessCode ? (accessPassword ?? "") : "",
                maxDownloads = maxDownloads
            };

            var initRequest = new HttpRequestMessage(HttpMethod.Post, $"{baseUrl}/api/upload/init")
            {
                Content = new StringContent(JsonSerializer.Serialize(initPayload, _jsonOptions), Encoding.UTF8, "application/json")
            };
            initRequest.Headers.Add("X-API-Key", apiKey);
            initRequest.Headers.Add("X-Source-Machine", System.Environment.MachineName);
            AddProtectionHeaders(initRequest, requireAccessCode, accessPassword, maxDownloads);

            var initResponse = await _httpClient.SendAsync(initRequest, cancellationToken);
            var initJson = await initResponse.Content.ReadAsStringAsync(cancellationToken);

            var initResult = JsonSerializer.Deserialize<ApiResponse<ChunkedUploadInitResult>>(initJson, _jsonOptions);
            
            // On INIT failure the server's own error and any Upgrade information are passed
            // through to the caller.
            if (initResult == null || !initResult.Success)
            {
                return new ApiResponse<UploadResult>
                {
                    Success = false,
                    Error = initResult?.Error ?? new ErrorInfo { Code = "INIT_FAILED", Message = "Failed to initialize chunked upload" },
                    Upgrade = initResult?.Upgrade
                };
            }

            // Duplicate file - return existing file info instead of a session
            if (initResult.Data?.IsDuplicate == true)
            {
                // No bytes are uploaded; the server's stored file is reported back, with the local
                // name and the current UTC time used when its name or expiry is missing.
                return new ApiResponse<UploadResult>
                {
                    Success = true,
                    Data = new UploadResult
                    {
                        Url = initResult.Data.Url ?? "",
                        ShortCode = initResult.Data.ShortCode ?? "",
                        FileName = initResult.Data.FileName ?? uploadFileName,
                        FileSize = initResult.Data.FileSize,
                        ExpiresAt = initResult.Data.ExpiresAt ?? DateTime.UtcNow,
                        IsDuplicate = true,
                        RequiresAccessCode = initResult.Data.RequiresAccessCode,
                        Message = "File already exists"
                    }
                };
            }

            sessionId = initResult.Data?.SessionId;
            
            if (string.IsNullOrEmpty(sessionId))
            {
                return new ApiResponse<UploadResult>
                {
                    Success = false,
                    Error = new ErrorInfo { Code = "INIT_FAILED", Message = "No session ID returned" }
                };
            }

            _log.Debug($"Chunked upload session: {sessionId}", "HTTP");

            // Step 2: Upload chunks
            var startTime = DateTime.UtcNow;
            var totalSent = 0L;
            var chunkIndex = 0;
            // One buffer is reused for every chunk; each request is sent and awaited before the
            // next read overwrites the buffer.
            var buffer = new byte[ChunkSize];

            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, FileOptions.SequentialScan | FileOptions.Asynchronous);

            while (totalSent < fileInfo.Length)
            {
                // Checked once per chunk so that cancellation between chunks reaches the handler
                // that deletes the session.
                cancellationToken.ThrowIfCancellationRequested();
                
                // Read chunk from file
                var bytesRead = await ReadExactAsync(fileStream, buffer, cancellationToken);
                // Zero bytes means the file ended before reaching its length at the time it was
                // measured, so the loop stops instead of spinning.
                if (bytesRead == 0) break;

                // Upload chunk with retries
                var chunkSent = false;
                // The loop ends in only two ways: the chunk is sent, or the last attempt fails. A
                // failed last attempt either returns an error or throws, so any code after the
                // loop runs only for a chunk that was sent.
                for (var attempt = 1; attempt <= MaxChunkRetries && !chunkSent; attempt++)
                {
                    try
                    {
                        var chunkContent = new ByteArrayContent(buffer, 0, bytesRead);
                        chunkContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                        // The chunk index in the query lets the server place each piece; for a 125
                        // MB file the indices run from 0 to 12, and the last chunk holds 5 MB.
                        var chunkRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $"{baseUrl}/api/upload/{sessionId}?index={chunkIndex}")
                        {
                            Content = chunkContent
                        };
                        chunkRequest.Headers.Add("X-API-Key", apiKey);

                        var chunkResponse = await _httpClient.SendAsync(chunkRequest, cancellationToken);
                        var chunkJson = await chunkResponse.Content.ReadAsStringAsync(cancellationToken);

                        if (!chunkResponse.IsSuccessStatusCode)
                        {
                            _log.Warning($"Chunk {chunkIndex} attempt {attempt} failed: {chunkResponse.StatusCode}", "HTTP");
                            if (attempt == MaxChunkRetries)
                            {
                                // On the last failed attempt the body is parsed for a server
                                // error, and the session is deleted before returning.
                                var chunkResult = JsonSerializer.Deserialize<ApiResponse<object>>(chunkJson, _jsonOptions);
                                await CancelSessionAsync(baseUrl, apiKey, sessionId);
                                return new ApiResponse<UploadResult>
                                {
                                    Success = false,
                                    Error = chunkResult?.Error ?? new ErrorInfo { Code = "CHUNK_FAILED", Message = $"Chunk {chunkIndex} failed after {MaxChunkRetries} attempts" }
                                };
                            }
                            // The waits grow linearly, 1 second after the first failure and 2
                            // seconds after the second, and they stop early if the caller cancels.
                            await Task.Delay(1000 * attempt, cancellationToken); // Linear backoff
                            continue;
                        }

                        chunkSent = true;
                    }
                    catch (HttpRequestException) when (attempt < MaxChunkRetries)
                    {
                        _log.Warning($"Chunk {chunkIndex} attempt {attempt} network error, retrying...", "HTTP");
                        await Task.Delay(1000 * attempt, cancellationToken);
                    }
                }

                totalSent += bytesRead;
                chunkIndex++;

                // Report progress
                if (progress != null)
                {
                    var elapsed = DateTime.UtcNow - startTime;
                    // Speed is the average since the chunk loop began. For example, 30 MB sent in
                    // 10 seconds gives 3 MB/s, and for a 120 MB file the remaining 90 MB gives an
                    // estimate of 30 seconds.
                    var speed = elapsed.TotalSeconds > 0 ? totalSent / elapsed.TotalSeconds : 0;
                    var remaining = speed > 0 ? TimeSpan.FromSeconds((fileInfo.Length - totalSent) / speed) : TimeSpan.Zero;

                    progress.Report(new UploadProgress
                    {
                        BytesSent = totalSent,
                        TotalBytes = fileInfo.Length,
                        SpeedBytesPerSecond = speed,
                        EstimatedTimeRemaining = remaining
                    });
                }
            }

            _log.Debug($"All {chunkIndex} chunks sent, completing upload...", "HTTP");

            // Step 3: COMPLETE - Finalize upload
            var completeRequest = new HttpRequestMessage(HttpMethod.Post, $"{baseUrl}/api/upload/{sessionId}/complete");
            completeRequest.Headers.Add("X-API-Key", apiKey);
            AddProtectionHeaders(completeRequest, requireAccessCode, accessPassword, maxDownloads);

            var completeResponse = await _httpClient.SendAsync(completeRequest, cancellationToken);
            var completeJson = await completeResponse.Content.ReadAsStringAsync(cancellationToken);
            
            var completeResult = JsonSerializer.Deserialize<ApiResponse<UploadResult>>(completeJson, _jsonOptions);
            return completeResult ?? new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "PARSE_ERROR", Message = "Failed to parse completion response" }
            };
        }
        catch (OperationCanceledException)
        {
            _log.Warning("Chunked upload cancelled by user", "HTTP");
            
            // Cleanup session if cancelled
            if (!string.IsNullOrEmpty(sessionId))
            {
                await CancelSessionAsync(baseUrl, apiKey, sessionId);
            }
            
            return new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "CANCELLED", Message = "Upload was cancelled" }
            };
        }
        catch (Exception ex)
        {
            _log.Error($"Chunked upload failed: {ex.Message}", "HTTP");
            
            if (!string.IsNullOrEmpty(sessionId))
            {
                await CancelSessionAsync(baseUrl, apiKey, sessionId);
            }
            
            return new ApiResponse<UploadResult>
            {
                Success = false,
                Error = new ErrorInfo { Code = "REQUEST_ERROR", Message = ex.Message }
            };
        }
    }

    /// <summary>
    /// No cancellation token is passed, so the delete still goes out after the caller's token has
    /// been cancelled.
    /// </summary>
    private async Task CancelSessionAsync(string baseUrl, string apiKey, string sessionId)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, $"{baseUrl}/api/upload/{sessionId}");
            request.Headers.Add("X-API-Key", apiKey);
            await _httpClient.SendAsync(request);
        }
        catch
        {
            // Ignore errors during cancellation cleanup (session may have expired)
        }
    }

    /// <summary>
    /// A single ReadAsync may return fewer bytes than asked for, so this keeps reading until the
    /// buffer is full or the stream ends; every chunk except the last is exactly ChunkSize.
    /// </summary>
    private static async Task<int> ReadExactAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
    {
        var totalRead = 0;
        while (totalRead < buffer.Length)
        {
            var bytesRead = await stream.ReadAsync(buffer.AsMemory(totalRead, buffer.Length - totalRead), cancellationToken);
            if (bytesRead == 0) break; // End of stream
            totalRead += bytesRead;
        }
        return totalRead;
    }

    /// <summary>
    /// Test server connectivity
    /// </summary>
    public async Task<bool> TestConnectionAsync(string serverUrl, string apiKey)
    {
        try
        {
            var url = $"{serverUrl.TrimEnd('/')}/api/status";
            _log.Debug($"GET {url}", "HTTP");
            
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var response = await _httpClient.SendAsync(request);
            _log.Debug($"Response: {(int)response.StatusCode} {response.StatusCode}", "HTTP");
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            _log.Error($"Connection test failed: {ex.Message}", "HTTP");
            return false;
        }
    }
    
    private static string MaskApiKey(string? apiKey)
    {
        // Keys shorter than eight characters are hidden entirely, because showing four characters
        // at each end would reveal the whole key.
        if (string.IsNullOrEmpty(apiKey) || apiKey.Length < 8) return "***";
        // Shows the first and last four characters; for example, "abcdefghijkl" is logged as
        // "abcd...ijkl".
        return apiKey[..4] + "..." + apiKey[^4..];
    }
    
    private static string TruncateJson(string? json, int maxLength = 500)
    {
        if (string.IsNullOrEmpty(json)) return "(empty)";
        // Cuts log output at 500 characters by default and marks the cut, so large response bodies
        // do not fill the log.
        return json.Length <= maxLength ? json : json[..maxLength] + "... (truncated)";
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
