/*
 * Drives the room editor through an AppScene against a synthetic corridor photo whose back wall,
 * floor, ceiling and side walls are flat colours at known positions. NewRoomProject builds the
 * photo with RoomColor, hands it to the album and waits for the quad editor. FitToBackWall drags
 * the quad onto the back wall's corners, converted to screen points by OnScreen, and waits for the
 * photo match. The checks read the fitted room's seams through Projected and its camera turn
 * through Yaw, covering the grid and dimension editing, the wall movers, the analysis screen and
 * the reflection probe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Point = OpenCVForUnity.Point;

public class RoomBoxTests
{
    // The photo (540 x 960, pixels from its top left): a corridor whose back wall spans these, with the floor,
    // the ceiling and the side walls running from its corners to the photo's corners.
    private const int Width = 540, Height = 960, Left = 150, Right = 390, Top = 300, Bottom = 620;

    // The project's room image (1024 x 1820): the photo doubled to cover the screen and cropped to the
    // image size about its centre, so the back wall spans these.
    private const int ImageWidth = 1024, ImageHeight = 1820;
    /// <summary>
    /// The 540 x 960 photo doubled is 1080 x 1920, and centring a 1024 x 1820 crop cuts (1080 -
    /// 1024) / 2 = 28 px from each side and (1920 - 1820) / 2 = 50 px from the top, so the back
    /// wall spans x 272 to 752 and y 550 to 1190.
    /// </summary>
    private const float ImageLeft = 2 * Left - 28, ImageRight = 2 * Right - 28, ImageTop = 2 * Top - 50, ImageBottom = 2 * Bottom - 50;

    private static readonly Color BackWall = new Color(0.78f, 0.75f, 0.67f);
    private static readonly Color Floor = new Color(0.47f, 0.35f, 0.24f);
    private static readonly Color Ceiling = new Color(0.92f, 0.92f, 0.92f);
    private static readonly Color SideWall = new Color(0.63f, 0.59f, 0.51f);

    private static ProjectEditor Editor
    {
        get { return Singleton<ProjectEditor>.Instance; }
    }

    private static RoomManager Room
    {
        get { return Editor.SharedRoomInstance; }
    }

    private static ViewController CurrentView
    {
        get { return Singleton<ApplicationModel>.Instance.CurrentViewController; }
    }

    /// <summary>
    /// Colour of photo pixel (x, y), counted from the top left, in the corridor drawing.
    /// </summary>
    private static Color RoomColor(int x, int y)
    {
        if (x >= Left && x <= Right && y >= Top && y <= Bottom)
        {
            return BackWall;
        }
        // t is how far a row lies from the back wall towards the photo's edge: from Bottom down to
        // Height for the floor, from Top up to 0 for the ceiling. It is -1 for rows beside the
        // back wall, which can only be side wall.
        float t = y > Bottom ? (y - Bottom) / (float)(Height - Bottom) : y < Top ? (Top - y) / (float)Top : -1f;
        // The floor or ceiling widens linearly from the back wall to the full photo width. For y =
        // 790, t = 170 / 340 = 0.5, so x from 75 to 465 is floor and anything wider is side wall.
        if (t >= 0f && x >= Left * (1f - t) && x <= Right + (Width - Right) * t)
        {
            return y > Bottom ? Floor : Ceiling;
        }
        return SideWall;
    }

    // A new project from the album's photo of the room: the room editor shows the quad editor.
    private static AppScene NewRoomProject()
    {
        AppScene scene = new AppScene();
        Texture2D photo = new Texture2D(Width, Height, TextureFormat.RGB24, false);
        // Unity fills pixels from the bottom row up, so the row is flipped to the top-origin row
        // RoomColor expects.
        photo.SetPixels(Enumerable.Range(0, Width * Height).Select(i => RoomColor(i % Width, Height - 1 - i / Width)).ToArray());
        string path = Path.Combine(scene.DataPath, "room.png");
        File.WriteAllBytes(path, photo.EncodeToPNG());
        Environment.SetEnvironmentVariable("GENIE_ALBUM_IMAGE", path);
        try
        {
            // The album variable must still be set when the photo is requested, so it is cleared
            // only after the quad editor shows.
            Assert.True(scene.RunUntil(() => CurrentView is NewProjectView));
            scene.Do("call NewProjectView GetPhotoFromCameraRollForNewProject");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("QuadEditorContainer")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GENIE_ALBUM_IMAGE", null);
        }
        return scene;
    }

    // The room image's point on the 1080 x 1920 screen (origin bottom-left), which the image fills.
    private static string OnScreen(float x, float y)
    {
        // For example, the back wall's top left (272, 550) maps to x = 272 * 1080 / 1024 = 286.875
        // and y = 1920 - 550 * 1920 / 1820 ≈ 1339.78.
        return (x * 1080f / ImageWidth) + "," + (1920f - y * 1920f / ImageHeight);
    }

    // Where the room's seam shows in the room image.
    private static LineSegment Projected(EdgeType.EdgeCode code, RoomManager room = null)
    {
        LineSegment segment = new LineSegment();
        // The seam's 3D edge is projected into a 1024 x 1820 image, and the check requires that
        // the projection succeeded.
        Assert.True((room ?? Room).CreateSeamsSet()[code].EdgeToImageSpaceSegment(ref segment, new Vector2(ImageWidth, ImageHeight)));
        return segment;
    }

    private static float Yaw
    {
        get
        {
            float yaw = Room.GetRoomCamera().transform.rotation.eulerAngles.y;
            // Euler angles come in 0 to 360; folding them to -180 to 180 turns a slight left turn
            // of 355 into -5 so small ranges can be checked.
            return yaw > 180f ? yaw - 360f : yaw;
        }
    }

    // The user drags the quad's corners onto the back wall's corners and applies it; the match runs.
    private static void FitToBackWall(AppScene scene)
    {
        // Each drag starts on one of the quad's starting corners and ends on the matching
        // back-wall corner; once all four are placed the feedback names the back wall.
        scene.Do("drag PolyEditorUI 324,1248 " + OnScreen(ImageLeft, ImageTop));
        scene.Do("drag PolyEditorUI 756,1248 " + OnScreen(ImageRight, ImageTop));
        scene.Do("drag PolyEditorUI 756,672 " + OnScreen(ImageRight, ImageBottom));
        scene.Do("drag PolyEditorUI 324,672 " + OnScreen(ImageLeft, ImageBottom));
        Assert.Contains("FeedbackText \"BACKWALL\"", scene.Do("screen"));
        scene.Do("call PolyEditorUI OnPolyApplySelected");
        Assert.Contains("PhotoMatcherOwnedRoom", scene.Do("screen"));
        // The matcher's room is shown while the match runs, and its disappearance marks the end of
        // the fit.
        Assert.True(scene.RunUntil(() => !scene.Do("screen").Contains("PhotoMatcherOwnedRoom")));
    }

    [Fact]
    public void QuadOnTheBackWallFitsTheRoomToThePhotoAndANonConvexQuadIsRefused()
    {
        using (AppScene scene = NewRoomProject())
        {
            PolyEditorUI quad = Object.FindObjectOfType<PolyEditorUI>();
            List<string> start = quad.PolyLine.PolyPoints.Select(p => p.ToString()).ToList();
            // Dragging a corner to (900,400) would make the quad non-convex, so its points stay
            // exactly as they were.
            scene.Do("drag PolyEditorUI 324,1248 900,400");
            Assert.Equal(start, quad.PolyLine.PolyPoints.Select(p => p.ToString()));
            // Before fitting, the default room's back floor seam lies below the image's bottom
            // edge.
            Assert.True(Projected(EdgeType.EdgeCode.BackFloor).Pt1.y > ImageHeight);

            FitToBackWall(scene);
            Assert.InRange(Yaw, -1f, 1f);
            LineSegment floor = Projected(EdgeType.EdgeCode.BackFloor);
            LineSegment ceiling = Projected(EdgeType.EdgeCode.BackCeiling);
            // After fitting, each back-wall seam lies within 8 px of the back wall's edge in the
            // room image.
            Assert.All(new[] { floor.Pt1.y, floor.Pt2.y }, y => Assert.InRange(y, ImageBottom - 8, ImageBottom + 8));
            Assert.All(new[] { ceiling.Pt1.y, ceiling.Pt2.y }, y => Assert.InRange(y, ImageTop - 8, ImageTop + 8));
            Assert.InRange(Projected(EdgeType.EdgeCode.LeftBack).Pt1.x, ImageLeft - 8, ImageLeft + 8);
            Assert.InRange(Projected(EdgeType.EdgeCode.RightBack).Pt1.x, ImageRight - 8, ImageRight + 8);
            Assert.True(Room.ValidateMove());
        }
    }

    [Fact]
    public void AnalysisScreenFindsTheEdgesRanksThemAsSeamsAndMatchesWithItsStepHistory()
    {
        using (AppScene scene = NewRoomProject())
        {
            // The project is saved first so it is listed on the analysis screen, which is reached
            // from the home view.
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => CurrentView is ProjectsView));
            scene.Do("call ProjectsView TransitionBack");
            scene.Do("call NewProjectView TransitionToNewView AnalysisTestViewPrefab");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"New Project\"")));
            scene.Do("call ProjectSelectButton:\"New Project\" Select");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("DbgOutput \"Original\"")));

            scene.Do("call AnalysisTestView TestMatch true");
            scene.Do("frames 1");
            RoomManager room = GameObject.Find("RoomMatcher-Room").GetComponent<RoomManager>();
            // One frame after the match starts, the matcher's room has not yet reached the back
            // wall; after 400 more frames both seams must lie within 10 px of it.
            Assert.NotInRange(Projected(EdgeType.EdgeCode.BackCeiling, room).Pt1.y, ImageTop - 10, ImageTop + 10);
            scene.Do("frames 400");
            // the floor and the ceiling meet the back wall where the photo shows it
            Assert.InRange(Projected(EdgeType.EdgeCode.BackCeiling, room).Pt1.y, ImageTop - 10, ImageTop + 10);
            Assert.InRange(Projected(EdgeType.EdgeCode.BackFloor, room).Pt1.y, ImageBottom - 10, ImageBottom + 10);

            List<string> steps = new List<string>();
            // Eight steps through the history show the image-processing stages in order, ending
            // with Canny twice.
            for (int i = 0; i < 8; i++)
            {
                scene.Do("call AnalysisTestView NextHistory");
                steps.Add(scene.Do("screen").Split('\n').First(line => line.Contains("DbgOutput")).Trim());
            }
            Assert.Equal(new[] { "Original", "Downscaled", "Early Blur", "Grayscale", "Equalized", "Upscaled", "Canny", "Canny" }.Select(s => "DbgOutput \"" + s + "\""), steps);
        }
    }

    [Fact]
    public void GridAndDimensionEditsAreSavedOnDoneAndCancelRestoresTheSnapshot()
    {
        using (AppScene scene = NewRoomProject())
        {
            FitToBackWall(scene);
            // In yaw mode a 150 px horizontal drag turns the camera to about -5 degrees.
            scene.Do("call Toggle:YawMode OnPointerClick null");
            scene.Do("drag ScreenTransformGesture:PinchPanel 540,960 690,960");
            Assert.InRange(Yaw, -5.1f, -4.9f);

            scene.Do("call RoomEditorViewComponent NextStep");
            // The room height reads 2.8m, or 9' 1" in feet; a 600 px upward drag raises it to 12'
            // 7".
            scene.Do("call RoomEditorViewComponent SwitchToMeters");
            Assert.Contains("MeasureText \"2.8m\"", scene.Do("screen"));
            scene.Do("call RoomEditorViewComponent SwitchToFeet");
            Assert.Contains("MeasureText \"9' 1\"\"", scene.Do("screen"));
            // dragging up makes the room taller
            scene.Do("drag ScreenTransformGesture:PinchPanel 540,960 540,1560");
            Assert.Contains("MeasureText \"12' 7\"\"", scene.Do("screen"));
            scene.Do("call RoomEditorViewComponent NextStep");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("PaintingEditorView") && !scene.Do("screen").Contains("BusyDialog")));
            RoomView saved = Editor.Projects.GetProject(Editor.Projects.CurrentProjectId).DefaultView();
            // Leaving the grid step saves the project, so the stored camera rotation matches the
            // live camera.
            Assert.Equal(Room.GetRoomCamera().transform.rotation.y, saved.CameraTransform.Rotation.Y.Value, 4);

            scene.Do("call ProjectView RequestEditGrid");
            scene.Do("call Toggle:PitchMode OnPointerClick null");
            scene.Do("drag ScreenTransformGesture:PinchPanel 540,960 540,1110");
            Assert.NotEqual(0f, Room.GetRoomCamera().transform.rotation.x, 3);
            // Cancelling after a pitch drag restores the rotation saved when the grid step was
            // left, not the rotation just dragged.
            scene.Do("call RoomEditorViewComponent CancelEditing");
            Assert.Equal(saved.CameraTransform.Rotation.X.Value, Room.GetRoomCamera().transform.rotation.x, 4);
            Assert.Contains("PaintingEditorView", scene.Do("screen"));
        }
    }

    [Fact]
    public void ResetTurnsTheDefaultRoomByTheYawAndAnOffScreenWallIsPulledByItsArrow()
    {
        using (AppScene scene = NewRoomProject())
        {
            FitToBackWall(scene);
            // Resetting with 40 turns the default room to a 40 degree yaw, which puts the left
            // wall out of sight and shows its mover arrow.
            scene.Do("call RoomEditorViewComponent ResetEditing 40");
            scene.Do("frames 10");
            Assert.InRange(Yaw, 39.9f, 40.1f);
            Transform left = Room.Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform;
            Transform right = Room.Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform;
            Assert.True(((UIWallMoverComponent)Player.Commands.Find("UIWallMoverComponent:LEFTWALLMover")).GetComponent<Image>().enabled);

            // the right wall is in sight: its arrow is not shown and does nothing
            scene.Do("drag UIWallMoverComponent:RIGHTWALLMover 300,960 500,960");
            // The right wall stays at x = 50 because its arrow does nothing while the wall is in
            // view.
            Assert.Equal(50f, right.localPosition.x, 3);
            scene.Do("drag UIWallMoverComponent:LEFTWALLMover 300,960 100,960");
            Assert.True(left.localPosition.x < -100f);
            // The back wall is stretched to span both side walls; a Unity plane is 10 units wide,
            // so its x scale times 10 equals the distance between them.
            Assert.Equal(-left.localPosition.x + right.localPosition.x, Room.Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localScale.x * 10f, 2);
        }
    }

    [Fact]
    public void ReflectionProbeTakesEachSurfaceCutFromThePaintedPhotoAndTheToggleTurnsReflectionsOff()
    {
        using (AppScene scene = NewRoomProject())
        {
            FitToBackWall(scene);
            scene.Do("call RoomEditorViewComponent SaveAndClose");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("PaintingEditorView") && !scene.Do("screen").Contains("BusyDialog")));
            // A stroke paints the back wall: the probe is cut from the painted image.
            scene.Do("call ProductSelectionButton MaterialSelected true");
            scene.Do("drag DrawingBoardTool 400,1000 500,1000 600,1000 700,1000");
            Assert.True(scene.RunUntil(() => !Editor.OutputImageIsEmpty && !scene.Do("screen").Contains("BusyDialog")));

            ReflectionProbeHelper probe = Room.ReflectionProbeHelper;
            // GetPixels rows run from the bottom, so row 950 is 1820 - 1 - 950 = 869 from the top,
            // inside the back wall's 550 to 1190, at column 512.
            AssertCut(probe.BackWall, ((Texture2D)Editor.OutputImage.texture).GetPixels()[950 * ImageWidth + 512]);
            AssertCut(probe.Floor, Floor);
            AssertCut(probe.Ceiling, Ceiling);
            AssertCut(probe.LeftWall, SideWall);
            AssertCut(probe.RightWall, SideWall);

            // Reflections start off, and each click on the toggle flips the stored setting.
            Assert.Contains("ReflectionsToggle (off)", scene.Do("screen"));
            scene.Do("call PaintingReflectionsToggle OnPointerClick null");
            Assert.True(Editor.Settings.ReflectionSetting);
            scene.Do("call PaintingReflectionsToggle OnPointerClick null");
            Assert.False(Editor.Settings.ReflectionSetting);
        }
    }

    // The plane's reflection texture is mostly the surface's colour in the photo.
    private static void AssertCut(GameObject plane, Color surface)
    {
        Texture2D cut = (Texture2D)plane.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(256, cut.width);
        Color[] pixels = cut.GetPixels();
        // At least 80% of the 256 px wide cut must be within 0.02 of the surface colour in red and
        // in blue; green is not compared.
        Assert.True(pixels.Count(c => Mathf.Abs(c.r - surface.r) < 0.02f && Mathf.Abs(c.b - surface.b) < 0.02f) > pixels.Length * 0.8f);
    }
}
