// Stand-in for the GarreNia service, which cannot be had here (see StubServer.cs).
// Usage: mono GarreNiaServer.exe [prefix] [data folder]
namespace GarreNiaServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
        var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        using var server = new StubServer(prefix, dataDir, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json"));
        server.Start();
        Console.WriteLine($"GarreNia stand-in server on {prefix}, data in {Path.GetFullPath(dataDir)}");
        Thread.Sleep(Timeout.Infinite);
    }
}
