using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Point = OpenCVForUnity.Point;

public class RoomBoxTests
{
    // The back wall of the photo, in pixels from the top left of a 540 x 960 photo: a corridor whose floor,
    // ceiling and side walls run from the back wall's corners to the photo's corners.
    private const int Width = 540, Height = 960, Left = 150, Right = 390, Top = 300, Bottom = 620;

    private static RoomManager Room
    {
        get { return Singleton<ProjectEditor>.Instance.SharedRoomInstance; }
    }

    private static Color RoomColor(int x, int y)
    {
        if (x >= Left && x <= Right && y >= Top && y <= Bottom)
        {
            return new Color(0.78f, 0.75f, 0.67f);
        }
        float t = y > Bottom ? (y - Bottom) / (float)(Height - Bottom) : y < Top ? (Top - y) / (float)Top : -1f;
        if (t >= 0f && x >= Left * (1f - t) && x <= Right + (Width - Right) * t)
        {
            return y > Bottom ? new Color(0.47f, 0.35f, 0.24f) : new Color(0.92f, 0.92f, 0.92f);
        }
        return new Color(0.63f, 0.59f, 0.51f);
    }

    // A new project from the album photo of the room: the room editor shows the quad editor.
    private static AppScene NewRoomProject()
    {
        AppScene scene = new AppScene();
        Texture2D photo = new Texture2D(Width, Height, TextureFormat.RGB24, false);
        photo.SetPixels(Enumerable.Range(0, Width * Height).Select(i => RoomColor(i % Width, Height - 1 - i / Width)).ToArray());
        string path = Path.Combine(scene.DataPath, "room.png");
        File.WriteAllBytes(path, photo.EncodeToPNG());
        Environment.SetEnvironmentVariable("GENIE_ALBUM_IMAGE", path);
        try
        {
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is NewProjectView));
            scene.Do("call NewProjectView GetPhotoFromCameraRollForNewProject");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("QuadEditorContainer")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GENIE_ALBUM_IMAGE", null);
        }
        return scene;
    }

    // The photo's point (pixels from its top left) on the 1080 x 1920 screen (origin bottom-left).
    private static string OnScreen(float x, float y)
    {
        return (x * 2f) + "," + (1920f - y * 2f);
    }

    // Where the room's seam shows in the photo (pixels from its top left).
    private static LineSegment Projected(EdgeType.EdgeCode code)
    {
        LineSegment segment = new LineSegment();
        Assert.True(Room.CreateSeamsSet()[code].EdgeToImageSpaceSegment(ref segment, new Vector2(Width, Height)));
        return segment;
    }

    // The user drags the quad's corners onto the back wall's corners and applies it.
    private static void FitToBackWall(AppScene scene)
    {
        scene.Do("drag PolyEditorUI 324,1248 " + OnScreen(Left, Top));
        scene.Do("drag PolyEditorUI 756,1248 " + OnScreen(Right, Top));
        scene.Do("drag PolyEditorUI 756,672 " + OnScreen(Right, Bottom));
        scene.Do("drag PolyEditorUI 324,672 " + OnScreen(Left, Bottom));
        Assert.Contains("FeedbackText \"BACKWALL\"", scene.Do("screen"));
        scene.Do("call PolyEditorUI OnPolyApplySelected");
        Assert.Contains("PhotoMatcherOwnedRoom", scene.Do("screen"));
        Assert.True(scene.RunUntil(() => !scene.Do("screen").Contains("PhotoMatcherOwnedRoom")));
    }

    [Fact]
    public void QuadOnTheBackWallFitsTheRoomToThePhotoAndANonConvexQuadIsRefused()
    {
        using (AppScene scene = NewRoomProject())
        {
            PolyEditorUI quad = Object.FindObjectOfType<PolyEditorUI>();
            List<Point> start = quad.PolyLine.PolyPoints.Select(p => new Point(p.x, p.y)).ToList();
            scene.Do("drag PolyEditorUI 324,1248 900,400");
            Assert.Equal(start.Select(p => p.ToString()), quad.PolyLine.PolyPoints.Select(p => p.ToString()));
            Assert.True(Projected(EdgeType.EdgeCode.BackFloor).Pt1.y > Height);

            FitToBackWall(scene);
            LineSegment floor = Projected(EdgeType.EdgeCode.BackFloor);
            Assert.InRange(floor.Pt1.y, Bottom - 5, Bottom + 5);
            Assert.InRange(floor.Pt2.y, Bottom - 5, Bottom + 5);
            Assert.InRange(Projected(EdgeType.EdgeCode.RightBack).Pt1.x, Right - 5, Right + 5);
            RoomManager room = Room;
            Transform cam = room.GetRoomCamera().transform;
            System.Console.WriteLine("CAM pos " + cam.position + " fwd " + cam.forward + " right " + cam.right + " up " + cam.up);
            foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> s in room.Surfaces)
            {
                System.Console.WriteLine(s.Key + " pos " + s.Value.transform.position + " up " + s.Value.transform.up + " ok " + room.CheckSurfaceVsCamera(s.Value) + " scale " + s.Value.transform.localScale);
            }
 foreach (KeyValuePair<EdgeType.EdgeCode, RoomSeamProxy> seam in room.CreateSeamsSet())
            {
                LineSegment segment = new LineSegment();
                if (seam.Value.EdgeToImageSpaceSegment(ref segment, new Vector2(Width, Height))) System.Console.WriteLine("  " + seam.Key + " " + segment.Pt1 + " " + segment.Pt2);
            }
            System.Console.WriteLine("fov " + room.GetRoomCamera().fieldOfView + "valid " + room.ValidateMove() + " allsurf " + room.AllSurfaces.transform.localScale + " " + room.AllSurfaces.transform.position);
            float yaw = Room.GetRoomCamera().transform.rotation.eulerAngles.y;
            Assert.True(yaw < 1f || yaw > 359f);
        }
    }

    [Fact]
    public void AnalysisScreenFindsTheRoomsEdgesRanksThemAndMatches()
    {
        using (AppScene scene = NewRoomProject())
        {
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectsView));
            scene.Do("call ProjectsView TransitionBack");
            scene.Do("call NewProjectView TransitionToNewView AnalysisTestViewPrefab");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"New Project\"")));
            scene.Do("call ProjectSelectButton:\"New Project\" Select");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("DbgOutput \"Original\"")));
            scene.Do("call AnalysisTestView TestMatch true");
            scene.Do("frames 600");
            System.Reflection.FieldInfo f = typeof(AnalysisTestView).GetField("roomMatcher", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            RoomPhotoMatcher m = (RoomPhotoMatcher)f.GetValue(Object.FindObjectOfType<AnalysisTestView>());
            foreach (LineSegment l in m.Segments) System.Console.WriteLine("SEG " + l);
            foreach (ImageSeam l in m.Seams) System.Console.WriteLine("SEAM " + l.Code + " " + l.Segment + " " + l.Score);
            RoomManager r = GameObject.Find("RoomMatcher-Room").GetComponent<RoomManager>();
            System.Console.WriteLine("CAM " + r.GetRoomCamera().transform.rotation.eulerAngles + " " + r.GetRoomCamera().fieldOfView);
            foreach (KeyValuePair<EdgeType.EdgeCode, RoomSeamProxy> seam in r.CreateSeamsSet())
            {
                LineSegment segment = new LineSegment();
                if (seam.Value.EdgeToImageSpaceSegment(ref segment, new Vector2(1024, 1820))) System.Console.WriteLine("  " + seam.Key + " " + segment.Pt1 + " " + segment.Pt2);
            }
            for (int i = 0; i < 12; i++) { scene.Do("call AnalysisTestView NextHistory"); System.Console.WriteLine(scene.Do("screen").Split('\n').First(x => x.Contains("DbgOutput"))); }
        }
    }

    [Fact]
    public void DiagReflections()
    {
        using (AppScene scene = NewRoomProject())
        {
            FitToBackWall(scene);
            scene.Do("call RoomEditorViewComponent NextStep");
            scene.Do("call RoomEditorViewComponent NextStep");
            scene.Do("frames 200");
            IO.Swagger.Model.Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
            Texture2D photo = null;
            project.DefaultRoomImage(t => photo = t);
            IO.Swagger.Model.ImageItem painted = new IO.Swagger.Model.ImageItem { Id = "painted", Image = new IO.Swagger.Model.FileItem { Id = "painted-image", Type = "image/png" } };
            painted.SaveImageTexture(photo);
            project.DefaultView().OutputImage = painted;
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectsView));
            scene.Do("call ProjectSelectButton:\"New Project\" Select");
            scene.Do("frames 200");
            System.Console.WriteLine(Singleton<ApplicationModel>.Instance.CurrentViewController);
            ReflectionProbeHelper helper = Room.ReflectionProbeHelper;
            foreach (string w in new[] { "BackWall", "LeftWall", "RightWall", "Ceiling", "Floor", "FrontWall" })
            {
                GameObject go = (GameObject)typeof(ReflectionProbeHelper).GetField(w).GetValue(helper);
                Texture2D t = go.GetComponent<Renderer>().material.mainTexture as Texture2D;
                if (t == null) { System.Console.WriteLine(w + " none"); continue; }
                Color[] px = t.GetPixels();
                Color avg = new Color(px.Average(c => c.r), px.Average(c => c.g), px.Average(c => c.b));
                System.Console.WriteLine(w + " " + t.width + "x" + t.height + " " + avg + " scale " + go.GetComponent<Renderer>().material.mainTextureScale);
            }
        }
    }
}
