using System.Collections.Concurrent;

namespace GarreNia.Client.WinForms.Services;

/// <summary>
/// Log levels in order of verbosity (higher = more verbose).
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// Zero makes Off the default for an uninitialized LogLevel value.
    /// </summary>
    Off = 0,
    Error = 1,
    Warning = 2,
    Info = 3,
    Debug = 4,
    Verbose = 5
}
