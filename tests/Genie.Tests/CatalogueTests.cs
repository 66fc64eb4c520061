/*
 * Drives the Player's catalogue views through its command interpreter against the server
 * replacement and checks what the screen dump shows. Each test builds a fresh AppScene and opens a
 * view from the home view with Open. It then issues call commands naming a component (optionally
 * narrowed by :objectName) and a method, and reads label texts back with Shown or Cards. Cards
 * waits until the template names Material and Design are gone, so asserts read the served page.
 * Order, video and share effects are read from the static lists Application.OpenedUrls,
 * Handheld.PlayedMovies and NativeShare.Shares.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The catalogue jobs as the Player runs them against the server replacement: the product and
/// inspiration browsers, detail views, favourites, sharing, requests for information and partner mode.
/// </summary>
public class CatalogueTests
{
    /// <summary>
    /// The first page holds four products in the order the server sends them; a page change is not
    /// shown at once, so RunUntil waits for a name only the target page has before the whole page
    /// is compared.
    /// </summary>
    [Fact]
    public void BrowsingPagesUsagesAndFiltersShowsThePagesTheServerComputes()
    {
        using (AppScene scene = new AppScene())
        {
            Open(scene, "DefaultMaterialBrowserPrefab");
            Assert.Equal(new[] { "Blue Mosaic", "Carrara Marble", "Forest Print", "Granite Counter" }, Cards(scene, "NameText"));

            scene.Do("call MaterialPageScrollerController NextPage");
            Assert.True(scene.RunUntil(() => Shown(scene, "NameText").Contains("Loft Sofa")));
            Assert.Equal(new[] { "Kilim Rug", "Linen Wallpaper", "Loft Sofa", "Quartz Counter" }, Shown(scene, "NameText"));

            scene.Do("call MaterialPageScrollerController PreviousPage");
            Assert.True(scene.RunUntil(() => Shown(scene, "NameText").Contains("Granite Counter")));

            // Counter tiles are left out of the browser by the page parser.
            scene.Do("call UsageChoiceToggle:Tile UsageToggle true");
            Assert.Equal(new[] { "Blue Mosaic", "Carrara Marble", "Slate Grey", "Terracotta" }, Cards(scene, "NameText"));

            // Choosing All again only waits for the cards to settle; its page is compared after
            // the filters are cleared below.
            scene.Do("call UsageChoiceToggle:All UsageToggle true");
            Cards(scene, "NameText");

            // Clearing the filters returns to the list of the usage chosen last (all products).
            scene.Do("call FilterDropdownButton:Brand DropdownSelected");
            // Opening the Brand dropdown lists its tags; clicking the Cotto tag with a null event
            // narrows the list to the two Cotto products.
            scene.Do("call FilterTagButton:Cotto OnPointerClick null");
            Assert.Equal(new[] { "Blue Mosaic", "Terracotta" }, Cards(scene, "NameText"));
            scene.Do("call PagedMaterialBrowserFilters ClearAllFilterTags");
            Assert.Equal(new[] { "Blue Mosaic", "Carrara Marble", "Forest Print", "Granite Counter" }, Cards(scene, "NameText"));
        }
    }

    /// <summary>
    /// Opens Granite Counter, whose spec table repeats one size in four cells, then a tile, and
    /// checks the detail labels, the shop link, the video and the shared image.
    /// </summary>
    [Fact]
    public void ProductDetailShowsTheProductAndItsButtonsOrderPlayAndShare()
    {
        using (AppScene scene = new AppScene())
        {
            Open(scene, "DefaultMaterialBrowserPrefab");
            Cards(scene, "NameText");
            scene.Do("call MaterialBrowserButton:\"Granite Counter\" MaterialButtonPressed");
            // The pattern Cell\d matches every label named Cell plus one digit; the two headers
            // come first, then the values, so Granite gives Size, Finish and the size four times.
            Assert.Equal(new[] { "Size", "Finish" }.Concat(Enumerable.Repeat("183 x 4 x 64 cm", 4)), Shown(scene, "Cell\\d"));
            scene.Do("call MaterialDetailView TransitionBack");
            scene.Do("call UsageChoiceToggle:Tile UsageToggle true");
            Cards(scene, "NameText");
            scene.Do("call MaterialBrowserButton:\"Slate Grey\" MaterialButtonPressed");
            scene.Do("frames 2");
            string screen = scene.Do("screen");
            Assert.Contains("Title \"SLATE GREY\"", screen);
            Assert.Contains("Brand \"Stoneworks\"", screen);
            Assert.Contains("Description \"Slate Grey by Genie partners.\"", screen);
            Assert.Equal(new[] { "Size", "Finish", "30 x 60 cm", "Matte" }, Shown(scene, "Cell\\d"));

            scene.Do("call MaterialDetailView OrderButtonClicked");
            Assert.Equal("https://shop.example/t-slate", Application.OpenedUrls.Last());
            scene.Do("call MaterialDetailView VideoButtonClicked");
            Assert.EndsWith("/files/stone.mp4", Handheld.PlayedMovies.Last());

            // The count is taken before sharing because the static list keeps shares from earlier
            // tests; the share appears only after some frames, so RunUntil waits for a new entry.
            int shares = NativeShare.Shares.Count;
            scene.Do("call MaterialDetailView ShareButtonPressed");
            Assert.True(scene.RunUntil(() => NativeShare.Shares.Count > shares));
            AssertBrandMarked(NativeShare.Shares.Last().FilePath, "slate.png");
        }
    }

    /// <summary>
    /// Records each favourite change through the library's event, then restarts the app to check
    /// that the favourites were kept and are listed in My Materials.
    /// </summary>
    [Fact]
    public void FavouritesFromTileAndDetailAreKeptAndListedInMyMaterials()
    {
        using (AppScene scene = new AppScene())
        {
            List<string> changes = new List<string>();
            GenieDataLibrary.FavoriteStateChanged record = (product, favorite) => changes.Add(product.Id + "=" + favorite);
            GenieDataLibrary.OnFavoriteStateChanged += record;
            Open(scene, "DefaultMaterialBrowserPrefab");
            Cards(scene, "NameText");
            scene.Do("call FavoriteButton:\"Blue Mosaic\" FavoriteButtonPressed");
            scene.Do("call MaterialBrowserButton:\"Carrara Marble\" MaterialButtonPressed");
            // On the detail view the favourite button is the object named FavoriteButton;
            // recording False for t-marble shows Carrara Marble started as a favourite.
            scene.Do("call FavoriteButton:FavoriteButton FavoriteButtonPressed");
            GenieDataLibrary.OnFavoriteStateChanged -= record;
            Assert.Equal(new[] { "t-mosaic=True", "t-marble=False" }, changes);

            // Start rebuilds the app on the same data folder, so the list below must come from
            // what the first run kept.
            scene.Start();
            Open(scene, "MyMaterialsBrowserViewPrefab");
            // Blue Mosaic, favourited above, is absent here and appears only once the Tile usage
            // is chosen at the end.
            Assert.Equal(new[] { "Quartz Counter", "Granite Counter", "Kilim Rug", "Loft Sofa" }, Cards(scene, "NameText"));
            // Unchoosing the last colour, and the last finish, shows all the favourites again.
            scene.Do("call FilterDropdownButton:Color DropdownSelected");
            // Each tag is clicked twice, choosing it and then unchoosing it.
            scene.Do("call FilterTagButton:Red OnPointerClick null");
            scene.Do("call FilterTagButton:Red OnPointerClick null");
            scene.Do("call FilterDropdownButton:Finish DropdownSelected");
            scene.Do("call FilterTagButton:Gloss OnPointerClick null");
            scene.Do("call FilterTagButton:Gloss OnPointerClick null");
            Assert.Equal(new[] { "Quartz Counter", "Granite Counter", "Kilim Rug", "Loft Sofa" }, Cards(scene, "NameText"));
            scene.Do("call UsageChoiceToggle:Tile UsageToggle true");
            Assert.Equal("Blue Mosaic", Cards(scene, "NameText").Single());
        }
    }

    [Fact]
    public void InspirationsPageByUsageShowTheirProductsAndAreFavouritedAndShared()
    {
        using (AppScene scene = new AppScene())
        {
            Open(scene, "DesignBrowserViewPrefab");
            Assert.Equal(new[] { "Blue Bathroom", "Bright Kitchen", "Warm Living Room" }, Cards(scene, "TitleText"));
            // The inspiration's products arrive after its detail view opens, hence the wait for
            // exactly two names.
            scene.Do("call InspirationCard:\"Blue Bathroom\" InspirationButtonPressed");
            Assert.True(scene.RunUntil(() => Shown(scene, "NameText").Count == 2));
            Assert.Equal(new[] { "Blue Mosaic", "Slate Grey" }, Shown(scene, "NameText"));
            // Favourites the inspiration itself, which My Designs lists as its only card at the
            // end.
            scene.Do("call FavoriteButton:FavoriteButton FavoriteButtonPressed");
            scene.Do("call DesignIdeaDetailView TransitionBack");

            scene.Do("call FilterDropdownButton:Usage DropdownSelected");
            scene.Do("call FilterTagButton:Kitchen OnPointerClick null");
            Assert.Equal("Bright Kitchen", Cards(scene, "TitleText").Single());
            int shares = NativeShare.Shares.Count;
            // Sharing here starts from the card in the browser rather than from a detail view; the
            // brand mark is checked as for products.
            scene.Do("call InspirationCard:\"Bright Kitchen\" ShareButtonPressed");
            Assert.True(scene.RunUntil(() => NativeShare.Shares.Count > shares));
            AssertBrandMarked(NativeShare.Shares.Last().FilePath, "kitchen.png");
            scene.Do("call PagedDesignBrowserView TransitionBack");

            Open(scene, "MyDesignBrowserViewPrefab");
            Assert.Equal("Blue Bathroom", Cards(scene, "TitleText").Single());
        }
    }

    [Fact]
    public void RequestForInformationIsSavedSentAndAnswered()
    {
        using (AppScene scene = new AppScene())
        {
            Open(scene, "DefaultMaterialBrowserPrefab");
            Cards(scene, "NameText");
            scene.Do("call MaterialBrowserButton:\"Carrara Marble\" MaterialButtonPressed");
            scene.Do("call MaterialDetailView RequestSampleButtonPressed");
            // Each entry becomes a set_text call on the InputField named by its first word, e.g.
            // FirstName Ann gives InputField:FirstName set_text Ann.
            foreach (string field in new[] { "FirstName Ann", "SecondName Lee", "Email ann@example.org", "Address \"1 Main St\"", "PostCode 12345" })
            {
                scene.Do("call InputField:" + field.Replace(" ", " set_text "));
            }
            scene.Do("call Toggle:AgreeTermsConditions set_isOn true");
            // With every field but City filled and the terms accepted, Save stays disabled;
            // filling City enables it.
            Assert.Equal("= False", scene.Do("call Button:SaveButton get_interactable"));
            scene.Do("call InputField:City set_text Springfield");
            Assert.Equal("= True", scene.Do("call Button:SaveButton get_interactable"));
            scene.Do("call RequestInformationDialog SaveButtonClicked");
            // Saving keeps the details in PlayerPrefs under the dialog's keys, which is what lets
            // the next request skip the form.
            Assert.Equal("Springfield", PlayerPrefs.GetString(RequestInformationDialog.City_PREF));

            scene.Do("call InputField:Message set_text \"A sample, please\"");
            scene.Do("call RequestInformationDialog SendButtonClicked");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("Your enquiry has been sent")));

            // The saved details open the message panel at once; the server refuses an empty message.
            scene.Do("call MaterialDetailView RequestSampleButtonPressed");
            Assert.Contains("FullName \"Ann Lee\"", scene.Do("screen"));
            scene.Do("call RequestInformationDialog SendButtonClicked");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("There was a problem sending your enquiry")));
        }
    }

    [Fact]
    public void PartnerCodeLocksCatalogueFavouritesAndInspirationsToItsBrand()
    {
        using (AppScene scene = new AppScene())
        {
            Open(scene, "PartnerSettingsViewPrefab");
            // The lower-case code is refused with an alert closed by its first button; the
            // upper-case code switches partner mode on.
            scene.Do("call InputField:CodeInputText set_text stone42");
            scene.Do("call PartnerSettingsView ValidateCode");
            Assert.Contains("Code not found", scene.Do("screen"));
            scene.Do("call AlertDialog ButtonOnePressed");
            scene.Do("call InputField:CodeInputText set_text STONE42");
            scene.Do("call PartnerSettingsView ValidateCode");
            Assert.Equal(PartnerModeHelper.PartnerState.PartnerModeOn, PartnerModeHelper.GetPartnerState());
            scene.Do("call PartnerSettingsView CacheFavoritesButtonPressed");
            // Caching the favourites ends with a completion message; the three views below then
            // show only the partner brand's products, favourites and inspirations.
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("Caching Completed")));
            scene.Do("call PartnerSettingsView TransitionBack");

            Open(scene, "DefaultMaterialBrowserPrefab");
            Assert.Equal(new[] { "Carrara Marble", "Granite Counter", "Quartz Counter", "Slate Grey" }, Cards(scene, "NameText"));
            scene.Do("call PagedMaterialBrowserView TransitionBack");
            Open(scene, "MyMaterialsBrowserViewPrefab");
            // In partner mode My Materials lists only the brand's favourites, in the order the
            // library keeps them.
            Assert.Equal(new[] { "Carrara Marble", "Quartz Counter", "Granite Counter" }, Cards(scene, "NameText"));
            scene.Do("call MyMaterialsBrowserView TransitionBack");
            Open(scene, "DesignBrowserViewPrefab");
            Assert.Equal("Bright Kitchen", Cards(scene, "TitleText").Single());
            scene.Do("call PagedDesignBrowserView TransitionBack");

            Open(scene, "PartnerSettingsViewPrefab");
            // Turning partner mode off leaves the code available; removing the code returns the
            // state to unset.
            scene.Do("call PartnerSettingsView TogglePartnerModePressed false");
            Assert.Equal(PartnerModeHelper.PartnerState.PartnerModeAvailable, PartnerModeHelper.GetPartnerState());
            scene.Do("call PartnerSettingsView RemovePartnerModeButtonPressed");
            Assert.Equal(PartnerModeHelper.PartnerState.PartnerModeUnset, PartnerModeHelper.GetPartnerState());
        }
    }

    // Opens a view from the home view once the library is loaded.
    private static void Open(AppScene scene, string viewPrefab)
    {
        // Waits up to RunUntil's default of 900 frames for the library, then opens the view and
        // runs two frames before anything reads the screen.
        Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
        scene.Do("call NewProjectView TransitionToNewView " + viewPrefab);
        scene.Do("frames 2");
    }

    // The names on the cards once the page has replaced their placeholder names.
    private static List<string> Cards(AppScene scene, string name)
    {
        // Both reads take a fresh screen dump each frame; a page still showing any template card
        // named Material or Design counts as not ready, and an empty page keeps waiting too.
        Assert.True(scene.RunUntil(() => Shown(scene, name).Count > 0 && !Shown(scene, name).Any(n => n == "Material" || n == "Design")));
        return Shown(scene, name);
    }

    // The texts of the labels called name on the screen, in order.
    private static List<string> Shown(AppScene scene, string name)
    {
        // Matches whole lines of indentation, name, a space and a quoted text, e.g. NameText "Blue
        // Mosaic" gives Blue Mosaic; name is used as a regex, which is what lets Cell\d work.
        return Regex.Matches(scene.Do("screen"), "^ *" + name + " \"(.*)\"$", RegexOptions.Multiline)
            .Select(m => m.Groups[1].Value).ToList();
    }

    // The shared image is the served one with the brand mark in its bottom-right corner.
    private static void AssertBrandMarked(string path, string servedFile)
    {
        // LoadImage replaces the 2x2 size with the file's own size; the indices below assume both
        // images have the same size.
        Texture2D shared = new Texture2D(2, 2);
        Texture2D served = new Texture2D(2, 2);
        Assert.True(shared.LoadImage(File.ReadAllBytes(path)));
        Assert.True(served.LoadImage(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "files", servedFile))));
        Color[] before = served.GetPixels();
        Color[] after = shared.GetPixels();
        // GetPixels runs row by row from the bottom, so index is y * width + x: corner is x =
        // width - 20, y = 20, near the bottom right, and top is x = 20, y = height - 20, near the
        // top left; for a 100-wide image, corner is 2080.
        int corner = 20 * served.width + served.width - 20;
        int top = (served.height - 20) * served.width + 20;
        // The mark must change the corner's summed RGB by more than 0.3, while the top-left sample
        // must match to one decimal place.
        Assert.True(Mathf.Abs(after[corner].r + after[corner].g + after[corner].b - before[corner].r - before[corner].g - before[corner].b) > 0.3f);
        Assert.Equal(before[top].r + before[top].g + before[top].b, after[top].r + after[top].g + after[top].b, 1);
    }
}
