/*
 * Drives UploadService end to end against a fresh test server per test, with seeded API keys for
 * Alice and Carol. Single, compressed, chunked and cancelled uploads are each checked against what
 * the server stored and its open sessions. UploadRuleTests then checks the hashing, compression
 * choice, progress counting and log filtering on their own.
 */
using GarreNia.Client.WinForms.Models;
using GarreNia.Client.WinForms.Services;
using GarreNiaServer;

namespace GarreNia.Client.WinForms.Tests;

public class UploadTests : IDisposable
{
    private const string AliceKey = "fld_alice_seeded_key";
    /// <summary>
    /// Built once and shared across all tests in the class; the fixed seed 7 gives the same bytes
    /// on every run.
    /// </summary>
    private static readonly Lazy<string> LargeFile = new(() =>
    {
        var path = Path.Combine(TestSupport.TempFolder(), "large.bin");
        // 50 MiB plus one byte, large enough for the upload to take the chunked path.
        var data = new byte[50 * 1024 * 1024 + 1];
        new Random(7).NextBytes(data);
        File.WriteAllBytes(path, data);
        return path;
    });

    private readonly StubServer _server = TestSupport.StartServer();
    private readonly UploadService _uploads = new();
    private readonly HashService _hashes = new();

    private static string MakeFile(string name, string text)
    {
        var path = Path.Combine(TestSupport.TempFolder(), name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Hashes the file first, then passes the hash and the optional access settings to
    /// UploadFileAsync; a maxDownloads of 0 is the default.
    /// </summary>
    private async Task<ApiResponse<UploadResult>> Upload(string path, string key = AliceKey, IProgress<UploadProgress>? progress = null,
        CancellationToken token = default, bool requireAccessCode = false, string? password = null, int maxDownloads = 0) =>
        await _uploads.UploadFileAsync(_server.BaseUrl, key, path, await _hashes.ComputeHashAsync(path), progress, token,
            requireAccessCode: requireAccessCode, accessPassword: password, maxDownloads: maxDownloads);

    [Fact]
    public async Task SingleUploadIsThenFoundByTheDuplicateCheck()
    {
        var path = MakeFile("report.txt", "quarterly numbers");
        var hash = await _hashes.ComputeHashAsync(path);
        // Before the upload, the server must not know this hash.
        Assert.False((await _uploads.CheckHashAsync(_server.BaseUrl, AliceKey, hash)).Data!.Exists);

        var result = await Upload(path);

        Assert.True(result.Success);
        Assert.Equal("report.txt", result.Data!.FileName);
        Assert.StartsWith(_server.BaseUrl + "/f/", result.Data.Url);
        var check = await _uploads.CheckHashAsync(_server.BaseUrl, AliceKey, hash);
        Assert.True(check.Data!.Exists);
        Assert.Equal(result.Data.Url, check.Data.Url);
        // Uploading the same content again is flagged as a duplicate.
        Assert.True((await Upload(path)).Data!.IsDuplicate);
    }

    [Fact]
    public async Task CompressedUploadIsAcceptedAndStoredDecompressed()
    {
        // 2000 repeats of a 19-character phrase, 38,000 characters in all, so compression has to
        // shrink it.
        var path = MakeFile("notes.txt", string.Concat(Enumerable.Repeat("compress me please ", 2000)));
        Assert.True(CompressionService.ShouldCompress(path));
        var compressed = await CompressionService.CompressToTempFileAsync(path);
        Assert.True(new FileInfo(compressed).Length < new FileInfo(path).Length);

        // The hash, size and name are those of the original file, not the compressed temp file,
        // and the server must store the decompressed bytes.
        var result = await _uploads.UploadFileAsync(_server.BaseUrl, AliceKey, compressed, await _hashes.ComputeHashAsync(path),
            originalFileSize: new FileInfo(path).Length, isCompressed: true, originalFileName: "notes.txt");

        Assert.True(result.Success, result.Error?.Message);
        Assert.Equal("notes.txt", result.Data!.FileName);
        Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(_server.StoredPath(_server.Files.Single())));
    }

    [Fact]
    public async Task ChunkedUploadArrivesWholeAndReportsProgressToTheEnd()
    {
        var reports = new List<UploadProgress>();

        var result = await Upload(LargeFile.Value, progress: new SyncProgress(reports.Add));

        Assert.True(result.Success, result.Error?.Message);
        // The test expects exactly six progress reports, the last one with every byte sent.
        Assert.Equal(6, reports.Count);
        Assert.Equal(reports.Last().TotalBytes, reports.Last().BytesSent);
        Assert.Equal(await _hashes.ComputeHashAsync(LargeFile.Value), await _hashes.ComputeHashAsync(_server.StoredPath(_server.Files.Single())));
        // A finished chunked upload leaves no open session on the server.
        Assert.Equal(0, _server.SessionCount);
    }

    [Fact]
    public async Task CancelledChunkedUploadDropsTheSession()
    {
        using var cts = new CancellationTokenSource();

        // Cancels on the first progress report, so cancellation comes after the upload has begun
        // sending.
        var result = await Upload(LargeFile.Value, progress: new SyncProgress(_ => cts.Cancel()), token: cts.Token);

        Assert.Equal("CANCELLED", result.Error!.Code);
        Assert.Equal(0, _server.SessionCount);
        Assert.Empty(_server.Files);
    }

    [Fact]
    public async Task AccessCodeOwnPasswordAndDownloadLimitComeBack()
    {
        var coded = (await Upload(MakeFile("a.txt", "first"), requireAccessCode: true, maxDownloads: 5)).Data!;
        Assert.True(coded.RequiresAccessCode);
        // A generated access code is six digits.
        Assert.Matches("^[0-9]{6}$", coded.AccessCode);
        Assert.Equal(5, coded.MaxDownloads);

        var own = (await Upload(MakeFile("b.txt", "second"), requireAccessCode: true, password: "my-secret")).Data!;
        Assert.True(own.UsesCustomPassword);
        // With a caller-supplied password no code is generated, and an unset download limit comes
        // back as 0.
        Assert.Null(own.AccessCode);
        Assert.Equal(0, own.MaxDownloads);
    }

    [Fact]
    public async Task OverQuotaComesBackWithTheUpgradeOffer()
    {
        // 4096 bytes is enough to take Carol's account over its quota.
        var result = await Upload(MakeFile("big.txt", new string('x', 4096)), key: "fld_carol_seeded_key");

        Assert.False(result.Success);
        Assert.Equal("QUOTA_EXCEEDED", result.Error!.Code);
        Assert.Equal("Pro", result.Upgrade!.NextPlan);
        Assert.Equal("100 GB", result.Upgrade.NextPlanLimit);
    }

    [Fact]
    public async Task UnknownKeyFails()
    {
        var path = MakeFile("c.txt", "third");
        Assert.Equal("UNAUTHORIZED", (await Upload(path, key: "fld_unknown")).Error!.Code);
        // The hash check fails on the unknown key itself, whatever hash is sent.
        Assert.False((await _uploads.CheckHashAsync(_server.BaseUrl, "fld_unknown", "sha256:00")).Success);
    }

    public void Dispose()
    {
        _uploads.Dispose();
        _server.Dispose();
    }
}

/// <summary>Reports on the caller's thread, so a test sees every report before the call returns.</summary>
internal sealed class SyncProgress(Action<UploadProgress> report) : IProgress<UploadProgress>
{
    /// <summary>
    /// Invokes the callback directly, unlike Progress&lt;T&gt;, which may post reports to a
    /// synchronization context after the call returns.
    /// </summary>
    public void Report(UploadProgress value) => report(value);
}

public class UploadRuleTests
{
    [Fact]
    public async Task HashIsPrefixedLowercaseSha256()
    {
        const string expected = "sha256:ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
        var path = Path.Combine(TestSupport.TempFolder(), "abc.txt");
        File.WriteAllText(path, "abc");

        Assert.Equal(expected, await new HashService().ComputeHashAsync(path));
        // Hashing a file and hashing the same bytes in memory must give the same prefixed,
        // lowercase hex digest.
        Assert.Equal(expected, new HashService().ComputeSha256(System.Text.Encoding.ASCII.GetBytes("abc")));
    }

    /// <summary>
    /// The extension check ignores case, so .ZIP and .Mp4 are both skipped, and a path with no
    /// extension is never compressed.
    /// </summary>
    [Theory]
    [InlineData("C:\\files\\README", false)]
    [InlineData("archive.ZIP", false)]
    [InlineData("movie.Mp4", false)]
    [InlineData("notes.txt", true)]
    public void ShouldCompressSkipsNoExtensionAndCompressedFormats(string path, bool expected)
    {
        Assert.Equal(expected, CompressionService.ShouldCompress(path));
    }

    [Fact]
    public void ProgressStreamReachesTotalBytes()
    {
        UploadProgress? last = null;
        var progress = new SyncProgress(p => last = p);
        using var stream = new ProgressStream(new MemoryStream(new byte[300_000]), 300_000, progress);

        // CopyTo drains the wrapped stream, so the last report must reach the full 300,000 bytes.
        stream.CopyTo(Stream.Null);

        Assert.Equal(300_000, last!.BytesSent);
        Assert.Equal(300_000, last.TotalBytes);
    }

    [Fact]
    public void LogPassesOnlyMessagesAtOrBelowTheLevelAndNothingWhenOff()
    {
        var log = LogService.Instance;
        var seen = new List<LogLevel>();
        // Filters on its own category, since the shared singleton may log entries from other code
        // meanwhile.
        Action<LogEntry> handler = e => { if (e.Category == "RuleTest") seen.Add(e.Level); };
        var previous = log.CurrentLevel;
        log.LogEntryAdded += handler;
        try
        {
            // At Warning, Error and Warning entries pass while Info and Verbose are dropped.
            log.CurrentLevel = LogLevel.Warning;
            log.Error("e", "RuleTest");
            log.Warning("w", "RuleTest");
            log.Info("i", "RuleTest");
            log.Verbose("v", "RuleTest");
            // Off blocks everything, even Error, so the list ends after two entries.
            log.CurrentLevel = LogLevel.Off;
            log.Error("e", "RuleTest");
        }
        finally
        {
            log.LogEntryAdded -= handler;
            // Restores the level the singleton had before, so later tests log as before.
            log.CurrentLevel = previous;
        }

        Assert.Equal(new List<LogLevel> { LogLevel.Error, LogLevel.Warning }, seen);
    }
}
