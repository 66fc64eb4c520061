/*
 * Checks app start-up against the server replacement. A first launch shows the connecting message,
 * loads the library and writes ds-brands.json into the data folder. A relaunch with the server
 * gone still loads the library from that cache. With no server at all, the internet alert shows
 * and the library stays unavailable.
 */
using System.IO;
using Xunit;

public class AppStartTests
{
    [Fact]
    public void LibraryLoadsFromTheServerThenFromItsCache()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 1");
            Assert.Contains("Connecting to server...", scene.Do("screen"));
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
            Assert.True(scene.RunUntil(() => !scene.Do("screen").Contains("Connecting to server...")));
            Assert.True(File.Exists(Path.Combine(scene.DataPath, "ds-brands.json")));

            scene.Server.Dispose();
            scene.Start();
            // The cache may already be loaded when Start returns, so the check can pass before any
            // frame runs; otherwise it allows five frames.
            Assert.True(GenieDataLibrary.Instance.IsAvailable() || scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable(), 5));
        }
    }

    [Fact]
    public void WithoutTheServerTheInternetAlertShows()
    {
        using (AppScene scene = new AppScene(serverRunning: false))
        {
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("You need to be connected to the internet")));
            Assert.False(GenieDataLibrary.Instance.IsAvailable());
        }
    }
}
