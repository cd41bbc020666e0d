// Stand-in for the GarreNia service, which cannot be had here: a small HTTP server on
// HttpListener that answers every call the desktop client makes (sign-in, setup tokens, OAuth,
// client updates, duplicate check, single and chunked uploads) from the seed data in
// accounts.json and what was uploaded to it. It is not the real service.
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZstdSharp;

namespace GarreNiaServer;

public class Seed
{
    public List<Account> Accounts { get; set; } = new();
    public Dictionary<string, string> SetupTokens { get; set; } = new();
    public Dictionary<string, string> OAuthProviders { get; set; } = new();
    public Release Release { get; set; } = new();
    public Dictionary<string, string> Upgrade { get; set; } = new();
}

public class Account
{
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    public string TenantName { get; set; } = "";
    public string UserName { get; set; } = "";
    public bool TenantActive { get; set; }
    public string ApiKey { get; set; } = "";
    public long QuotaBytes { get; set; }
}

public class Release
{
    public string LatestVersion { get; set; } = "1.0.0";
    public string MinimumSupportedVersion { get; set; } = "1.0.0";
    public string ReleaseNotes { get; set; } = "";
    public bool IsCritical { get; set; }
    public string File { get; set; } = "";
}

public class StoredFile
{
    public string Owner { get; set; } = "";
    public string Hash { get; set; } = "";
    public string ShortCode { get; set; } = "";
    public string Url { get; set; } = "";
    public string FileName { get; set; } = "";
    public long FileSize { get; set; }
    public DateTime ExpiresAt { get; set; }
    public bool RequiresAccessCode { get; set; }
    public string? AccessCode { get; set; }
    public bool UsesCustomPassword { get; set; }
    public int MaxDownloads { get; set; }
}

/// <summary>What the server remembers across restarts, in state.json under the data folder.</summary>
public class State
{
    public Dictionary<string, string> IssuedKeys { get; set; } = new();
    public HashSet<string> UsedTokens { get; set; } = new();
    public List<StoredFile> Files { get; set; } = new();
}

public class UploadSession
{
    public string Owner { get; set; } = "";
    public string FileName { get; set; } = "";
    public string FileHash { get; set; } = "";
    public bool IsCompressed { get; set; }
    public bool RequireAccessCode { get; set; }
    public string AccessPassword { get; set; } = "";
    public int MaxDownloads { get; set; }
}

public class StubServer : IDisposable
{
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        WriteIndented = true
    };

    private readonly HttpListener _listener = new();
    private readonly string _prefix;
    private readonly string _dataDir;
    private readonly string _seedDir;
    private readonly object _lock = new();
    private readonly Dictionary<string, UploadSession> _sessions = new();
    private readonly State _state;

    public Seed Seed { get; }
    public string BaseUrl => _prefix.TrimEnd('/');

    public StubServer(string prefix, string dataDir, string seedPath)
    {
        _prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
        _dataDir = dataDir;
        _seedDir = Path.GetDirectoryName(Path.GetFullPath(seedPath))!;
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json)!;
        Directory.CreateDirectory(dataDir);
        var statePath = Path.Combine(dataDir, "state.json");
        _state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), Json)! : new State();
        _listener.Prefixes.Add(_prefix);
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { break; }
                _ = Task.Run(() => Handle(context));
            }
        });
    }

    public int SessionCount
    {
        get { lock (_lock) return _sessions.Count; }
    }

    public IReadOnlyList<StoredFile> Files
    {
        get { lock (_lock) return _state.Files.ToList(); }
    }

    public string StoredPath(StoredFile file) => Path.Combine(_dataDir, "files", file.ShortCode, file.FileName);

    private void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        var path = request.Url!.AbsolutePath.TrimEnd('/');
        var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url.PathAndQuery}");
        try
        {
            var method = request.HttpMethod;
            if (method == "GET" && path == "/api/status")
                Reply(context, 200, new { status = "ok" });
            else if (method == "POST" && path == "/api/auth/login")
                Login(context);
            else if (method == "POST" && path == "/api/auth/validate-key")
                ValidateKey(context);
            else if (method == "POST" && path == "/api/setup")
                Setup(context);
            else if (method == "GET" && path == "/api/auth/oauth-providers")
                Reply(context, 200, Seed.OAuthProviders.Keys.ToList());
            else if (method == "GET" && parts.Length == 4 && path.StartsWith("/api/oauth/login/"))
                OAuthLogin(context, parts[3]);
            else if (method == "GET" && path == "/api/client/update")
                Update(context);
            else if (method == "GET" && parts.Length == 2 && parts[0] == "download")
                Download(context, parts[1]);
            else if (parts.Length >= 2 && parts[0] == "api" && (parts[1] == "check" || parts[1] == "upload"))
                Uploads(context, method, parts);
            else
                Reply(context, 404, Error("NOT_FOUND", $"No route for {method} {path}"));
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            try { Reply(context, 500, Error("SERVER_ERROR", ex.Message)); } catch { }
        }
    }

    // ---- Sign-in ----

    private void Login(HttpListenerContext context)
    {
        var body = ReadJson(context.Request);
        var userName = Str(body, "userName");
        var account = Seed.Accounts.FirstOrDefault(a => string.Equals(a.Email, userName, StringComparison.OrdinalIgnoreCase));
        if (account == null || account.Password != Str(body, "password"))
            Reply(context, 401, Error("INVALID_CREDENTIALS", "Invalid email or password"));
        else
            ReplyWithKey(context, account);
    }

    private void ValidateKey(HttpListenerContext context)
    {
        var apiKey = Str(ReadJson(context.Request), "apiKey");
        var account = AccountForKey(apiKey);
        if (account == null)
            Reply(context, 401, Error("INVALID_KEY", "Unknown API key"));
        else
            ReplyWithKey(context, account, apiKey);
    }

    private void Setup(HttpListenerContext context)
    {
        var token = Str(ReadJson(context.Request), "token");
        if (IsOutdated(context.Request, out var outdated))
        {
            Reply(context, 426, outdated);
            return;
        }
        Account? account;
        lock (_lock)
        {
            account = token != null && Seed.SetupTokens.TryGetValue(token, out var email) && !_state.UsedTokens.Contains(token)
                ? Seed.Accounts.FirstOrDefault(a => a.Email == email)
                : null;
            if (account != null && account.TenantActive)
            {
                _state.UsedTokens.Add(token!);
                SaveState();
            }
        }
        if (account == null)
            Reply(context, 400, Error("INVALID_TOKEN", "Setup token is invalid or already used"));
        else
            ReplyWithKey(context, account);
    }

    /// <summary>Answers a good sign-in with the account's data and a newly issued key.</summary>
    private void ReplyWithKey(HttpListenerContext context, Account account, string? existingKey = null)
    {
        if (IsOutdated(context.Request, out var outdated))
        {
            Reply(context, 426, outdated);
            return;
        }
        if (!account.TenantActive)
        {
            Reply(context, 403, Error("TENANT_INACTIVE", $"Tenant {account.TenantName} is inactive"));
            return;
        }
        var key = existingKey ?? IssueKey(account);
        Reply(context, 200, new
        {
            success = true,
            data = new { serverUrl = BaseUrl, apiKey = key, tenantName = account.TenantName, userName = account.UserName }
        });
    }

    private string IssueKey(Account account)
    {
        var key = "fld_" + RandomHex(16);
        lock (_lock)
        {
            _state.IssuedKeys[key] = account.Email;
            SaveState();
        }
        return key;
    }

    private bool IsOutdated(HttpListenerRequest request, out object reply)
    {
        var version = request.Headers["X-Client-Version"];
        reply = new
        {
            success = false,
            error = new { code = "CLIENT_OUTDATED", message = $"Version {version} is no longer supported; please update to {Seed.Release.LatestVersion}.", downloadUrl = DownloadUrl }
        };
        return version != null && CompareVersions(version, Seed.Release.MinimumSupportedVersion) < 0;
    }

    private void OAuthLogin(HttpListenerContext context, string provider)
    {
        var query = context.Request.QueryString;
        var callback = $"http://localhost:{query["callback_port"]}/oauth-callback/";
        var entry = Seed.OAuthProviders.FirstOrDefault(p => string.Equals(p.Key, provider, StringComparison.OrdinalIgnoreCase));
        var account = entry.Key == null ? null : Seed.Accounts.FirstOrDefault(a => a.Email == entry.Value);
        var target = account == null
            ? callback + "?error=" + Uri.EscapeDataString($"Unknown provider: {provider}")
            : callback + $"?apikey={Uri.EscapeDataString(IssueKey(account))}&tenant={Uri.EscapeDataString(account.TenantName)}&user={Uri.EscapeDataString(account.UserName)}";
        context.Response.Redirect(target);
        context.Response.Close();
    }

    // ---- Client updates ----

    private string DownloadUrl => $"{_prefix}download/{Path.GetFileName(Seed.Release.File)}";

    private void Update(HttpListenerContext context)
    {
        var current = context.Request.QueryString["currentVersion"] ?? "0.0.0";
        var release = Seed.Release;
        Reply(context, 200, new
        {
            success = true,
            data = new
            {
                updateAvailable = CompareVersions(release.LatestVersion, current) > 0,
                latestVersion = release.LatestVersion,
                downloadUrl = DownloadUrl,
                releaseNotes = release.ReleaseNotes,
                isCritical = release.IsCritical,
                minimumSupportedVersion = release.MinimumSupportedVersion,
                belowMinimum = CompareVersions(current, release.MinimumSupportedVersion) < 0
            }
        });
    }

    private void Download(HttpListenerContext context, string name)
    {
        if (name != Path.GetFileName(Seed.Release.File))
        {
            Reply(context, 404, Error("NOT_FOUND", "No such download"));
            return;
        }
        var bytes = File.ReadAllBytes(Path.Combine(_seedDir, Seed.Release.File));
        context.Response.ContentType = "application/octet-stream";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    // ---- Uploads ----

    private void Uploads(HttpListenerContext context, string method, string[] parts)
    {
        var request = context.Request;
        var account = AccountForKey(request.Headers["X-API-Key"]);
        if (account == null)
        {
            Reply(context, 401, Error("UNAUTHORIZED", "A valid X-API-Key is required"));
            return;
        }

        if (method == "GET" && parts[1] == "check" && parts.Length == 3)
        {
            var existing = FindFile(account, Uri.UnescapeDataString(parts[2]));
            Reply(context, 200, new { success = true, data = new { exists = existing != null, url = existing?.Url, downloadUrl = existing?.Url } });
        }
        else if (method == "POST" && parts.Length == 2)
            SingleUpload(context, account);
        else if (method == "POST" && parts.Length == 3 && parts[2] == "init")
            InitSession(context, account);
        else if (method == "PATCH" && parts.Length == 3)
            WithSession(context, account, parts[2], session =>
            {
                var index = int.Parse(request.QueryString["index"] ?? "0");
                using (var file = File.Create(Path.Combine(SessionDir(parts[2]), $"{index:D6}.part")))
                    request.InputStream.CopyTo(file);
                Reply(context, 200, new { success = true, data = new { index } });
            });
        else if (method == "POST" && parts.Length == 4 && parts[3] == "complete")
            WithSession(context, account, parts[2], session =>
            {
                var dir = SessionDir(parts[2]);
                using var joined = new MemoryStream();
                foreach (var chunk in Directory.GetFiles(dir, "*.part").OrderBy(f => f, StringComparer.Ordinal))
                    using (var file = File.OpenRead(chunk))
                        file.CopyTo(joined);
                DropSession(parts[2]);
                Store(context, account, session.FileName, joined.ToArray(), session.IsCompressed, session.FileHash,
                    session.RequireAccessCode, session.AccessPassword, session.MaxDownloads);
            });
        else if (method == "DELETE" && parts.Length == 3)
            WithSession(context, account, parts[2], session =>
            {
                DropSession(parts[2]);
                Reply(context, 200, new { success = true });
            });
        else
            Reply(context, 404, Error("NOT_FOUND", "Unknown upload call"));
    }

    private void SingleUpload(HttpListenerContext context, Account account)
    {
        var request = context.Request;
        var form = ReadMultipart(request, out var fileName, out var fileBytes);
        if (fileBytes == null)
        {
            Reply(context, 400, Error("NO_FILE", "The request holds no file part"));
            return;
        }
        Store(context, account, fileName ?? "file", fileBytes,
            request.Headers["X-Content-Encoding"] == "zstd",
            request.Headers["X-File-Hash"] ?? form["fileHash"],
            request.Headers["X-Require-Access-Code"] == "true",
            request.Headers["X-Access-Password"],
            int.TryParse(request.Headers["X-Max-Downloads"], out var max) ? max : 0);
    }

    private void InitSession(HttpListenerContext context, Account account)
    {
        var body = ReadJson(context.Request);
        var hash = Str(body, "fileHash") ?? "";
        var existing = FindFile(account, hash);
        if (existing != null)
        {
            Reply(context, 200, new
            {
                success = true,
                data = new
                {
                    isDuplicate = true, url = existing.Url, shortCode = existing.ShortCode, fileName = existing.FileName,
                    fileSize = existing.FileSize, expiresAt = existing.ExpiresAt, requiresAccessCode = existing.RequiresAccessCode
                }
            });
            return;
        }
        var size = body.GetProperty("isCompressed").GetBoolean() ? body.GetProperty("originalSize").GetInt64() : body.GetProperty("fileSize").GetInt64();
        if (OverQuota(context, account, size))
            return;

        var id = Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(SessionDir(id));
        lock (_lock)
        {
            _sessions[id] = new UploadSession
            {
                Owner = account.Email,
                FileName = Str(body, "fileName") ?? "file",
                FileHash = hash,
                IsCompressed = body.GetProperty("isCompressed").GetBoolean(),
                RequireAccessCode = body.GetProperty("requireAccessCode").GetBoolean(),
                AccessPassword = Str(body, "accessPassword") ?? "",
                MaxDownloads = body.GetProperty("maxDownloads").GetInt32()
            };
        }
        Reply(context, 200, new { success = true, data = new { sessionId = id } });
    }

    private void WithSession(HttpListenerContext context, Account account, string id, Action<UploadSession> action)
    {
        UploadSession? session;
        lock (_lock) _sessions.TryGetValue(id, out session);
        if (session == null || session.Owner != account.Email)
            Reply(context, 404, Error("SESSION_NOT_FOUND", $"Upload session {id} does not exist"));
        else
            action(session);
    }

    private string SessionDir(string id) => Path.Combine(_dataDir, "sessions", id);

    private void DropSession(string id)
    {
        lock (_lock) _sessions.Remove(id);
        try { Directory.Delete(SessionDir(id), true); } catch (IOException) { }
    }

    /// <summary>
    /// Stores an uploaded file (decompressed when sent as zstd) after checking its hash, the
    /// account's duplicates and quota, and answers with the upload result.
    /// </summary>
    private void Store(HttpListenerContext context, Account account, string fileName, byte[] bytes, bool compressed,
        string? expectedHash, bool requireAccessCode, string? accessPassword, int maxDownloads)
    {
        if (compressed)
        {
            using var decompressor = new Decompressor();
            bytes = decompressor.Unwrap(bytes).ToArray();
        }
        var hash = Sha256(bytes);
        if (!string.IsNullOrEmpty(expectedHash) && !string.Equals(expectedHash, hash, StringComparison.OrdinalIgnoreCase))
        {
            Reply(context, 400, Error("HASH_MISMATCH", $"Received data hashes to {hash}, not {expectedHash}"));
            return;
        }

        var existing = FindFile(account, hash);
        if (existing != null)
        {
            Reply(context, 200, new { success = true, data = Result(existing, true, "File already exists") });
            return;
        }
        if (OverQuota(context, account, bytes.Length))
            return;

        var code = RandomHex(4);
        var customPassword = requireAccessCode && !string.IsNullOrEmpty(accessPassword);
        var file = new StoredFile
        {
            Owner = account.Email,
            Hash = hash,
            ShortCode = code,
            Url = $"{_prefix}f/{code}",
            FileName = Path.GetFileName(fileName),
            FileSize = bytes.Length,
            ExpiresAt = DateTime.UtcNow.AddDays(7),
            RequiresAccessCode = requireAccessCode,
            AccessCode = requireAccessCode && !customPassword ? RandomDigits(6) : null,
            UsesCustomPassword = customPassword,
            MaxDownloads = maxDownloads
        };
        Directory.CreateDirectory(Path.GetDirectoryName(StoredPath(file))!);
        File.WriteAllBytes(StoredPath(file), bytes);
        lock (_lock)
        {
            _state.Files.Add(file);
            SaveState();
        }
        Reply(context, 200, new { success = true, data = Result(file, false, "File uploaded") });
    }

    private static object Result(StoredFile file, bool duplicate, string message) => new
    {
        url = file.Url, shortCode = file.ShortCode, fileName = file.FileName, fileSize = file.FileSize,
        expiresAt = file.ExpiresAt, isDuplicate = duplicate, requiresAccessCode = file.RequiresAccessCode,
        accessCode = file.AccessCode, usesCustomPassword = file.UsesCustomPassword, maxDownloads = file.MaxDownloads, message
    };

    private bool OverQuota(HttpListenerContext context, Account account, long size)
    {
        long used;
        lock (_lock) used = _state.Files.Where(f => f.Owner == account.Email).Sum(f => f.FileSize);
        if (used + size <= account.QuotaBytes)
            return false;
        Seed.Upgrade.TryGetValue("nextPlan", out var nextPlan);
        Seed.Upgrade.TryGetValue("nextPlanLimit", out var nextPlanLimit);
        Reply(context, 402, new
        {
            success = false,
            error = new { code = "QUOTA_EXCEEDED", message = $"Storage quota exceeded: {used + size} of {account.QuotaBytes} bytes" },
            upgrade = new { nextPlan, nextPlanLimit, upgradeUrl = $"{_prefix}upgrade" }
        });
        return true;
    }

    private StoredFile? FindFile(Account account, string hash)
    {
        lock (_lock)
            return _state.Files.FirstOrDefault(f => f.Owner == account.Email && string.Equals(f.Hash, hash, StringComparison.OrdinalIgnoreCase));
    }

    private Account? AccountForKey(string? key)
    {
        if (string.IsNullOrEmpty(key))
            return null;
        string? email;
        lock (_lock) _state.IssuedKeys.TryGetValue(key!, out email);
        return Seed.Accounts.FirstOrDefault(a => a.ApiKey == key || a.Email == email);
    }

    // ---- Helpers ----

    private static NameValueCollection ReadMultipart(HttpListenerRequest request, out string? fileName, out byte[]? fileBytes)
    {
        var form = new NameValueCollection();
        fileName = null;
        fileBytes = null;
        var boundaryAt = request.ContentType?.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) ?? -1;
        if (boundaryAt < 0)
            return form;
        var boundary = Encoding.ASCII.GetBytes("--" + request.ContentType!.Substring(boundaryAt + 9).Trim('"'));
        using var buffer = new MemoryStream();
        request.InputStream.CopyTo(buffer);
        var body = buffer.ToArray();

        var start = IndexOf(body, boundary, 0);
        while (start >= 0)
        {
            var partStart = start + boundary.Length + 2; // past the boundary's CRLF
            var next = IndexOf(body, boundary, partStart);
            if (next < 0)
                break;
            var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
            var headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
            var content = new byte[next - 2 - (headerEnd + 4)]; // the part ends with CRLF before the boundary
            Array.Copy(body, headerEnd + 4, content, 0, content.Length);
            var name = HeaderParam(headers, "name");
            if (name == "file")
            {
                fileName = HeaderParam(headers, "filename");
                fileBytes = content;
            }
            else if (name != null)
                form[name] = Encoding.UTF8.GetString(content);
            start = next;
        }
        return form;
    }

    private static string? HeaderParam(string headers, string param)
    {
        foreach (var piece in headers.Split(';', '\r', '\n'))
        {
            var kv = piece.Trim().Split(new[] { '=' }, 2);
            if (kv.Length == 2 && kv[0] == param)
                return kv[1].Trim('"');
        }
        return null;
    }

    private static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (var i = from; i <= data.Length - pattern.Length; i++)
        {
            var j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length)
                return i;
        }
        return -1;
    }

    private static JsonElement ReadJson(HttpListenerRequest request)
    {
        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        var text = reader.ReadToEnd();
        return JsonDocument.Parse(text.Length == 0 ? "{}" : text).RootElement;
    }

    private static string? Str(JsonElement body, string name) =>
        body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

    private static object Error(string code, string message) => new { success = false, error = new { code, message } };

    private static void Reply(HttpListenerContext context, int status, object body)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(body, Json);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private void SaveState() => File.WriteAllText(Path.Combine(_dataDir, "state.json"), JsonSerializer.Serialize(_state, Json));

    private static int CompareVersions(string a, string b) =>
        Version.TryParse(a, out var va) && Version.TryParse(b, out var vb) ? va.CompareTo(vb) : string.CompareOrdinal(a, b);

    private static string Sha256(byte[] data)
    {
        using var sha = SHA256.Create();
        return "sha256:" + BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
    }

    private static string RandomHex(int bytes)
    {
        var data = new byte[bytes];
        using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(data);
        return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
    }

    private static string RandomDigits(int count)
    {
        var random = new Random();
        return string.Concat(Enumerable.Range(0, count).Select(_ => random.Next(10)));
    }

    public void Dispose()
    {
        try { _listener.Stop(); _listener.Close(); } catch { }
    }
}
