/*
 * Starts a local Azurite blob server for tests and removes it afterwards. InitializeAsync walks up
 * from the test output folder to the azurite package folder and runs npm ci there when the blob
 * entry script is missing. It then reserves a free loopback port, starts node on that port with a
 * fresh temporary data folder, and waits for the server's "listens" output line before setting
 * BlobEndpoint. ConnectionString only points somewhere after InitializeAsync has run. DisposeAsync
 * kills the process tree and deletes the data folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Prirovan.DigitalLabJournal.Tests.Server;

/// <summary>
/// Azurite's blob service (npm package in tests/azurite, installed on first use) on a free port of this machine, with its
/// well-known development account, standing in for Azure Blob Storage.
/// </summary>
public sealed class Azurite : IAsyncLifetime
{
    private const string DevelopmentAccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    /// <summary>
    /// A new GUID per instance gives each fixture its own blob data folder; DisposeAsync deletes
    /// it.
    /// </summary>
    private readonly string _location = Path.Combine(Path.GetTempPath(), $"digitallabjournal-azurite-{Guid.NewGuid():N}");
    private Process? _process;

    /// <summary>
    /// Empty until InitializeAsync finishes, so ConnectionString read before then has an empty
    /// BlobEndpoint.
    /// </summary>
    public string BlobEndpoint { get; private set; } = string.Empty;

    public string ConnectionString =>
        $"DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey={DevelopmentAccountKey};BlobEndpoint={BlobEndpoint};";

    public async Task InitializeAsync()
    {
        var folder = AppContext.BaseDirectory;
        // Each pass moves one directory up; at the file system root GetDirectoryName returns null
        // and the search ends with the exception.
        while (!File.Exists(Path.Combine(folder, "azurite", "package.json")))
        {
            folder = Path.GetDirectoryName(folder) ?? throw new InvalidOperationException("tests/azurite/package.json not found.");
        }

        folder = Path.Combine(folder, "azurite");
        var main = Path.Combine(folder, "node_modules", "azurite", "dist", "src", "blob", "main.js");
        // The install only happens when node_modules lacks the blob entry script, so later runs
        // reuse the installed package.
        if (!File.Exists(main))
        {
            using var install = Process.Start(new ProcessStartInfo("npm", "ci --no-audit --no-fund") { WorkingDirectory = folder })!;
            await install.WaitForExitAsync();
        }

        // Binding to port 0 lets the operating system choose a free port; the listener is stopped
        // right away so node can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        _process = Process.Start(new ProcessStartInfo("node",
            [main, "--blobHost", "127.0.0.1", "--blobPort", port.ToString(), "--location", _location, "--silent", "--skipApiVersionCheck"])
        {
            RedirectStandardOutput = true
        })!;
        // Reads standard output line by line until a line contains "listens"; a null line means
        // the output closed first and throws. All the work is in the condition, so the body stays
        // empty.
        while (!(await _process.StandardOutput.ReadLineAsync() ?? throw new InvalidOperationException("Azurite did not start.")).Contains("listens"))
        {
        }

        // Path-style endpoint: host and port, then the account name as the first path segment.
        BlobEndpoint = $"http://127.0.0.1:{port}/devstoreaccount1";
    }

    public Task DisposeAsync()
    {
        // Kill(true) ends the whole process tree; the null-conditional calls do nothing when the
        // process was never started.
        _process?.Kill(true);
        _process?.Dispose();
        if (Directory.Exists(_location))
        {
            Directory.Delete(_location, true);
        }

        return Task.CompletedTask;
    }
}
