// The room editor of the project view as its prefab sets it up: the quad editor fills the screen over
// the photo in its container, starts from a quad in the middle of it and keeps it convex; the grid
// editor's mode toggles and the arrows that pull an off-screen wall back in; the painting toolbar's
// reflections switch; the photo analysis settings.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class RoomEditor
    {
        // The inspector's starting quad, relative to the editor's rectangle (origin bottom-left).
        private static readonly Vector2[] StartingQuad =
        {
            new Vector2(0.3f, 0.65f), new Vector2(0.7f, 0.65f), new Vector2(0.7f, 0.35f), new Vector2(0.3f, 0.35f),
        };

        // The photo analysis as the inspector sets it up: a quarter-size, blurred, equalized grey image,
        // scaled back for the edge and line search.
        public static void SetUpAnalysis(RoomPhotoAnalysisConfig config)
        {
            RoomPhotoAnalysisConfig.AnalysisOperationType[] ops =
            {
                RoomPhotoAnalysisConfig.AnalysisOperationType.Downscale,
                RoomPhotoAnalysisConfig.AnalysisOperationType.EarlyBlur,
                RoomPhotoAnalysisConfig.AnalysisOperationType.Grayscale,
                RoomPhotoAnalysisConfig.AnalysisOperationType.HistorgramEqualize,
                RoomPhotoAnalysisConfig.AnalysisOperationType.Upscale,
            };
            config.EarlyBlurKernal = 3;
            for (int i = 0; i < ops.Length; i++)
            {
                config.OpsList.Add(new RoomPhotoAnalysisConfig.AnalysisStep { Order = i, Op = ops[i] });
            }
        }

        public static void SetUp(ProjectView view)
        {
            RoomEditorViewComponent editor = view.RoomEditorView;
            ImageQuadEditor quadEditor = editor.QuadEditor;
            quadEditor.transform.SetParent(editor.QuadEditorContainer.transform, false);
            editor.QuadEditorContainer.SetActive(false);
            quadEditor.RoomImage.gameObject.AddComponent<RawImageAspectRatioFitter>();
            Vector2 screen = new Vector2(BootScene.ScreenWidth, BootScene.ScreenHeight);
            quadEditor.RoomImage.rectTransform.sizeDelta = screen;
            PolyEditorUI poly = quadEditor.QuadEditor;
            poly.rectTransform.sizeDelta = screen;
            poly.RectRelativeStartingPoly = StartingQuad;
            poly.RequireConvex = true;

            // The grid editor's mode toggles are one group, each telling the controls which one changed.
            GridEditUIControls grid = editor.GridEditorControls;
            ToggleGroup modes = grid.gameObject.AddComponent<ToggleGroup>();
            grid.MoveMode.isOn = true;
            foreach (Toggle mode in new[] { grid.YawMode, grid.MoveMode, grid.RollMode, grid.PitchMode })
            {
                mode.group = modes;
                PersistentListener.Add(mode, grid, "OnToggleChanged", mode);
            }

            // An arrow for each surface that can be off the screen, to pull it back in.
            foreach (SurfaceManager.SurfaceType type in WallMovers)
            {
                GameObject arrow = new GameObject(type + "Mover");
                arrow.AddComponent<RectTransform>();
                arrow.transform.SetParent(editor.ScreenBasedMoveControls.transform, false);
                UIWallMoverComponent mover = arrow.AddComponent<UIWallMoverComponent>();
                mover.surfaceType = type;
                Placeholders.Fill(mover);
            }
            ReflectionsToggle(view);
        }

        // The painting toolbar's switch for the reflections of the room in glossy surfaces.
        private static void ReflectionsToggle(ProjectView view)
        {
            PaintingToolbar toolbar = view.PaintingEditorView.GetComponentInChildren<PaintingToolbar>(true);
            GameObject toggle = new GameObject("ReflectionsToggle");
            toggle.AddComponent<RectTransform>();
            toggle.transform.SetParent(toolbar.transform, false);
            PaintingReflectionsToggle reflections = toggle.AddComponent<PaintingReflectionsToggle>();
            Placeholders.Fill(reflections);
            // a switch of its own, in no group
            reflections.group = null;
            PersistentListener.Add(reflections, reflections, "ToggleReflectionSetting");
        }

        private static readonly SurfaceManager.SurfaceType[] WallMovers =
        {
            SurfaceManager.SurfaceType.LEFTWALL, SurfaceManager.SurfaceType.RIGHTWALL, SurfaceManager.SurfaceType.FLOOR, SurfaceManager.SurfaceType.CEILING,
        };
    }
}
