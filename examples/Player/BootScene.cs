// The boot scene that Unity would load: the canvases, ApplicationModel with its prefabs, and the
// singletons that ApplicationModel.Start reaches, wired as the inspector would have them.
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class BootScene
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;

        /// <summary>
        /// Builds the scene with the API server at apiUrl. Its objects are made inactive and then
        /// activated together, as when Unity loads a scene: every Awake and OnEnable runs after all the
        /// fields are set, and Start runs on the first frame.
        /// </summary>
        public static ApplicationModel Build(string apiUrl)
        {
            Placeholders.Reset();
            Screen.SetResolution(ScreenWidth, ScreenHeight, true);
            List<GameObject> scene = new List<GameObject>();

            GameObject rootCanvas = Canvas("RootCanvas", scene);
            GameObject alertCanvas = Canvas("AlertCanvas", scene);
            Add<EventSystem>(scene);
            Add<Camera>(scene).gameObject.name = "Main Camera";
            // Help's canvas above the views: the overlay panel it shows while help is on.
            Help help = Canvas("HelpCanvas", scene).AddComponent<Help>();
            help.MainUICanvas = rootCanvas.transform;
            Placeholders.Fill(help);
            help.NewHelpOverlayPanel.SetActive(false);

            ServiceConfiguration service = Add<ServiceConfiguration>(scene);
            service.ApiUrlBase = apiUrl;
            service.TermsAndConditionsURL = "https://genie.example/terms";
            Add<LocalData>(scene);
            Add<InternetChecker>(scene);
            GenieDataLibrary library = Add<GenieDataLibrary>(scene);
            Placeholders.Fill(library);
            library.TreatmentDefinitions.RoomObjectDefaults.Add(DefaultCounter());
            library.TreatmentDefinitions.SurfaceDefaults.Add(Placeholders.NoMaterialTile());
            // The editor's room image and painting tools are drawn on its own screen canvas, in a panel
            // stretched over it that pan and zoom resize.
            GameObject editorPanel = new GameObject("ProjectEditor");
            RectTransform editorRect = editorPanel.AddComponent<RectTransform>();
            editorRect.SetParent(Canvas("ProjectEditorCanvas", scene).transform, false);
            editorRect.anchorMin = Vector2.zero;
            editorRect.anchorMax = Vector2.one;
            editorRect.sizeDelta = Vector2.zero;
            ProjectEditor editor = editorPanel.AddComponent<ProjectEditor>();
            editor.gameObject.AddComponent<PanZoomable>();
            editor.gameObject.AddComponent<ProjectCache>();
            Placeholders.Fill(editor.gameObject.AddComponent<SurfaceTreatmentApplicationCache>());
            // The room renderer works in the room's world space, around the origin, apart from the UI.
            GameObject painterParent = new GameObject("RoomViewPainterParent");
            painterParent.SetActive(false);
            scene.Add(painterParent);
            editor.RoomViewPainterParent = painterParent.transform;
            Placeholders.Fill(editor);
            editor.RoomImage.gameObject.AddComponent<AspectRatioFitter>();
            // The drawing tools and the selected-surface outline are stretched over the editor panel, over the
            // room photo, so that pan and zoom move them with it.
            foreach (MaskableGraphic overlay in new MaskableGraphic[] { editor.DrawingBoard, editor.PolygonTool, editor.SelectedSurfaceUI })
            {
                overlay.rectTransform.anchorMin = Vector2.zero;
                overlay.rectTransform.anchorMax = Vector2.one;
                overlay.rectTransform.sizeDelta = Vector2.zero;
            }
            editor.DrawingBoard.ReferenceImage = editor.RoomImage;
            editor.PolygonTool.ReferenceImage = editor.RoomImage;
            // The polygon tool draws its line on the child that carries it, sized to the (stretched) tool; a poly
            // editor inside it draws with the line it carries. Each puts its control points on itself.
            foreach (PolyEditorUI poly in editor.PolygonTool.GetComponentsInChildren<PolyEditorUI>(true))
            {
                if (poly != editor.PolygonTool)
                {
                    poly.PolyLine = poly.GetComponent<PolyEditorUIPolyLine>();
                }
                poly.ControlPointParent = poly.transform;
            }
            // Taps add the polygon's points; its apply and cancel buttons show once it has three, and it fills.
            editor.PolygonTool.AllowAdding = true;
            editor.PolygonTool.FillPolygon = true;
            PersistentListener.Add(CloseButton(editor.PolygonTool, "ApplyButton"), editor.PolygonTool, "OnPolyApplySelected");
            PersistentListener.Add(CloseButton(editor.PolygonTool, "CancelButton"), editor.PolygonTool, "OnPolyCancelSelected");
            // Two fingers on the drawing board pan and zoom the room image.
            PanZoomController panZoom = editor.gameObject.AddComponent<PanZoomController>();
            panZoom.PinchPanel = editor.DrawingBoard.GetComponent<ScreenTransformGesture>();
            panZoom.Zoomable = editor.Zoomable;
            RoomEditor.SetUpAnalysis(editor.Settings.DefaultAnalysisSettings);

            ApplicationModel app = Add<ApplicationModel>(scene);
            app.RootCanvas = rootCanvas;
            app.AlertCanvas = alertCanvas;
            Placeholders.Fill(app);

            foreach (GameObject go in scene)
            {
                go.SetActive(true);
            }
            return app;
        }

        // The client-side counter the inspector gives the library: one of each counter type the toolbar
        // offers, with blank art.
        private static ClientSideRoomObjectDefinition DefaultCounter()
        {
            List<ClientGeometryDefinitionConfig> variations = new List<ClientGeometryDefinitionConfig>();
            foreach (string source in new[] { CounterConstants.SERVER_STRING_RECT, CounterConstants.SERVER_STRING_LSHAPE, CounterConstants.SERVER_STRING_ROUNDEDGE, CounterConstants.SERVER_STRING_WATERFALL })
            {
                variations.Add(new ClientGeometryDefinitionConfig { id = "default-counter-" + source, geometrySource = source });
            }
            return new ClientSideRoomObjectDefinition
            {
                id = "counter",
                friendlyName = "Counter",
                color = "white",
                categoryString = "counter",
                texture = new Texture2D(4, 4),
                heroAndThumbTexture = new Texture2D(4, 4),
                textureSizeInCm = new OpenCVForUnity.Size(100, 100),
                geometryVariations = variations,
            };
        }

        private static Button CloseButton(PolyEditorUI editor, string name)
        {
            GameObject button = new GameObject(name);
            button.AddComponent<RectTransform>();
            button.transform.SetParent(editor.PolyCloseControls.transform, false);
            return button.AddComponent<Button>();
        }

        private static T Add<T>(List<GameObject> scene) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            scene.Add(go);
            return go.AddComponent<T>();
        }

        // A screen-space canvas: its rectangle covers the screen, whose pixels are its world units.
        private static GameObject Canvas(string name, List<GameObject> scene)
        {
            Canvas canvas = Add<Canvas>(scene);
            canvas.gameObject.name = name;
            RectTransform rect = canvas.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(ScreenWidth, ScreenHeight);
            rect.position = new Vector3(ScreenWidth / 2f, ScreenHeight / 2f, 0f);
            return canvas.gameObject;
        }
    }
}
