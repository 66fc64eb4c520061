// The room prefabs of ProjectEditorSettings in their plainest form: the room box (DefaultRoomPrefab)
// that RoomManager, RoomGridView and SurfaceManager work on, and the room renderer
// (DefaultRoomRendererPrefab) that RoomViewPainter paints with.
using UnityEngine;

namespace Player
{
    public static class RoomBox
    {
        // A Unity plane is 10 x 10 units at scale 1; a scene unit is a centimetre, so scale 10 makes a
        // wall of a metre: the box is a metre cube (RoomManager's default width, depth and height)
        // around the camera at the origin.
        private const float PlaneScale = 10f;
        private const float HalfSize = PlaneScale * SurfaceManager.UNITY_PLANEUNITS_PER_SCENE_UNIT / 2f;
        private const int SurfaceCount = 6;
        private const int EdgeCount = 8;
        private const float DefaultHeight = 3f;
        private const int FirstSurfaceLayer = 16;

        /// <summary>
        /// The room box: RoomManager and RoomGridView on the root, the room camera, and AllSurfaces
        /// holding the surfaces (five SurfaceManagers the room edits, and the front wall behind the
        /// camera), the furniture and counter parents, the edge lines, the ruler and the sizer object; and
        /// the reflection probe.
        /// </summary>
        public static GameObject BuildRoom()
        {
            GameObject root = PlayerLoop.MakePrefab(new GameObject("DefaultRoom"));

            Camera camera = Child(root, "RoomCamera").AddComponent<Camera>();
            camera.fieldOfView = 55f;

            GameObject allSurfaces = Child(root, "AllSurfaces");
            GameObject surfacesParent = Child(allSurfaces, "Surfaces");
            surfacesParent.AddComponent<SurfaceParent>();
            Child(allSurfaces, "Furniture").AddComponent<FurnitureParent>();
            Child(allSurfaces, "Counters").AddComponent<CounterParent>();

            // Each plane's normal (its up) faces into the room. Walls meeting at an edge are adjacent:
            // moving one stretches the others, along the axes SurfaceManager.HandleMoveAdjacentSurfaces uses.
            SurfaceManager floor = Surface(surfacesParent, SurfaceManager.SurfaceType.FLOOR, new Vector3(0f, -HalfSize, 0f), Quaternion.identity);
            SurfaceManager ceiling = Surface(surfacesParent, SurfaceManager.SurfaceType.CEILING, new Vector3(0f, HalfSize, 0f), Quaternion.Euler(180f, 0f, 0f));
            SurfaceManager back = Surface(surfacesParent, SurfaceManager.SurfaceType.BACKWALL, new Vector3(0f, 0f, HalfSize), Quaternion.Euler(-90f, 0f, 0f));
            SurfaceManager left = Surface(surfacesParent, SurfaceManager.SurfaceType.LEFTWALL, new Vector3(-HalfSize, 0f, 0f), Quaternion.LookRotation(Vector3.up, Vector3.right));
            SurfaceManager right = Surface(surfacesParent, SurfaceManager.SurfaceType.RIGHTWALL, new Vector3(HalfSize, 0f, 0f), Quaternion.LookRotation(-Vector3.up, -Vector3.right));
            SurfaceManager front = Surface(surfacesParent, SurfaceManager.SurfaceType.FRONTWALL, new Vector3(0f, 0f, -HalfSize), Quaternion.Euler(90f, 0f, 0f));
            floor.adjacentSurfaces = new[] { left, right, back, front };
            ceiling.adjacentSurfaces = new[] { left, right, back, front };
            back.adjacentSurfaces = new[] { left, right, floor, ceiling };
            front.adjacentSurfaces = new[] { left, right, floor, ceiling };
            left.adjacentSurfaces = new[] { floor, ceiling, back, front };
            right.adjacentSurfaces = new[] { floor, ceiling, back, front };

            RoomEdgeRenderer edges = Child(allSurfaces, "EdgeLines").AddComponent<RoomEdgeRenderer>();
            for (int i = 0; i < EdgeCount; i++)
            {
                Child(edges.gameObject, "Edge" + i).AddComponent<LineRenderer>();
            }
            Placeholders.Fill(edges);
            RoomRulerRenderer ruler = Child(allSurfaces, "Ruler").AddComponent<RoomRulerRenderer>();
            Placeholders.Fill(ruler);
            UserMovableObject sizer = Child(allSurfaces, "Sizer").AddComponent<UserMovableObject>();
            Placeholders.Fill(sizer);
            sizer.gameObject.SetActive(false);

            ReflectionProbeHelper reflections = Reflections(root);

            RoomGridView grid = root.AddComponent<RoomGridView>();
            grid.roomParent = allSurfaces;
            grid.DefaultRoomCamera = camera;
            RoomManager room = root.AddComponent<RoomManager>();
            // A room reset to its default size is as tall as a room (the camera at half its height), so the
            // camera keeps RoomManager's minimum distance from the floor and the ceiling.
            room.DefaultHeight = DefaultHeight;
            room.AllSurfaces = allSurfaces;
            room.EdgeRenderer = edges;
            room.RulerRenderer = ruler;
            room.SizerObject = sizer;
            room.ReflectionProbeHelper = reflections;
            return root;
        }

        // The room's reflection probe: a probe at the camera inside six planes that take the photo's cut-up
        // surfaces (ReflectionProbeHelper places them over the room's surfaces).
        private static ReflectionProbeHelper Reflections(GameObject root)
        {
            GameObject probe = Child(root, "ReflectionProbe");
            probe.AddComponent<ReflectionProbe>();
            probe.AddComponent<ReflectionProbeUpdater>();
            ReflectionProbeHelper helper = probe.AddComponent<ReflectionProbeHelper>();
            helper.BackWall = ProbeWall(probe, "BackWall");
            helper.LeftWall = ProbeWall(probe, "LeftWall");
            helper.RightWall = ProbeWall(probe, "RightWall");
            helper.FrontWall = ProbeWall(probe, "FrontWall");
            helper.Ceiling = ProbeWall(probe, "Ceiling");
            helper.Floor = ProbeWall(probe, "Floor");
            return helper;
        }

        private static GameObject ProbeWall(GameObject probe, string name)
        {
            GameObject wall = Child(probe, name);
            wall.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return wall;
        }

        /// <summary>
        /// The room renderer: RoomViewPainter with its compositor and input image, the render camera,
        /// the parent of the surface copies it paints, a surface prefab (a plane with its reflection probe)
        /// and a light per surface.
        /// </summary>
        public static GameObject BuildRenderer()
        {
            GameObject root = PlayerLoop.MakePrefab(new GameObject("DefaultRoomRenderer"));
            RoomViewPainter painter = root.AddComponent<RoomViewPainter>();
            painter.Compositor = root.GetComponent<ImageCompositor>() ?? root.AddComponent<ImageCompositor>();
            if (root.GetComponent<PaintingInputImage>() == null)
            {
                root.AddComponent<PaintingInputImage>();
            }
            painter.RenderCamera = Child(root, "RenderCamera").AddComponent<Camera>();
            // The photo look's brightness and warmth grade what the render camera sees.
            painter.RenderCamera.gameObject.AddComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>();
            painter.RenderCamera.targetTexture = new RenderTexture(BootScene.ScreenWidth, BootScene.ScreenHeight, 24);
            // The render camera draws only the surface copies, which RoomViewPainter puts on layers 16 and up.
            painter.RenderCamera.cullingMask = ((1 << SurfaceCount) - 1) << FirstSurfaceLayer;
            painter.RoomPlaceholderParent = Child(root, "RoomPlaceholder").transform;
            painter.BumpmappedSurfaceLights = new Light[SurfaceCount];
            for (int i = 0; i < SurfaceCount; i++)
            {
                painter.BumpmappedSurfaceLights[i] = Child(root, "SurfaceLight" + i).AddComponent<Light>();
            }
            GameObject surface = PlayerLoop.MakePrefab(new GameObject("Surface"));
            surface.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            GameObject probe = Child(surface, "ReflectionProbe");
            probe.AddComponent<ReflectionProbe>();
            probe.AddComponent<ReflectionProbeUpdater>();
            painter.SurfacePrefab = surface;
            Placeholders.Fill(painter);
            Placeholders.Fill(painter.Compositor);
            Placeholders.Fill(painter.InputImage);
            return root;
        }

        private static SurfaceManager Surface(GameObject parent, SurfaceManager.SurfaceType type, Vector3 position, Quaternion rotation)
        {
            GameObject plane = Child(parent, type.ToString());
            plane.transform.localPosition = position;
            plane.transform.localRotation = rotation;
            plane.transform.localScale = new Vector3(PlaneScale, 1f, PlaneScale);
            plane.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            plane.AddComponent<Collider>().size = new Vector3(SurfaceManager.UNITY_PLANEUNITS_PER_SCENE_UNIT, 0f, SurfaceManager.UNITY_PLANEUNITS_PER_SCENE_UNIT);
            SurfaceManager surface = plane.AddComponent<SurfaceManager>();
            surface.surfaceType = type;
            VisibilitySensor sensor = Child(plane, "Sensor").AddComponent<VisibilitySensor>();
            sensor.gameObject.AddComponent<Collider>().size = new Vector3(SurfaceManager.UNITY_PLANEUNITS_PER_SCENE_UNIT, 0f, SurfaceManager.UNITY_PLANEUNITS_PER_SCENE_UNIT);
            surface.Sensor = sensor;
            Placeholders.Fill(surface);
            // The move widget's buttons are small meshes, coloured when the surface is selected.
            surface.MoveWidget.InnerButton.AddComponent<MeshRenderer>();
            surface.MoveWidget.OuterButton.AddComponent<MeshRenderer>();
            return surface;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
