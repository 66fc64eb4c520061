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
                for (Transform t = owner.transform.parent; t != null; t = t.parent)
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

        // The project view holds the substance test controls, the save-or-cancel button and its editors, hidden until their mode;
        // its quad editor's image keeps its aspect, and its tray offers a choice of products per editing
        // mode, with a button for each choice.
        private static void SetUpProjectView(GameObject prefab)
        {
            ProjectView view = prefab.GetComponent<ProjectView>();
            Fill(Child(view, "SubstanceTestControls").gameObject.AddComponent<SubstanceTestControls>());
            Fill(Child(view, "SaveOrCancelButton").gameObject.AddComponent<ProjectSaveOrCancelButton>());
            foreach (Component editor in new Component[] { view.RoomEditorView, view.CounterEditorView, view.FurnitureEditorView, view.PaintingEditorView })
            {
                editor.gameObject.SetActive(false);
            }
            ImageQuadEditor quadEditor = prefab.GetComponentInChildren<ImageQuadEditor>(true);
            quadEditor.RoomImage.gameObject.AddComponent<RawImageAspectRatioFitter>();
            ExpandableTrayModeControl trayModes = prefab.GetComponentInChildren<ExpandableTrayModeControl>(true);
            foreach (UsageChoiceData choice in TrayChoices)
            {
                trayModes.OrderedChoices.Add(choice);
                trayModes.DefaultsCategories.Add(new ExpandableTrayModeControl.DefaultSetting { label = choice.Label, mode = choice.RequiresMode });
                UsageChoiceControl button = Child(trayModes, choice.Label + "Choice").gameObject.AddComponent<UsageChoiceControl>();
                Fill(button);
                trayModes.ChoiceButtons.Add(button);
            }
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
