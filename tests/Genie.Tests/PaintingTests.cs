/*
 * Paints the sample project's back wall through the Player's drag, tap and pinch commands. Painted
 * and bare pixels are told apart by comparing the output texture with the room photo. Each test
 * builds its scene with PaintingSample, runs commands with Run so it waits for the busy dialog to
 * leave, and checks pixels with ShowsPhoto. Together the tests cover strokes, erase, clear,
 * polygons, tile options, undo and redo with saving and reopening, and pinch zoom with the
 * magnifier.
 */
using System.IO;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using Xunit;

// Painting the sample project's room from the Player: its photo shows a back wall (with a window)
// between a floor, a ceiling and two side walls; the drawing board covers the screen at three screen
// pixels a photo pixel.
public class PaintingTests
{
    // A stroke across the back wall, below its window, in screen points.
    private const string WallStroke = "300,800 400,800 500,800 600,800 700,800 700,900";

    // Photo pixels (origin bottom-left): on the stroke, elsewhere on the back wall, the window, the floor.
    private static readonly int[] OnStroke = { 167, 266 };
    private static readonly int[] BackWall = { 180, 220 };
    private static readonly int[] Window = { 180, 350 };
    private static readonly int[] Floor = { 180, 100 };

    private static ProjectEditor Editor
    {
        get { return Singleton<ProjectEditor>.Instance; }
    }

    private static bool Idle(AppScene scene)
    {
        // Any BusyDialog line in the screen dump means work is still running.
        return !scene.Do("screen").Contains("BusyDialog");
    }

    // The project view shows the painting editor and is done loading.
    private static bool Painting(AppScene scene)
    {
        // Needs the room painter, an active drawing board and no busy dialog, so a half-loaded
        // project does not count.
        return Editor.RoomPainter != null && Editor.DrawingBoard.gameObject.activeInHierarchy && Idle(scene);
    }

    // The sample open in the painting editor with the tray's first tile picked.
    private static AppScene PaintingSample()
    {
        AppScene scene = new AppScene();
        // Waits for the home view before navigating, since the transition call is made on it.
        Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is NewProjectView));
        scene.Do("call NewProjectView TransitionToNewView SampleProjectsView");
        Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"Living Room\"")));
        scene.Do("call ProjectSelectButton Select");
        Assert.True(scene.RunUntil(() => Painting(scene)));
        scene.Do("call ProductSelectionButton MaterialSelected true");
        Assert.True(scene.RunUntil(() => Idle(scene)));
        return scene;
    }

    private static void Run(AppScene scene, string command)
    {
        // A command that prints nothing is taken as success; any output fails the test before the
        // wait.
        Assert.Equal(string.Empty, scene.Do(command));
        Assert.True(scene.RunUntil(() => Idle(scene)));
    }

    private static Color32 Pixel(Texture texture, int[] at)
    {
        Texture2D image = (Texture2D)texture;
        // GetPixels32 is row-major from the bottom row, so BackWall {180, 220} reads index 220 *
        // width + 180.
        return image.GetPixels32()[at[1] * image.width + at[0]];
    }

    // Whether the output shows the photo at that pixel.
    private static bool ShowsPhoto(int[] at)
    {
        // An empty output counts as showing the photo everywhere. Otherwise the pixel must equal
        // the room image's exactly.
        return Editor.OutputImageIsEmpty || Pixel(Editor.OutputImage.texture, at).Equals(Pixel(Editor.RoomImage.texture, at));
    }

    [Fact]
    public void StrokeTilesTheWallsColourOnlyAndEraseAndClearRemoveIt()
    {
        using (AppScene scene = PaintingSample())
        {
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            Assert.False(ShowsPhoto(BackWall));
            // The painted pixel differs from plain opaque white.
            Assert.NotEqual(new Color32(255, 255, 255, 255), Pixel(Editor.OutputImage.texture, BackWall));
            Assert.False(ShowsPhoto(OnStroke));
            // The stroke fills only the wall's region: the window and floor keep the photo.
            Assert.True(ShowsPhoto(Window));
            Assert.True(ShowsPhoto(Floor));
            Assert.Equal(SurfaceManager.SurfaceType.BACKWALL, Editor.RoomPainter.CurrentlySelectedSurfaceRenderFragmentPainter.RoomSurfaceType);
            Assert.True(Editor.SelectedSurfaceUI.Outline.gameObject.activeInHierarchy);

            scene.Do("call PaintingToolbar ButtonEraseToolEnabled true");
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            // Erasing along the same stroke bares the stroked pixels but leaves the rest of the
            // wall tiled.
            Assert.True(ShowsPhoto(OnStroke));
            Assert.False(ShowsPhoto(BackWall));

            // Deleting the surface takes the whole wall back to the photo.
            Run(scene, "call PaintingToolbar ButtonDeleteSurface");
            Assert.True(ShowsPhoto(BackWall));
        }
    }

    [Fact]
    public void PolygonAddsItsAreaToAPaintedWallOnceItHasThreePoints()
    {
        using (AppScene scene = PaintingSample())
        {
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            Assert.True(ShowsPhoto(Window));

            scene.Do("call ProjectEditor SetPolygonToolActive true");
            scene.Do("tap PolygonTool 240,900");
            scene.Do("tap PolygonTool 840,900");
            // Two points show no Apply button; the third brings it.
            Assert.DoesNotContain("ApplyButton", scene.Do("screen"));

            scene.Do("tap PolygonTool 540,1500");
            Assert.Contains("ApplyButton", scene.Do("screen"));
            Run(scene, "call Button:ApplyButton OnPointerClick null");
            Assert.False(ShowsPhoto(Window));
            Assert.True(ShowsPhoto(Floor));
            // The stroke and the polygon are two undoable commands.
            Assert.Equal(2, Editor.UndoManager.UndoableCommandCount);

            // On the unpainted floor it brings the selected tile.
            scene.Do("tap PolygonTool 240,150");
            scene.Do("tap PolygonTool 840,150");
            scene.Do("tap PolygonTool 540,450");
            Run(scene, "call Button:ApplyButton OnPointerClick null");
            Assert.False(ShowsPhoto(Floor));
        }
    }

    [Fact]
    public void TileOptionsMakeANewTreatmentWithItsOwnSavedPattern()
    {
        using (AppScene scene = PaintingSample())
        {
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            SurfaceTreatmentApplication first = Editor.CurrentlySelectedSurfaceTreatmentApplication;

            Run(scene, "call PaintingToolbar ButtonRotate");
            SurfaceTreatmentApplication rotated = Editor.CurrentlySelectedSurfaceTreatmentApplication;
            // One rotate press turns the tile 45. It makes a new treatment with its own Id, which
            // the selected surface's painter now uses.
            Assert.Equal(45f, rotated.TileRotation);
            Assert.NotEqual(first.Id, rotated.Id);
            Assert.Equal(rotated.Id, Editor.RoomPainter.CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication.Id);

            Run(scene, "call PaintingToolbar ButtonToggleLayout");
            SurfaceTreatmentApplication changed = Editor.CurrentlySelectedSurfaceTreatmentApplication;
            // Toggling layout gives a treatment whose pattern id is tp-hoffset.
            Assert.Equal("tp-hoffset", changed.GetTilePatternId());
            // The tile comes in one size only: the size button keeps the treatment.
            Run(scene, "call PaintingToolbar ButtonToggleSize");
            Assert.Same(changed, Editor.CurrentlySelectedSurfaceTreatmentApplication);
            // The treatment's generated pattern is saved as a json file named by its id in the
            // data path.
            Assert.True(File.Exists(Path.Combine(scene.DataPath, changed.GetGeneratedPatternTextureId() + ".json")));
            Assert.False(ShowsPhoto(BackWall));
        }
    }

    [Fact]
    public void UndoRestoresRedoReappliesAndSavedStrokesReopen()
    {
        using (AppScene scene = PaintingSample())
        {
            // An untouched sample clone is cancelled; once painted it is saved.
            ProjectSaveOrCancelButton saveOrCancel = (ProjectSaveOrCancelButton)Player.Commands.Find("ProjectSaveOrCancelButton");
            // Before any paint the button shows the cancel sprite; the first stroke switches it to
            // save.
            Assert.Same(saveOrCancel.CancelSprite, saveOrCancel.ButtonIcon.sprite);
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            Color32 painted = Pixel(Editor.OutputImage.texture, BackWall);
            Assert.Equal(1, Editor.UndoManager.UndoableCommandCount);
            Assert.Same(saveOrCancel.SaveSprite, saveOrCancel.ButtonIcon.sprite);

            scene.Do("call UndoManager Undo");
            // Undo and redo are awaited with RunUntil until the pixel changes.
            Assert.True(scene.RunUntil(() => ShowsPhoto(BackWall)));
            scene.Do("call UndoManager Redo");
            Assert.True(scene.RunUntil(() => !ShowsPhoto(BackWall)));
            // Redo brings back the same colour the stroke first gave.
            Assert.Equal(painted, Pixel(Editor.OutputImage.texture, BackWall));

            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectsView));
            Project saved = Editor.Projects.LoadProject(Editor.Projects.CurrentProjectId);
            // The saved project keeps one stroke, and the mask file of the surface at index 2
            // exists on disk.
            Assert.Single(saved.DefaultView().PaintStrokes);
            Assert.True(File.Exists(Path.Combine(scene.DataPath, saved.DefaultView().Surfaces[2].GetMaskTextureFilename())));

            // Start restarts the app; the project is reopened through My Projects and its summary
            // view.
            scene.Start();
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is NewProjectView));
            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"Living Room\"")));
            scene.Do("call ProjectSelectButton Select");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectSummaryView));
            scene.Do("call ProjectSummaryView ProjectButtonPressed");
            Assert.True(scene.RunUntil(() => Painting(scene)));
            // The reopened project shows the same painted colour as before saving.
            Assert.Equal(painted, Pixel(Editor.OutputImage.texture, BackWall));
        }
    }

    [Fact]
    public void PinchZoomsAboutTheFingersAndTheMagnifierFollowsTheStroke()
    {
        using (AppScene scene = PaintingSample())
        {
            // Away from the centre, at the stroke's last point.
            scene.Do("pinch DrawingBoardTool 700,900 2");
            // Pinching at 700,900 with 2 sets the zoom to 2.
            Assert.Equal(2f, Editor.Zoomable.CurrentZoom);

            MagnifyingGlass magnifier = ((DrawingBoardTool)Editor.DrawingBoard).Magnifier;
            Run(scene, "drag DrawingBoardTool " + WallStroke);
            // It showed the photo about the stroke's last point, the photo point that was under the fingers (700,900
            // unzoomed), and hid when the finger lifted.
            Assert.NotNull(magnifier.MagnifiedImage.texture);
            // 700/1080 is about 0.648, so uvRect.x must be about 0.548. Likewise 900/1920 is about
            // 0.469, so y must be about 0.369.
            Assert.Equal(700f / 1080f, magnifier.MagnifiedImage.uvRect.x + 0.1f, 3);
            Assert.Equal(900f / 1920f, magnifier.MagnifiedImage.uvRect.y + 0.1f, 3);
            // The magnifier is hidden once the drag ends.
            Assert.False(magnifier.gameObject.activeSelf);
        }
    }
}
