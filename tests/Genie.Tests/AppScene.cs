using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GenieServer;
using Player;
using UnityEngine;

/// <summary>
/// The app as the Player starts it: the API server replacement on a free loopback port, a fresh data
/// folder, and the Player's boot scene. Commands are the Player's own.
/// </summary>
public sealed class AppScene : IDisposable
{
    public readonly string DataPath;
    public readonly string ApiUrl;
    public CatalogServer Server { get; private set; }
    public ApplicationModel App { get; private set; }

    /// <param name="catalogPath">The server's catalogue; the one beside the server when null.</param>
    public AppScene(bool serverRunning = true, string catalogPath = null)
    {
        // A new folder per scene, so no test sees the files or saved state of another.
        DataPath = Path.Combine(Path.GetTempPath(), "genie-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        // Set before the app is built, so that it writes its cache here; AppStartTests looks for
        // its files in DataPath.
        Environment.SetEnvironmentVariable("GENIE_DATA_PATH", DataPath);
        // Port 0 lets the system pick a free port. The probe is stopped so the server can bind
        // that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Without a server nothing listens on this port, so every request fails.
        ApiUrl = "http://127.0.0.1:" + port;
        if (serverRunning)
        {
            Server = new CatalogServer(port, catalogPath ?? Path.Combine(AppContext.BaseDirectory, "catalog.json"));
            Server.Start();
        }
        Start();
    }

    /// <summary>
    /// Starts the app again on the same data folder, as a user reopening it.
    /// </summary>
    public void Start()
    {
        // Start may run again on the same scene (AppStartTests reopens the app), so the earlier
        // app's loop is reset first.
        PlayerLoop.Reset();
        // A new process: the earlier app's handler of the version check is gone.
        GenieDataLibrary.OnAppClientRefreshed = null;
        App = BootScene.Build(ApiUrl);
    }

    public string Do(string command)
    {
        return Commands.Run(command);
    }

    /// <summary>
    /// Runs frames until the condition holds; false if it did not within maxFrames.
    /// </summary>
    public bool RunUntil(Func<bool> condition, int maxFrames = 900)
    {
        // The condition is checked before each frame, so no frame runs if it already holds.
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            Commands.Frames(1);
        }
        // One more check after the last frame. With maxFrames 5 that is at most 5 frames and 6
        // checks.
        return condition();
    }

    public void Dispose()
    {
        // Server is null when the scene was built with serverRunning false.
        PlayerLoop.Reset();
        if (Server != null)
        {
            Server.Dispose();
        }
        Directory.Delete(DataPath, true);
    }
}
