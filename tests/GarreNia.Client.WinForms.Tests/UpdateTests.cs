/*
 * Checks update detection and download against a fresh test server whose latest release is 1.1.0.
 * The server's minimum supported version is changed per case to drive the below-minimum flag. The
 * download test feeds the URL returned by the check straight into DownloadUpdateAsync.
 */
using GarreNia.Client.WinForms.Services;
using GarreNiaServer;

namespace GarreNia.Client.WinForms.Tests;

public class UpdateTests : IDisposable
{
    private readonly StubServer _server = TestSupport.StartServer();
    private readonly UpdateService _updates = new();

    /// <summary>
    /// Versions compare by numeric parts: 1.10.0 is newer than 1.1.0 because 10 &gt; 1, so the
    /// third case reports no update and no required upgrade.
    /// </summary>
    [Theory]
    [InlineData("1.0.0", "1.0.0", true, false)]
    [InlineData("1.0.0", "1.0.5", true, true)]
    [InlineData("1.10.0", "1.0.0", false, false)]
    public async Task CheckTellsWhetherAnUpdateIsOfferedOrRequired(string current, string minimum, bool available, bool belowMinimum)
    {
        _server.Seed.Release.MinimumSupportedVersion = minimum;

        var result = await _updates.CheckForUpdateAsync(_server.BaseUrl, current);

        Assert.True(result!.Success);
        Assert.Equal(available, result.UpdateAvailable);
        Assert.Equal(belowMinimum, result.BelowMinimum);
        Assert.Equal("1.1.0", result.LatestVersion);
    }

    [Fact]
    public async Task DownloadWritesTheServedBytesAndReportsProgressTo100()
    {
        var check = await _updates.CheckForUpdateAsync(_server.BaseUrl, "1.0.0");
        var destination = Path.Combine(TestSupport.TempFolder(), "update.exe");
        var reported = new List<int>();

        // reported.Add receives each percentage as the download proceeds.
        await _updates.DownloadUpdateAsync(check!.DownloadUrl!, destination, reported.Add);

        var served = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "GarreNia-1.1.0.exe");
        Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(destination));
        // Only the final report is pinned to 100; earlier values are not checked.
        Assert.Equal(100, reported.Last());
    }

    public void Dispose()
    {
        _updates.Dispose();
        _server.Dispose();
    }
}
