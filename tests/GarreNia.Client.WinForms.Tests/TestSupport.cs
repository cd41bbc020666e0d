using System.Net;
using System.Net.Sockets;
using GarreNiaServer;

namespace GarreNia.Client.WinForms.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// Points the settings folder at a temporary one before any test touches ConfigService, so
        /// no test writes the real user's settings.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTemporarySettingsFolder()
        {
            var home = Path.Combine(Path.GetTempPath(), "garrenia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(home, ".config"));
        }

        public static string TempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "garrenia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Starts the stand-in server in-process on a free loopback port, with empty data.</summary>
        public static StubServer StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new StubServer($"http://127.0.0.1:{port}/", TempFolder(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json"));
            server.Start();
            return server;
        }
    }
}
