// The room editor of the project view as its prefab sets it up: the quad editor fills the screen over
// the photo, starts from a quad in the middle of it and keeps it convex.
using UnityEngine;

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

        public static void SetUp(RoomEditorViewComponent editor)
        {
            ImageQuadEditor quadEditor = editor.QuadEditor;
            quadEditor.RoomImage.gameObject.AddComponent<RawImageAspectRatioFitter>();
            Vector2 screen = new Vector2(BootScene.ScreenWidth, BootScene.ScreenHeight);
            quadEditor.RoomImage.rectTransform.sizeDelta = screen;
            PolyEditorUI poly = quadEditor.QuadEditor;
            poly.rectTransform.sizeDelta = screen;
            poly.RectRelativeStartingPoly = StartingQuad;
            poly.RequireConvex = true;
        }
    }
}
