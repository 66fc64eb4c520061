/*
 * Starts the app against a copy of the test catalog whose minimum Android version is raised, and
 * checks for the forced-update alert. The alert must open the store once per button press and then
 * come back. A second test uses the default catalog and expects no alert.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ForcedUpdateTests
{
    private const string UpdateMessage = "There is an updated version of the app";

    [Fact]
    public void AnOlderAppGetsAnUpdateAlertThatComesBackAfterItsButton()
    {
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")));
        // Raising minAndroidVersion to 2 makes the running app older than the minimum.
        catalog["appClient"]["minAndroidVersion"] = 2;
        // The edited catalog goes to a temp file, which is deleted in finally even if the test
        // fails.
        string catalogPath = Path.GetTempFileName();
        File.WriteAllText(catalogPath, catalog.ToJsonString());
        try
        {
            using (AppScene scene = new AppScene(catalogPath: catalogPath))
            {
                Assert.True(scene.RunUntil(() => scene.Do("screen").Contains(UpdateMessage)));
                scene.Do("call AlertDialog ButtonOnePressed");
                scene.Do("frames 1");

                // Pressing the alert's first button records exactly one opened URL.
                Assert.Single(Application.OpenedUrls, "https://store.example/genie");
                string screen = scene.Do("screen");
                // Equal first and last indexes mean the message appears once, so the returned
                // alert is not stacked on another.
                Assert.Equal(screen.IndexOf(UpdateMessage), screen.LastIndexOf(UpdateMessage));
                Assert.Contains(UpdateMessage, screen);
            }
        }
        finally
        {
            File.Delete(catalogPath);
        }
    }

    [Fact]
    public void AnAppAtTheMinimumVersionGetsNoUpdateAlert()
    {
        using (AppScene scene = new AppScene())
        {
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
            scene.Do("frames 5");
            Assert.DoesNotContain(UpdateMessage, scene.Do("screen"));
        }
    }
}
