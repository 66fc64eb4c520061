// The prefabs and inspector wiring of the app's scenes, which are not in the repository: each prefab is
// a blank placeholder made from the component that its field's callers look for, and the serialized
// fields that the inspector would have set hold blank objects, as Unity's serialization leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Placeholders
    {
        // Prefab fields (by name) -> the component their callers look for in the instance.
        public static readonly Dictionary<string, Type> PrefabComponents = new Dictionary<string, Type>
        {
            { "HomeViewPrefab", typeof(NewProjectView) },
            { "AlertDialogPrefab", typeof(AlertDialog) },
            { "BusyDialogPrefab", typeof(BusyDialog) },
            { "TextPromptDialogPrefab", typeof(TextPromptDialog) },
            { "SaveDialogPrefab", typeof(SaveChangesAlertController) },
            { "MyProjectsViewPrefab", typeof(ProjectsView) },
            { "MyProjectsView", typeof(ProjectsView) },
            { "SampleProjectsView", typeof(ProjectsView) },
            { "DefaultProjects", typeof(DefaultProjectSet) },
            { "DefaultMaterialBrowserPrefab", typeof(PagedMaterialBrowserView) },
            { "DefaultMaterialDetailViewPrefab", typeof(MaterialDetailView) },
            { "DefaultRoomObjectManagerPrefab", typeof(RoomObjectManager) },
            { "MyMaterialsBrowserViewPrefab", typeof(MyMaterialsBrowserView) },
            { "MaterialDetailViewPrefab", typeof(MaterialDetailView) },
            { "MaterialPageCellViewPrefab", typeof(MaterialPageCellView) },
            { "MaterialBrowserButtonPrefab", typeof(MaterialBrowserButton) },
            { "MaterialTileSizePrefab", typeof(ResizeableTextTableRow) },
            { "FilterDropdownButtonPrefab", typeof(FilterDropdownButton) },
            { "FilterTagButtonPrefab", typeof(FilterTagButton) },
            { "FilterTagHighlightedButtonPrefab", typeof(FilterTagHighlightedButton) },
            { "RequestInformationDialogPrefab", typeof(RequestInformationDialog) },
            { "DesignBrowserViewPrefab", typeof(PagedDesignBrowserView) },
            { "MyDesignBrowserViewPrefab", typeof(MyPagedDesignBrowserView) },
            { "DesignDetailViewPrefab", typeof(DesignIdeaDetailView) },
            { "DesignPageCellViewPrefab", typeof(DesignPageCellView) },
            { "InspirationCardPrefab", typeof(InspirationCard) },
            { "PartnerSettingsViewPrefab", typeof(PartnerSettingsView) },
            { "DefaultProjectViewPrefab", typeof(ProjectView) },
            { "DefaultProjectSummaryViewPrefab", typeof(ProjectSummaryView) },
            { "ProjectSelectButtonPrefab", typeof(ProjectSelectButton) },
            { "ProductSelectionButtonPrefab", typeof(ProductSelectionButton) },
            { "DefaultRoomPrefab", typeof(RoomManager) },
            { "DefaultRoomRendererPrefab", typeof(RoomViewPainter) },
            { "AboutViewPrefab", typeof(AboutView) },
            { "ControlPointPrefab", typeof(PolyEditorUIControlPoint) },
            { "AnalysisTestViewPrefab", typeof(AnalysisTestView) },
            { "IntroDialogPrefab", typeof(ScreenIntroDialogController) },
            { "HomeHelpPanel", typeof(HelpPanels) },
            { "NewProjectHelpPanel", typeof(HelpPanels) },
            { "MyWorkshopViewHelpPanel", typeof(HelpPanels) },
            { "MaterialBrowserHelpPanel", typeof(HelpPanels) },
            { "MyMaterialBrowserHelpPanel", typeof(HelpPanels) },
            { "FilterHelpPanel", typeof(HelpPanels) },
            { "CounterHelpPanel", typeof(SequenceHelpPanel) },
            { "TileHelpPanel", typeof(SequenceHelpPanel) },
            { "RoomEditorComboHelpPanel", typeof(SequenceHelpPanel) },
            { "FurnitureHelpPanel", typeof(SequenceHelpPanel) },
            { "RectangularCounterPrefab", typeof(Counter) },
            { "RoundEdgeCounterPrefab", typeof(CompositeCounter) },
            { "WaterfallCounterPrefab", typeof(CompositeCounter) },
            { "LShapeCounterPrefab", typeof(CompositeCounter) },
            { "DefaultRoomObjectPrefab", typeof(RoomObject) },
        };

        // Fields of an abstract or base type (by name) -> the component the scene puts there (the text
        // prompt reads its InputField's placeholder as a Text; the project view's painting editor).
        private static readonly Dictionary<string, Type> ConcreteComponents = new Dictionary<string, Type>
        {
            { "m_Placeholder", typeof(Text) },
            { "PaintingEditorView", typeof(PaintingEditorView) },
            { "DrawingBoard", typeof(DrawingBoardTool) },
        };

        // Prefabs with more than one component, built whole.
        private static readonly Dictionary<string, Func<GameObject>> Builders = new Dictionary<string, Func<GameObject>>
        {
            { "DefaultRoomPrefab", RoomBox.BuildRoom },
            { "DefaultRoomRendererPrefab", RoomBox.BuildRenderer },
            { "RectangularCounterPrefab", () => RoomObjects.BuildCounter<Counter, Counter>("RectangularCounter") },
            { "RoundEdgeCounterPrefab", () => RoomObjects.BuildCounter<CompositeCounter, SubCounter>("RoundEdgeCounter", 2) },
            { "WaterfallCounterPrefab", () => RoomObjects.BuildCounter<CompositeCounter, WaterFallCounter>("WaterfallCounter") },
            { "LShapeCounterPrefab", () => RoomObjects.BuildCounter<CompositeCounter, SubCounterExtendable>("LShapeCounter") },
            { "DefaultRoomObjectPrefab", RoomObjects.BuildFurniture },
        };

        // What the inspector set on a prefab beyond blanks.
        private static readonly Dictionary<string, Action<GameObject>> Settings = new Dictionary<string, Action<GameObject>>
        {
            { "MyProjectsViewPrefab", prefab => prefab.GetComponent<ProjectsView>().ShowMyProjectsOnly = true },
            { "MyProjectsView", prefab => prefab.GetComponent<ProjectsView>().ShowMyProjectsOnly = true },
            { "DefaultProjects", prefab => prefab.GetComponent<DefaultProjectSet>().Projects.Add(SampleProject) },
            { "DefaultProjectViewPrefab", SetUpProjectView },
            { "TextPromptDialogPrefab", SetUpTextPrompt },
            { "HomeViewPrefab", prefab => prefab.GetComponent<NewProjectView>().cameraPanel.gameObject.AddComponent<AccelerometerReader>() },
            { "ProductSelectionButtonPrefab", SetUpProductButton },
            { "DefaultRoomObjectManagerPrefab", SetUpRoomObjectManager },
            { "DesignBrowserViewPrefab", prefab => prefab.GetComponent<PagedDesignBrowserView>().VRExperienceLaunchURL = "genievr://launch" },
            { "AboutViewPrefab", SetUpAboutView },
        };

        // The sample project shipped in StreamingAssets.
        private static readonly DefaultProjectSet.DefaultProject SampleProject = new DefaultProjectSet.DefaultProject
        {
            Id = "sample-living-room",
            DateFile = "sample-living-room.json",
            ImageFile = "FileItem.sample-living-room-photo.png",
            ThumbnailFile = "FileItem.sample-living-room-thumb.png",
            Type = DefaultProjectSet.Type.Tile,
        };

        // Prefabs of the 3D scene and assets; every other prefab is a piece of UI, with a RectTransform.
        private static readonly HashSet<Type> WorldPrefabs = new HashSet<Type>
        {
            typeof(DefaultProjectSet), typeof(RoomObjectManager),
        };

        // Fields that the app's code sets or looks up itself: the inspector left them empty.
        private static readonly HashSet<string> SetByCode = new HashSet<string>
        {
            "CurrentViewController", "RoomPainter", "zoomable", "TestControls", "ProjectSelectButton",
        };

        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Forgets the prefabs made for an earlier scene.
        /// </summary>
        public static void Reset()
        {
            prefabs.Clear();
        }

        /// <summary>
        /// The placeholder prefab for a prefab field, made once per scene.
        /// </summary>
        public static GameObject Prefab(string fieldName)
        {
            GameObject prefab;
            if (!prefabs.TryGetValue(fieldName, out prefab))
            {
                Func<GameObject> build;
                if (Builders.TryGetValue(fieldName, out build))
                {
                    prefab = build();
                    prefabs[fieldName] = prefab;
                }
                else
                {
                    prefab = PlayerLoop.MakePrefab(new GameObject(fieldName.Replace("Prefab", string.Empty)));
                    if (!WorldPrefabs.Contains(PrefabComponents[fieldName]))
                    {
                        prefab.AddComponent<RectTransform>();
                    }
                    prefabs[fieldName] = prefab;
                    Fill(prefab.AddComponent(PrefabComponents[fieldName]));
                }
                Action<GameObject> set;
                if (Settings.TryGetValue(fieldName, out set))
                {
                    set(prefab);
                }
            }
            return prefab;
        }

        /// <summary>
        /// Gives the component's serialized fields the values a scene or prefab file would: blank children
        /// for unassigned object references (or the ancestor of that type the reference points back to),
        /// placeholder prefabs, blank art, empty lists and strings, new serializable classes.
        /// </summary>
        public static void Fill(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                if (SetByCode.Contains(field.Name))
                {
                    continue;
                }
                object value = field.GetValue(component);
                if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
                {
                    object blank = Blank(field.FieldType, field.Name, component);
                    if (blank != null)
                    {
                        field.SetValue(component, blank);
                    }
                }
            }
            UsageChoices(component as UsageButtonsControl);
            HelpTargets(component as HelpPanelTargets);
            HelpButton(component);
            HelpDialogs(component as HelpPanels);
            HelpSteps(component as SequenceHelpPanel);
            PromoVideo(component as PagedDesignBrowserView);
            CameraRollHelp(component as NewProjectView);
            TableCells(component as ResizeableTextTableRow);
            DetailTable(component as MaterialDetailView);
        }

        // A row of the product detail table: four cells, a text with its width each; columns not used are hidden.
        private static void TableCells(ResizeableTextTableRow row)
        {
            if (row == null || row.CellTexts.Count > 0)
            {
                return;
            }
            for (int i = 0; i < 4; i++)
            {
                Transform cell = Child(row, "Cell" + i);
                row.CellTexts.Add(cell.gameObject.AddComponent<Text>());
                row.CellWidthControls.Add(cell.gameObject.AddComponent<LayoutElement>());
            }
        }

        // The detail table's header row is the first row of the table's grid.
        private static void DetailTable(MaterialDetailView view)
        {
            if (view != null)
            {
                view.VariationsTableHeader.transform.SetParent(view.GridContent.transform, false);
            }
        }

        // The targets a view's help points at: the browsers' second one is their first tile's like button,
        // which they set themselves.
        private static void HelpTargets(HelpPanelTargets targets)
        {
            if (targets != null && targets.HelpPanelRectTransformTargets.Length == 0)
            {
                targets.HelpPanelRectTransformTargets = new[] { (RectTransform)Child(targets, "HelpTarget"), (RectTransform)Child(targets, "LikeHelpTarget") };
            }
        }

        // A view's help button: a HelpToggle (with the image it hides while help shows) that the inspector
        // wires to the view's HelpButtonToggle; the view holds the targets its help points at.
        private static void HelpButton(Component view)
        {
            if (view.GetType().GetMethod("HelpButtonToggle", new[] { typeof(bool) }) == null)
            {
                return;
            }
            Transform button = Child(view, "HelpToggle");
            button.gameObject.AddComponent<Image>();
            PersistentListener.Add(button.gameObject.AddComponent<HelpToggle>(), (MonoBehaviour)view, "HelpButtonToggle");
            if (view.GetComponent<HelpPanelTargets>() == null)
            {
                Fill(view.gameObject.AddComponent<HelpPanelTargets>());
            }
        }

        // A help panel's dialogs: one for each of the view's two targets.
        private static void HelpDialogs(HelpPanels panel)
        {
            if (panel != null && panel.ResizableHelpDialogs.Length == 0)
            {
                panel.ResizableHelpDialogs = new[] { HelpDialog(panel, "HelpDialog"), HelpDialog(panel, "LikeHelpDialog") };
            }
        }

        // A lesson's steps (three; the room editor's thirteen, as far as GridEditUIControls jumps): a
        // message and its affirmation each, pointing at the step's target.
        private static void HelpSteps(SequenceHelpPanel panel)
        {
            if (panel != null && panel.HelpSteps.Length == 0)
            {
                panel.HelpSteps = Enumerable.Range(1, panel.name == "RoomEditorComboHelpPanel" ? 13 : 3).Select(i => new SequenceHelpPanel.HelpStep
                {
                    Message = HelpDialog(panel, "Step" + i).gameObject,
                    Affirmation = HelpDialog(panel, "Step" + i + "Done").gameObject,
                }).ToArray();
            }
        }

        // A help dialog with its six arrows (top left, centre, right; bottom left, centre, right).
        private static ResizableHelpDialog HelpDialog(Component panel, string name)
        {
            ResizableHelpDialog dialog = Child(panel, name).gameObject.AddComponent<ResizableHelpDialog>();
            dialog.HelpArrows = Enumerable.Range(0, 6).Select(i => (RectTransform)Child(dialog, "Arrow" + i)).ToArray();
            return dialog;
        }

        // The design browser's video button shows the promo video's name.
        private static void PromoVideo(PagedDesignBrowserView view)
        {
            if (view != null && view.VideoButton.GetComponent<PromoVideoButton>() == null)
            {
                Fill(view.VideoButton.AddComponent<PromoVideoButton>());
            }
        }

        // The camera roll's step-by-step help on the home view, hidden until asked for: a welcome page and
        // two steps.
        private static void CameraRollHelp(NewProjectView view)
        {
            if (view == null)
            {
                return;
            }
            CameraRollAssistance help = Child(view, "CameraRollAssistance").gameObject.AddComponent<CameraRollAssistance>();
            help.Panels = Enumerable.Range(0, 3).Select(i => Child(help, "Panel" + i).gameObject).ToArray();
            help.gameObject.SetActive(false);
        }

        // The usage bar of the material browsers as the inspector sets it up: "All", then one choice per
        // category, each with its toggle (a child named after the choice's label).
        private static void UsageChoices(UsageButtonsControl control)
        {
            if (control == null || control.OrderedChoices.Count > 0)
            {
                return;
            }
            control.OrderedChoices.Add(new UsageChoiceData { Label = "All", Usages = new List<ProductCategory.Category>() });
            foreach (ProductCategory.Category category in Enum.GetValues(typeof(ProductCategory.Category)))
            {
                if (category != ProductCategory.Category.Unknown)
                {
                    control.OrderedChoices.Add(new UsageChoiceData { Label = category.ToString(), Usages = new List<ProductCategory.Category> { category } });
                }
            }
            foreach (UsageChoiceData choice in control.OrderedChoices)
            {
                UsageChoiceToggle toggle = Child(control, choice.Label).gameObject.AddComponent<UsageChoiceToggle>();
                Fill(toggle);
                control.ChoiceButtons.Add(toggle);
            }
        }

        private static object Blank(Type type, string name, Component owner)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type == typeof(GameObject))
            {
                return PrefabComponents.ContainsKey(name) ? Prefab(name) : Child(owner, name).gameObject;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return BlankTexture();
            }
            if (type == typeof(Cubemap))
            {
                return new Cubemap();
            }
            if (type == typeof(Sprite))
            {
                return Sprite.Create(BlankTexture(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(ProceduralMaterial))
            {
                // The tile Substance: its graph takes the tile pattern as "input", and a seam colour.
                ProceduralMaterial substance = new ProceduralMaterial(Shader.Find("Standard"));
                substance.SetProceduralTexture("input", BlankTexture());
                substance.SetProceduralColor("seamColor", Color.grey);
                return substance;
            }
            if (type == typeof(Material))
            {
                return new Material(Shader.Find("Standard"));
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type concrete;
                if (ConcreteComponents.TryGetValue(name, out concrete))
                {
                    type = concrete;
                }
                if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
                {
                    return null;
                }
                if (PrefabComponents.ContainsKey(name))
                {
                    return Prefab(name).GetComponent(type);
                }
                // A back-reference to an ancestor (a transform field is a child of its own).
                for (Transform t = owner.transform.parent; t != null && !typeof(Transform).IsAssignableFrom(type); t = t.parent)
                {
                    Component ancestor = t.GetComponent(type);
                    if (ancestor != null)
                    {
                        return ancestor;
                    }
                }
                Transform child = Child(owner, name);
                if (type == typeof(RectTransform) && !(child is RectTransform))
                {
                    child.gameObject.AddComponent<RectTransform>();
                    child = child.gameObject.transform;
                }
                if (type == typeof(Transform) || type == typeof(RectTransform))
                {
                    return child;
                }
                Component created = child.gameObject.AddComponent(type);
                Fill(created);
                return created;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object instance = Activator.CreateInstance(type);
                FillValues(instance);
                return instance;
            }
            return null;
        }

        // A serializable class's own fields: lists, strings, nested classes and placeholder prefabs; other
        // object references stay empty.
        private static void FillValues(object instance)
        {
            foreach (FieldInfo field in SerializedFields(instance.GetType()))
            {
                if (field.GetValue(instance) != null)
                {
                    continue;
                }
                if (field.FieldType == typeof(GameObject) && PrefabComponents.ContainsKey(field.Name))
                {
                    field.SetValue(instance, Prefab(field.Name));
                    continue;
                }
                if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                if (field.FieldType == typeof(string) || field.FieldType.IsArray
                    || (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    || field.FieldType.IsDefined(typeof(SerializableAttribute), false))
                {
                    field.SetValue(instance, Blank(field.FieldType, field.Name, null));
                }
            }
        }

        // The project view holds the substance test controls, the save-or-cancel button, the filter panel
        // (shown by its toolbar button, with a help button of its own), the room's drop zone for products
        // dragged from the tray, and its editors, hidden until their mode (the counter editor with its
        // reflection controls); its room editor is set up by RoomEditor, and its tray, which a button hides
        // and shows, offers a choice of products per editing mode.
        private static void SetUpProjectView(GameObject prefab)
        {
            ProjectView view = prefab.GetComponent<ProjectView>();
            Fill(Child(view, "SubstanceTestControls").gameObject.AddComponent<SubstanceTestControls>());
            Fill(Child(view, "SaveOrCancelButton").gameObject.AddComponent<ProjectSaveOrCancelButton>());
            FilterEditorViewComponent filters = Child(view, "FilterEditorView").gameObject.AddComponent<FilterEditorViewComponent>();
            Fill(filters);
            filters.warmthColorRangeCounters = new[] { new Color(1f, 0.85f, 0.7f), Color.white, new Color(0.8f, 0.9f, 1f) };
            // The slider's ten steps span the ranges the inspector sets.
            filters.controlSlider.maxValue = 10f;
            filters.BrightnessRange = new MinMaxRange { rangeStart = -1f, rangeEnd = 1f };
            filters.WarmthRange = new MinMaxRange { rangeStart = -1f, rangeEnd = 1f };
            filters.ShadowsRange = new MinMaxRange { rangeStart = 0f, rangeEnd = 1f };
            filters.BrightnessRangeCounters = new MinMaxRange { rangeStart = 0.5f, rangeEnd = 1.5f };
            filters.GetComponentInChildren<HelpToggle>().name = "FilterHelpToggle";
            filters.gameObject.SetActive(false);
            MaterialTrayVisibilityHandler trayVisibility = view.MaterialSelector.gameObject.AddComponent<MaterialTrayVisibilityHandler>();
            trayVisibility.TrayTransform = (RectTransform)view.MaterialSelector.transform;
            Fill(trayVisibility);
            foreach (Component editor in new Component[] { view.RoomEditorView, view.CounterEditorView, view.FurnitureEditorView, view.PaintingEditorView })
            {
                editor.gameObject.SetActive(false);
            }
            Child(view, "DropZone").gameObject.AddComponent<DropZone>();
            Fill(Child(view.CounterEditorView, "CounterReflectionControls").gameObject.AddComponent<CounterReflectionControls>());
            // The editors' gesture buttons are the floating icons beside the selected object, in their trackers'
            // icons (the arm's scale button beside the arm), shown and hidden with the selection.
            CounterEditorViewComponent counters = view.CounterEditorView;
            foreach (GestureButton button in new[] { counters.LiftGestureButton, counters.RotateGestureButton, counters.PrimaryScaleGestureButton })
            {
                button.transform.SetParent(counters.FloatingIconsTracker.mainButtonTransform, false);
            }
            counters.SecondaryScaleGestureButton.transform.SetParent(counters.FloatingIconsTracker.subsidiaryButtonTransform, false);
            view.FurnitureEditorView.RotateGestureButton.transform.SetParent(view.FurnitureEditorView.FloatingIconsTracker.mainButtonTransform, false);
            RoomEditor.SetUp(view);
            ExpandableTrayModeControl trayModes = prefab.GetComponentInChildren<ExpandableTrayModeControl>(true);
            foreach (UsageChoiceData choice in TrayChoices)
            {
                trayModes.OrderedChoices.Add(choice);
                trayModes.DefaultsCategories.Add(new ExpandableTrayModeControl.DefaultSetting { label = choice.Label, mode = choice.RequiresMode });
            }
            // The selected choice has its own button; the others one each, hidden while the tray is closed.
            for (int i = 1; i < TrayChoices.Length; i++)
            {
                UsageChoiceControl button = Child(trayModes, "Choice" + i).gameObject.AddComponent<UsageChoiceControl>();
                Fill(button);
                trayModes.ChoiceButtons.Add(button);
            }
        }

        // The room objects' manager: the rug plane is drawn, and its camera carries the colour grading that
        // the photo look previews with.
        private static void SetUpRoomObjectManager(GameObject prefab)
        {
            RoomObjectManager manager = prefab.GetComponent<RoomObjectManager>();
            manager.AreaRugPlanePrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            manager.RoomObjectsCamera.gameObject.AddComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>();
        }

        // A product of the tray: its toggle selects it, and it can be dragged into the room.
        private static void SetUpProductButton(GameObject prefab)
        {
            PersistentListener.Add(prefab.GetComponent<Toggle>(), prefab.GetComponent<ProductSelectionButton>(), "MaterialSelected");
            Fill(prefab.AddComponent<Draggable>());
        }

        // The about view's button sends the crash reports.
        private static void SetUpAboutView(GameObject prefab)
        {
            Transform button = Child(prefab.GetComponent<AboutView>(), "CrashReportButton");
            PersistentListener.Add(button.gameObject.AddComponent<Button>(), button.gameObject.AddComponent<CrashReportButton>(), "ReportCrashesViaEmail");
        }

        // The text prompt's field and accept button call the dialog.
        private static void SetUpTextPrompt(GameObject prefab)
        {
            TextPromptDialog prompt = prefab.GetComponent<TextPromptDialog>();
            PersistentListener.Add(prompt.TextInput, prompt, "TextChanged");
            PersistentListener.Add(prompt.AcceptButton, prompt, "AcceptButtonPressed");
        }

        private static readonly UsageChoiceData[] TrayChoices =
        {
            new UsageChoiceData { Label = "Tiles", RequiresMode = ProjectView.ProjectViewMode.PaintingRoom, Usages = new List<ProductCategory.Category> { ProductCategory.Category.Tile, ProductCategory.Category.Carpet, ProductCategory.Category.Wallpaper } },
            new UsageChoiceData { Label = "Counters", RequiresMode = ProjectView.ProjectViewMode.EditingCounters, Usages = new List<ProductCategory.Category> { ProductCategory.Category.Counter } },
            new UsageChoiceData { Label = "Furniture", RequiresMode = ProjectView.ProjectViewMode.EditingFurniture, Usages = new List<ProductCategory.Category> { ProductCategory.Category.Furniture, ProductCategory.Category.Arearug, ProductCategory.Category.Wallart } },
        };

        /// <summary>
        /// The client-side tile that stands for no material (what clearing a surface applies): one plain tile.
        /// </summary>
        public static ClientSideSurfaceTreatmentDefinition NoMaterialTile()
        {
            return new ClientSideSurfaceTreatmentDefinition
            {
                id = "NoMaterialTile",
                sizes = new List<OpenCVForUnity.Point>(),
                widthMinMaxPercent = new OpenCVForUnity.Point(100, 100),
                heightMinMaxPercent = new OpenCVForUnity.Point(100, 100),
                surfaceVariations = new List<ClientSurfaceTreatmentVariationConfig>
                {
                    new ClientSurfaceTreatmentVariationConfig { sourceTexture = BlankTexture(), textureSizeInCm = new OpenCVForUnity.Size(30, 30), tileSizeInCm = new OpenCVForUnity.Size(30, 30) },
                },
            };
        }

        private static Transform Child(Component owner, string name)
        {
            GameObject child = new GameObject(name);
            if (owner.transform is RectTransform)
            {
                child.AddComponent<RectTransform>();
            }
            child.transform.SetParent(owner.transform, false);
            return child.transform;
        }

        private static Texture2D BlankTexture()
        {
            Texture2D texture = new Texture2D(4, 4);
            texture.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
            texture.Apply();
            return texture;
        }

        // Public fields and [SerializeField] ones, as Unity serializes them, from the class down to its bases.
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        yield return field;
                    }
                }
            }
        }
    }
}
