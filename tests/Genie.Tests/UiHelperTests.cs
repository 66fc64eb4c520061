/*
 * Tests UI helpers against a running scene. The design browser's promo button shows the client's
 * name and plays the promo video from the API's files. A catalog copy with one long product name
 * checks that tile names are truncated. The project tray and the tray visibility toggle are then
 * exercised, and the material browser is checked to open on the usage of the chosen editor mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class UiHelperTests
{
    [Fact]
    public void DesignBrowserPromoButtonShowsTheAppClientsVideoAndPlaysIt()
    {
        using (AppScene scene = new AppScene())
        {
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
            // Movies recorded by earlier tests are cleared, so Assert.Single sees only this test's
            // playback.
            Handheld.PlayedMovies.Clear();
            scene.Do("call NewProjectView TransitionToNewView DesignBrowserViewPrefab");
            Assert.True(scene.RunUntil(() => Object.FindObjectOfType<PromoVideoButton>() != null));
            Assert.Equal("Genie", Object.FindObjectOfType<PromoVideoButton>().Name.text);
            scene.Do("call PagedDesignBrowserView PlayPromoVideo");
            Assert.Equal(scene.ApiUrl + "/files/promo.mp4", Assert.Single(Handheld.PlayedMovies));
        }
    }

    [Fact]
    public void ProjectTrayOpensOnItsChoiceSwitchesTheEditorAndTheBrowserOpensOnThatUsage()
    {
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")));
        // The marble treatment gets a long name in a temporary copy of the catalog, which then
        // starts the app in place of the bundled one.
        catalog["treatments"].AsArray().First(t => (string)t["id"] == "t-marble")["friendlyName"] = "Carrara Marble Polished Large Format Slab";
        string catalogPath = Path.GetTempFileName();
        File.WriteAllText(catalogPath, catalog.ToJsonString());
        using (AppScene scene = ProjectsTests.Started(catalogPath))
        {
            ProjectsTests.OpenSample(scene);
            ProductSelectionButton tile = Object.FindObjectOfType<ProductSelectionButton>();
            // The name is cut to its first 25 characters, "Carrara Marble Polished L", and
            // followed by "...".
            Assert.Equal("Carrara Marble Polished L...", tile.ExtraInfoPopout.nameText.text);

            ExpandableTrayModeControl tray = Object.FindObjectOfType<ExpandableTrayModeControl>();
            // A new project's tray opens a moment to show its choices, then closes.
            Assert.True(scene.RunUntil(() => !tray.ChoiceButtons.Any(choice => choice.gameObject.activeSelf)));
            scene.Do("call ExpandableTrayModeControl OnChoiceTapped SelectedChoice");
            scene.Do("frames 30");
            // Once the tray is opened, only Counters and Furniture are offered as choices.
            Assert.Equal(new[] { "Counters", "Furniture" }, tray.ChoiceButtons.Where(choice => choice.gameObject.activeSelf).Select(choice => choice.Label.text));
            scene.Do("call ExpandableTrayModeControl OnChoiceTapped Counters");
            scene.Do("frames 30");
            Assert.Equal("Counters", tray.SelectedChoice.Label.text);
            // Picking a choice closes the list and shows the counter editor.
            Assert.DoesNotContain(tray.ChoiceButtons, choice => choice.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<ProjectView>().CounterEditorView.gameObject.activeSelf);

            // The tray's button hides it (its icon offers to show it again) and shows it.
            MaterialTrayVisibilityHandler trayVisibility = Object.FindObjectOfType<MaterialTrayVisibilityHandler>();
            scene.Do("call MaterialTrayVisibilityHandler ToggleVisibility");
            // While the tray is hidden, the icon shows the "show" sprite. A second toggle brings
            // back the "hide" sprite.
            Assert.Same(trayVisibility.ToggleButtonShowSprite, trayVisibility.ToggleButtonIcon.sprite);
            scene.Do("call MaterialTrayVisibilityHandler ToggleVisibility");
            Assert.Same(trayVisibility.ToggleButtonHideSprite, trayVisibility.ToggleButtonIcon.sprite);

            scene.Do("call ProjectView ShowMaterialBrowser");
            Assert.True(scene.RunUntil(() => ProjectsTests.CurrentView == "PagedMaterialBrowserView"));
            // Exactly one usage button may be on, and it must be Counter, the usage that matches
            // the Counters mode.
            Assert.Equal("Counter", Assert.Single(Object.FindObjectOfType<PagedMaterialBrowserView>().UsageButtonsControl.ChoiceButtons, usage => usage.IsOn()).Label.text);
        }
        // The temporary catalog is deleted after the scene is disposed.
        File.Delete(catalogPath);
    }
}
