/*
 * Keeps the newest log entries in a bounded in-memory queue, appends each accepted entry to a
 * per-day file in the temp folder, then notifies subscribers. The single instance is built lazily
 * on first use of Instance, and that is when the log directory, the file path and the start banner
 * are set up. Log is the only path that adds entries; the level helpers only choose a LogLevel.
 */
using System.Collections.Concurrent;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Thread-safe circular log buffer with file persistence.
/// </summary>
public class LogService
{
    private static readonly Lazy<LogService> _instance = new(() => new LogService());
    public static LogService Instance => _instance.Value;

    private readonly ConcurrentQueue<LogEntry> _logEntries = new();
    private readonly object _lock = new();
    private const int MaxEntries = 1000;
    private readonly string _logFilePath;

    public LogLevel CurrentLevel { get; set; }

    public event Action<LogEntry>? LogEntryAdded;

    private LogService()
    {
        var logDir = Path.Combine(Path.GetTempPath(), "GarreNia", "logs");
        Directory.CreateDirectory(logDir);
        // The date is fixed at construction, so a process running past midnight keeps writing to
        // the first day's file.
        var fileName = $"garrenia-{DateTime.Now:yyyy-MM-dd}.log";
        _logFilePath = Path.Combine(logDir, fileName);

        File.AppendAllText(_logFilePath, $"\n=== GarreNia Client Started: {DateTime.Now:yyyy-MM-dd HH:mm:ss} ===\n");
    }

    public void Log(LogLevel level, string message, string? category = null)
    {
        // An entry passes only when its enum value is not above CurrentLevel, so the declaration
        // order of LogLevel decides which levels a setting lets through.
        if (level > CurrentLevel || CurrentLevel == LogLevel.Off) return;

        var entry = new LogEntry
        {
            Timestamp = DateTime.Now,
            Level = level,
            Message = message,
            Category = category
        };

        _logEntries.Enqueue(entry);
        while (_logEntries.Count > MaxEntries) _logEntries.TryDequeue(out _);

        try
        {
            // The lock keeps lines from concurrent callers from interleaving in the file; the
            // queue itself needs no lock.
            lock (_lock)
            {
                File.AppendAllText(_logFilePath, entry.ToString() + Environment.NewLine);
            }
        }
        catch { /* ignore file write errors */ }

        LogEntryAdded?.Invoke(entry);
    }

    public void Error(string message, string? category = null) => Log(LogLevel.Error, message, category);
    public void Warning(string message, string? category = null) => Log(LogLevel.Warning, message, category);
    public void Info(string message, string? category = null) => Log(LogLevel.Info, message, category);
    public void Debug(string message, string? category = null) => Log(LogLevel.Debug, message, category);
    public void Verbose(string message, string? category = null) => Log(LogLevel.Verbose, message, category);

    public IEnumerable<LogEntry> GetEntries() => _logEntries.ToArray();
    public void Clear() { while (_logEntries.TryDequeue(out _)) { } }

    public string GetLogText()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var entry in _logEntries)
            sb.AppendLine(entry.ToString());
        return sb.ToString();
    }

    public void SaveToFile(string filePath)
    {
        File.WriteAllText(filePath, GetLogText());
    }

    public string GetLogFilePath() => _logFilePath;
}

public class LogEntry
{
    public DateTime Timestamp { get; set; }
    public LogLevel Level { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? Category { get; set; }

    public override string ToString()
    {
        var levelStr = Level.ToString().ToUpper().PadRight(7);
        var cat = string.IsNullOrEmpty(Category) ? "" : $"[{Category}] ";
        // The level name is upper-cased and padded to seven characters, so Error with category
        // "LOGIN" gives "[14:03:22.517] ERROR   [LOGIN] text"; an empty category drops the bracket
        // and its space.
        return $"[{Timestamp:HH:mm:ss.fff}] {levelStr} {cat}{Message}";
    }
}
