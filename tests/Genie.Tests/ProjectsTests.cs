/*
 * Drives the whole app in an AppScene through the commands it accepts ("call", "frames", "screen")
 * and checks the project life cycle. The covered steps are taking a camera or album photo, copying
 * and opening the sample, saving, reopening, renaming, deleting, closing without saving and
 * sharing. The app's state is read through the ProjectEditor and ApplicationModel singletons,
 * which the whole scene shares. Device input is faked by writing a PNG into the scene's data path
 * and naming it in an environment variable. WithDevice clears that variable and the faked
 * acceleration again so later steps see no device.
 */
using System;
using System.IO;
using System.Linq;
using IO.Swagger.Model;
using Player;
using UnityEngine;
using Xunit;

public class ProjectsTests
{
    /// <summary>
    /// Shortcut to the project cache owned by the ProjectEditor singleton; every check on stored
    /// projects goes through it.
    /// </summary>
    internal static ProjectCache Projects
    {
        get { return Singleton<ProjectEditor>.Instance.Projects; }
    }

    /// <summary>
    /// The current view controller's type name, or an empty string while no view controller is set,
    /// so the RunUntil conditions can compare it without a null check.
    /// </summary>
    internal static string CurrentView
    {
        get
        {
            ViewController view = Singleton<ApplicationModel>.Instance.CurrentViewController;
            return view != null ? view.GetType().Name : string.Empty;
        }
    }

    // The project view has loaded its project: its room is built and nothing is busy.
    private static bool ProjectOpen(AppScene scene)
    {
        return CurrentView == "ProjectView" && Singleton<ProjectEditor>.Instance.SharedRoomInstance != null && !scene.Do("screen").Contains("BusyDialog");
    }

    // The app as the Player starts it: the home view is up.
    internal static AppScene Started(string catalogPath = null)
    {
        AppScene scene = new AppScene(catalogPath: catalogPath);
        Assert.True(scene.RunUntil(() => CurrentView == "NewProjectView"));
        return scene;
    }

    // The camera or the album (GENIE_CAMERA_IMAGE, GENIE_ALBUM_IMAGE) holds a small room photo while use runs.
    private static void WithDevice(AppScene scene, string variable, int width, int height, Action use)
    {
        // The photo is two flat colours so that its size, and not its content, is what the checks
        // depend on.
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        // i / width is the row index, and Unity lays rows out from the bottom. For 640 x 360 the
        // first 120 rows (the bottom third) are brown and the rest are beige.
        texture.SetPixels(Enumerable.Range(0, width * height).Select(i => i / width < height / 3 ? new Color(0.6f, 0.4f, 0.3f) : new Color(0.9f, 0.85f, 0.7f)).ToArray());
        string path = Path.Combine(scene.DataPath, "device-photo.png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        // The app reads the device photo from the file named by this variable, so it must be set
        // before use() triggers the camera or album.
        Environment.SetEnvironmentVariable(variable, path);
        try
        {
            use();
        }
        finally
        {
            // Clearing the variable and zeroing the acceleration in finally keeps a failed
            // assertion inside use() from leaking a device photo or a tilt into later steps.
            Environment.SetEnvironmentVariable(variable, null);
            Input.SetAcceleration(Vector3.zero);
        }
    }

    internal static void OpenSample(AppScene scene)
    {
        // The sample list is reached from the home view, and selection waits until the sample card
        // with its name is on screen.
        scene.Do("call NewProjectView TransitionToNewView SampleProjectsView");
        Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"Living Room\"")));
        scene.Do("call ProjectSelectButton Select");
        Assert.True(scene.RunUntil(() => ProjectOpen(scene)));
    }

    private static void OpenSampleAndSave(AppScene scene)
    {
        OpenSample(scene);
        // Saving ends editing and lands on the projects list, which the following checks depend
        // on.
        scene.Do("call ProjectView SaveProjectAndFinishEditing");
        Assert.True(scene.RunUntil(() => CurrentView == "ProjectsView"));
    }

    [Fact]
    public void CameraPhotoIsTakenWhenSteadyAndRetakeDiscardsIt()
    {
        using (AppScene scene = Started())
        {
            WithDevice(scene, "GENIE_CAMERA_IMAGE", 640, 360, () =>
            {
                scene.Do("call NewProjectView TakePhotoForNewProject");
                // Frames are advanced so the camera panel can start before the phone is tilted.
                scene.Do("frames 3");
                // (0,-1,0) is a steady, upright reading; the next reading (0.5,-0.5,0) is tilted,
                // so the shot at TakePhoto waits behind the noise meter instead of producing the
                // retake panel.
                Input.SetAcceleration(new Vector3(0f, -1f, 0f));
                scene.Do("frames 1");
                Input.SetAcceleration(new Vector3(0.5f, -0.5f, 0f));
                scene.Do("call CameraPanel TakePhoto");
                Assert.Contains("NoiseMeter", scene.Do("screen"));
                Assert.DoesNotContain("UsePhotoRetakePanel", scene.Do("screen"));

                // Once the reading is steady again the pending photo is taken, and the use/retake
                // panel appears within the limit of 60 passed to RunUntil.
                Input.SetAcceleration(new Vector3(0f, -1f, 0f));
                Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("UsePhotoRetakePanel"), 60));
                int photoFiles = Directory.GetFiles(scene.DataPath, "FileItem.*").Length;
                scene.Do("call NewProjectView RetakePhotoForNewProject");
                // Retaking deletes two FileItem files for the discarded photo.
                Assert.Equal(photoFiles - 2, Directory.GetFiles(scene.DataPath, "FileItem.*").Length);
                scene.Do("frames 2");
                scene.Do("call CameraPanel TakePhoto");
                scene.Do("call NewProjectView CreateProjectFromLastPhotoTaken");
                Assert.True(scene.RunUntil(() => CurrentView == "ProjectView" && Projects.CurrentProject != null));
                Assert.True(Projects.CurrentProjectIsNew);
                // The new project's photo keeps the 640 px width of the camera image.
                Assert.Equal(640, Projects.CurrentProject.DefaultView().Photo.Image.ImageTexture.width);
            });
        }
    }

    [Fact]
    public void AlbumPhotoIsCroppedToTheScreenWithTheDefaultLookAndCancelMakesNoProject()
    {
        using (AppScene scene = Started())
        {
            // No album image is set here, so the request is cancelled and only the default
            // projects may exist afterwards.
            scene.Do("call NewProjectView GetPhotoFromCameraRollForNewProject");
            scene.Do("frames 5");
            Assert.DoesNotContain(Projects.Keys, id => !Projects.IsDefault(id));

            // These default brightness values are changed before the photo is picked so the check
            // at the end can show the new project copied them.
            FilterSettings look = Singleton<ProjectEditor>.Instance.Settings.DefaultFilterSettings;
            look.DefaultBrightness = 0.1f;
            look.DefaultBrightnessCounters = 0.8f;
            WithDevice(scene, "GENIE_ALBUM_IMAGE", 640, 480, () =>
            {
                scene.Do("call NewProjectView GetPhotoFromCameraRollForNewProject");
                Assert.True(scene.RunUntil(() => CurrentView == "ProjectView" && Projects.CurrentProject != null));
            });
            Assert.Single(Projects.Keys, id => !Projects.IsDefault(id));
            Texture2D image = null;
            Projects.CurrentProject.DefaultRoomImage(texture => image = texture);
            // A landscape 640 x 480 album photo still becomes a 1024 x 1820 portrait room image,
            // which shows it was cropped to the screen's shape.
            Assert.Equal(new[] { 1024, 1820 }, new[] { image.width, image.height });
            Assert.True(Singleton<ProjectEditor>.Instance.Settings.DefaultCameraSettings.IsPhotoFromCameraRoll);
            Assert.Equal(new[] { 0.1f, 0.8f }, new[] { Projects.CurrentProject.DefaultView().GetBrightness(), Projects.CurrentProject.DefaultView().GetBrightnessCounters() });
        }
    }

    [Fact]
    public void SampleIsCopiedOnFirstStartAndOpensAsANewProjectOfMine()
    {
        using (AppScene scene = Started())
        {
            scene.Do("call NewProjectView TransitionToNewView SampleProjectsView");
            // The 256 x 256 thumbnail on the sample's button shows the sample was copied into the
            // data path; the two files checked next are that copy.
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("projectButtonImage <256x256>")));
            Assert.True(File.Exists(Path.Combine(scene.DataPath, "sample-living-room.json")));
            Assert.True(File.Exists(Path.Combine(scene.DataPath, "Surface.sample-living-room-floor.mask.png")));

            scene.Do("call ProjectSelectButton Select");
            Assert.True(scene.RunUntil(() => CurrentView == "ProjectView"));
            Project clone = Projects.CurrentProject;
            // Selecting the sample opens a clone with a new id, so the sample's own files are
            // never edited.
            Assert.NotEqual("sample-living-room", clone.Id);
            Assert.True(clone.IsSampleClone);
            Assert.True(File.Exists(Path.Combine(scene.DataPath, clone.DefaultView().Surfaces[0].GetMaskTextureFilename())));
        }
    }

    [Fact]
    public void SavedProjectListsAsMineAndReopensWithItsRoom()
    {
        using (AppScene scene = Started())
        {
            OpenSampleAndSave(scene);
            Project saved = Projects.CurrentProject;
            Assert.True(saved.DefaultView().CompositeImage.ImageTextureFileExists());
            Assert.Contains("\"Living Room\"", scene.Do("screen"));

            // Start restarts the app on the same data path, so the saved project must come back
            // from disk.
            scene.Start();
            Assert.True(scene.RunUntil(() => CurrentView == "NewProjectView"));
            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"Living Room\"")));
            scene.Do("call ProjectSelectButton Select");
            Assert.True(scene.RunUntil(() => ProjectOpen(scene)));
            RoomManager room = Singleton<ProjectEditor>.Instance.SharedRoomInstance;
            // The reopened room's camera takes its field of view from the saved view, and its
            // floor is placed at y = -50.
            Assert.Equal(Projects.CurrentProject.DefaultView().GetCameraFov(), room.GetRoomCamera().fieldOfView);
            Assert.Equal(-50f, room.Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.position.y, 3);
        }
    }

    [Fact]
    public void ProjectWithProductsOpensItsSummaryAndAProductItsDetail()
    {
        using (AppScene scene = Started())
        {
            OpenSampleAndSave(scene);
            Assert.True(scene.RunUntil(() => Singleton<GenieDataLibrary>.Instance.IsAvailable()));
            // An empty category list is passed as the filter, and the first favourite found is
            // used.
            Product product = Singleton<GenieDataLibrary>.Instance.GetFavoriteProducts(new ProductFilter(new System.Collections.Generic.List<ProductCategory.Category>())).First();
            // With a product on its first surface the saved project's button opens the summary
            // view instead of the editor.
            Projects.CurrentProject.DefaultView().Surfaces[0].SurfaceTreatmentApplication = new SurfaceTreatmentApplication { Product = product };
            Projects.SaveProject();

            scene.Do("call ProjectSelectButton Select");
            Assert.True(scene.RunUntil(() => CurrentView == "ProjectSummaryView"));
            Assert.Contains("\"LIVING ROOM\"", scene.Do("screen"));
            ProjectSummaryView summary = (ProjectSummaryView)Singleton<ApplicationModel>.Instance.CurrentViewController;
            // The summary's image loads asynchronously, so this waits until its texture is 1024 px
            // high.
            Assert.True(scene.RunUntil(() => summary.ProjectImage.sprite.texture.height == 1024));
            scene.Do("call MaterialBrowserButton MaterialButtonPressed");
            Assert.True(scene.RunUntil(() => CurrentView == "MaterialDetailView"));
            Assert.Equal(product.Id, Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct.Id);

            // Deleting it from its summary returns to my projects without its card.
            scene.Do("call MaterialDetailView TransitionBack");
            // Deleting asks for confirmation; ButtonOnePressed confirms it, and the projects list
            // then shows its empty panel with no project name left.
            scene.Do("call ProjectSummaryView DeleteButtonPressed");
            scene.Do("call AlertDialog ButtonOnePressed");
            Assert.True(scene.RunUntil(() => CurrentView == "ProjectsView" && scene.Do("screen").Contains("NoProjectsPanel") && !scene.Do("screen").Contains("ProjectNameText")));
        }
    }

    [Fact]
    public void RenameRefusesAnEmptyNameAndDeleteRemovesTheFiles()
    {
        using (AppScene scene = Started())
        {
            OpenSampleAndSave(scene);
            Project project = Projects.CurrentProject;
            scene.Do("call ProjectSelectButton TogglePopdownMenu");
            scene.Do("call ProjectSelectButtonSubmenu RenameButtonPressed");
            // An empty name is refused: the stored project keeps "Living Room", while "Kitchen"
            // afterwards is saved.
            scene.Do("call InputField:TextInput set_text \"\"");
            scene.Do("call Button:AcceptButton OnPointerClick null");
            Assert.Equal("Living Room", Projects.LoadProject(project.Id).Name);
            scene.Do("call InputField:TextInput set_text Kitchen");
            scene.Do("call Button:AcceptButton OnPointerClick null");
            Assert.Equal("Kitchen", Projects.LoadProject(project.Id).Name);

            scene.Do("call AlertDialog ButtonOnePressed");
            scene.Do("frames 1");
            scene.Do("call ProjectSelectButton TogglePopdownMenu");
            scene.Do("call ProjectSelectButtonSubmenu DeleteButtonPressed");
            Assert.Contains("Delete Project?", scene.Do("screen"));
            scene.Do("call AlertDialog ButtonOnePressed");
            scene.Do("frames 2");
            Assert.Null(Projects.GetProject(project.Id));
            // Deleting removes every file whose name holds the project's id or its photo's image
            // id, while the sample's own JSON stays.
            Assert.DoesNotContain(Directory.GetFiles(scene.DataPath), f => f.Contains(project.Id) || f.Contains(project.DefaultView().Photo.Image.Image.Id));
            Assert.True(File.Exists(Path.Combine(scene.DataPath, "sample-living-room.json")));
        }
    }

    [Fact]
    public void ClosingWithoutSavingDropsASampleCloneAndRestoresANewCameraPhoto()
    {
        using (AppScene scene = Started())
        {
            OpenSample(scene);
            // The clone's id is kept because the project is gone after closing and can no longer
            // be read from the cache.
            string clone = Projects.CurrentProjectId;
            // a visit to the material browser and back leaves it a sample's clone
            scene.Do("call ProjectView ShowMaterialBrowser");
            Assert.True(scene.RunUntil(() => CurrentView == "PagedMaterialBrowserView"));
            scene.Do("call PagedMaterialBrowserView TransitionBack");
            Assert.True(scene.RunUntil(() => ProjectOpen(scene)));
            // Closing without saving drops the unsaved sample clone along with its JSON file.
            scene.Do("call ProjectView CleanupProjectAndTransitionBack");
            Assert.True(scene.RunUntil(() => CurrentView == "ProjectsView"));
            Assert.Null(Projects.GetProject(clone));
            Assert.False(File.Exists(Path.Combine(scene.DataPath, clone + ".json")));

            WithDevice(scene, "GENIE_CAMERA_IMAGE", 640, 360, () =>
            {
                // The app is restarted inside WithDevice so the camera photo is available while
                // the new project is made.
                scene.Start();
                Assert.True(scene.RunUntil(() => CurrentView == "NewProjectView"));
                scene.Do("call NewProjectView TakePhotoForNewProject");
                scene.Do("frames 3");
                scene.Do("call CameraPanel TakePhoto");
                scene.Do("call NewProjectView CreateProjectFromLastPhotoTaken");
                Assert.True(scene.RunUntil(() => ProjectOpen(scene)));
            });
            string photoProject = Projects.CurrentProjectId;
            // Closing an unsaved camera-photo project deletes it and returns to the home view with
            // the photo offered again for use or retake.
            scene.Do("call ProjectView CleanupProjectAndTransitionBack");
            Assert.True(scene.RunUntil(() => CurrentView == "NewProjectView"));
            Assert.Null(Projects.GetProject(photoProject));
            Assert.Contains("UsePhotoRetakePanel", scene.Do("screen"));
        }
    }

    [Fact]
    public void SharingADirtyProjectSavesItFirstAndSharesTheMarkedComposite()
    {
        using (AppScene scene = Started())
        {
            OpenSample(scene);
            // NativeShare.Shares records each share, so the count before is the baseline for the
            // waits below.
            int shares = NativeShare.Shares.Count;
            scene.Do("call ProjectView ShareButtonPressed");
            Assert.True(scene.RunUntil(() => NativeShare.Shares.Count == shares + 1));
            Texture2D shared = new Texture2D(2, 2);
            shared.LoadImage(File.ReadAllBytes(NativeShare.Shares.Last().FilePath));
            // Sharing an unchanged clone shares a 640 px high image and leaves no composite saved
            // with the project.
            Assert.Equal(640, shared.height);
            Assert.Null(Projects.CurrentProject.DefaultView().CompositeImage);

            // Marking the project dirty makes the next share save it first, so the shared image is
            // the saved 1024 px high composite.
            Singleton<ProjectEditor>.Instance.UndoManager.DirtyButNotUndoable = true;
            scene.Do("call ProjectView ShareButtonPressed");
            Assert.True(scene.RunUntil(() => NativeShare.Shares.Count == shares + 2));
            Assert.True(Projects.LoadProject(Projects.CurrentProjectId).DefaultView().CompositeImage.ImageTextureFileExists());
            shared.LoadImage(File.ReadAllBytes(NativeShare.Shares.Last().FilePath));
            Assert.Equal(1024, shared.height);

            string project = Projects.CurrentProjectId;
            // Because the share saved it, closing keeps the project and goes back to the list of
            // my projects.
            scene.Do("call ProjectView CleanupProjectAndTransitionBack");
            Assert.True(scene.RunUntil(() => CurrentView == "ProjectsView"));
            Assert.Contains("MyProjectsView", scene.Do("screen"));
            Assert.NotNull(Projects.GetProject(project));
        }
    }
}
