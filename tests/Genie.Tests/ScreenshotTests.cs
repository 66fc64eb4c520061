/*
 * Tests the images saved from the screen. Saving a project stores the screen as the view's
 * composite image, and the projects list shows that image's thumbnail. The substance test controls
 * share a screenshot through NativeShare, which records each share, but only when
 * ServiceConfiguration allows substance tweaks.
 */
using System.IO;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using Xunit;

public class ScreenshotTests
{
    [Fact]
    public void SavingTakesTheScreenAsTheCompositeWhoseThumbnailTheProjectsListShows()
    {
        using (AppScene scene = ProjectsTests.Started())
        {
            ProjectsTests.OpenSample(scene);
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => ProjectsTests.CurrentView == "ProjectsView"));

            // The screen (1080 x 1920, read back black: nothing renders it) at most 1024 high, and its thumbnail.
            ImageItem composite = ProjectsTests.Projects.LoadProject(ProjectsTests.Projects.CurrentProjectId).DefaultView().CompositeImage;
            // The 2x2 size is only a starting point, because LoadImage resizes the texture to the
            // file.
            Texture2D image = new Texture2D(2, 2);
            image.LoadImage(File.ReadAllBytes(composite.ImageTextureFilePath()));
            // A 1080 x 1920 screen capped at a height of 1024 becomes 1080 x 1024 / 1920 = 576
            // wide.
            Assert.Equal(new[] { 576, 1024 }, new[] { image.width, image.height });
            // No file may end in a doubled .png extension.
            Assert.Empty(Directory.GetFiles(scene.DataPath, "*.png.png"));
            Texture2D thumbnail = null;
            composite.LoadThumbnail(texture => thumbnail = texture);
            Assert.True(scene.RunUntil(() => thumbnail != null, 30));
            Assert.Equal(256, thumbnail.width);

            ProjectSelectButton listed = Object.FindObjectOfType<ProjectSelectButton>();
            Assert.True(scene.RunUntil(() => listed.projectButtonImage.texture is Texture2D));
            // Index 128 * 256 + 128 is row 128, column 128 of the 256-wide thumbnail. The pixel
            // there must be the opaque black of the screen as it was read back.
            Assert.Equal(new Color32(0, 0, 0, 255), ((Texture2D)listed.projectButtonImage.texture).GetPixels32()[128 * 256 + 128]);
        }
    }

    [Fact]
    public void SubstanceTestControlsShareTheScreenOnlyWhereTweaksAreAllowed()
    {
        using (AppScene scene = ProjectsTests.Started())
        {
            Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks = true;
            ProjectsTests.OpenSample(scene);
            // The share count is taken as a baseline, so only shares made by this test are
            // counted.
            int shares = NativeShare.Shares.Count;
            scene.Do("call SubstanceTestControls SendValues");
            Assert.True(scene.RunUntil(() => NativeShare.Shares.Count == shares + 1, 10));
            NativeShare.Request share = NativeShare.Shares.Last();
            Assert.StartsWith("Here are the substance config settings", share.Body);
            Texture2D image = new Texture2D(2, 2);
            image.LoadImage(File.ReadAllBytes(share.FilePath));
            Assert.Equal(new[] { 576, 1024 }, new[] { image.width, image.height });

            // Hidden where they are not allowed: nothing is shared.
            scene.Do("call ProjectView CleanupProjectAndTransitionBack");
            Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks = false;
            scene.Do("call ProjectSelectButton Select");
            // This waits for the project view and its test controls, so the SendValues call
            // reaches the controls in the no-tweaks setting.
            Assert.True(scene.RunUntil(() => ProjectsTests.CurrentView == "ProjectView" && ProjectEditor.Instance.TestControls != null));
            scene.Do("call SubstanceTestControls SendValues");
            scene.Do("frames 10");
            // The count is unchanged from after the first share, so the second call shared
            // nothing.
            Assert.Equal(shares + 1, NativeShare.Shares.Count);
        }
    }
}
