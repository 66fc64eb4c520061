using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;



/// <summary>
/// Base script for all objects that can be put in a room
/// </summary>
public class RoomObject : UserMovableObject
{
    /// <summary>
    /// Conversion rate for design units to cm. 
    /// </summary>
    public const float FURNITURE_DESIGN_UNIT_TO_CM = 100;

    /// <summary>
    /// A delegate for a callback indicating failure of loading the furniture.
    /// </summary>
    /// <param name="product">source product that the loaded object was created from</param>
    public delegate void LoadfailureDelegate (Product product);
    /// <summary>
    /// This is static and shared by every RoomObject. It is raised with the product definition when
    /// a load returns no prefab.
    /// </summary>
    public static LoadfailureDelegate OnLoadFailed; //notifies failure of geometry load 


    /// <summary>
    /// reference to child Dummy game object.
    /// </summary>
	public GameObject RoomObjectDummy;

    /// <summary>
    /// controller that handles pivots and static content
    /// </summary>
    protected BaseGeometryController geometryController;

	/// <summary>
	/// Content load state (unloaded, loading, loaded)
	/// </summary>
	public enum ContentState
	{
		Unloaded,
		Loading,
		Loaded
	}

	protected ContentState loadState;

	/// <summary>
	/// Content load state (unloaded, loading, loaded)
	/// </summary>
	public ContentState LoadState {
		get { return loadState; }
		protected set { loadState = value; }
	}

    private RoomObjectSelection currentRoomObjectSelection;

    /// <summary>
    /// Current RoomObjectSelection.
    /// When Set, will cause loading of furniture  
    /// </summary>
    public virtual RoomObjectSelection CurrentRoomObjectSelection
    {
        set
        {
            // An Equals-equal selection keeps the current load state, so setting it again does not
            // reload. Setting null clears the selection without loading.
            if (currentRoomObjectSelection == null || (currentRoomObjectSelection != null && !currentRoomObjectSelection.Equals(value)))
            {
                currentRoomObjectSelection = value;
                LoadState = ContentState.Unloaded;
            }

            // Loading starts only from Unloaded. This includes the state left by a failed load, so
            // setting the same selection again retries.
            if (LoadState == ContentState.Unloaded && currentRoomObjectSelection != null)
                LoadContents();
        }
        get
        {
            return currentRoomObjectSelection;
        }
    }

    /// <summary>
    /// gets the AvailableSurfaceList associated with this object. The available surfaces is retrieved from products constraint property.
    /// </summary>
    internal override List<string> GetSurfaceConstraints()
    {
        // Requires a selection whose Product has a SurfaceConstraint.
        return currentRoomObjectSelection.Product.SurfaceConstraint.SurfaceAffiliations;
    }

	public string Id;

    private RoomObjectSelection LoadedRoomObjectSelection;

	public override bool Selected {
		set {
			base.Selected = value;
			shaderGlow selector = GetComponent<shaderGlow> ();
			if (selector != null) {
				if (value)
					selector.lightOn ();
				else {
					selector.lightOff ();
				}
			}

		}
	}

    /// <summary>
    /// Gets the room object item, the message type that defines the placement of
    /// a room object inside a room.
    /// </summary>
    public virtual RoomObjectItem RoomObjectItem
    {
        get
        {
            RoomObjectItem item = new RoomObjectItem();

            item.Id = Id;
            item.RoomObjectSelection = CurrentRoomObjectSelection;
            item.Transform = new TransformItem().Apply(transform);

            return item;
        }
    }

    /// <summary>
    /// Loads the contents of the GameObject.
    /// </summary>
    protected virtual void LoadContents()
    {
        // Records which selection this load was started for. The content callback reads its
        // category from this.
        LoadedRoomObjectSelection = CurrentRoomObjectSelection;
        LoadState = ContentState.Loading;

		// Converts centimetres to design units: 200×80×90 cm becomes 2×0.8×0.9. The placeholder is
		// raised by half its height, 0.45 here.
		Vector3 size = CurrentRoomObjectSelection.GeometryDefinition.BoundsInCm.ToVector3 ()/FURNITURE_DESIGN_UNIT_TO_CM;

        RoomObjectDummy.transform.localPosition = new Vector3(0f, size.y/2f, 0f);
        RoomObjectDummy.transform.localScale = size;

        GeometryDefinition geometry = CurrentRoomObjectSelection.GeometryDefinition;
        // The callback may run later. LoadState stays Loading until it does.
        geometry.LoadPrefab(HandleContentLoaded);
    }


    /// <summary>
    /// Handles content just loaded.
    /// Instantiate prefab and add to RoomObjectDummy
    /// </summary>
    /// <param name="prefab">prefab containing room object content</param>
    /// <param name="source">reference to AssetBundle that came with contents.</param>
    private void HandleContentLoaded (GameObject prefab, AssetBundle source) {

        // Resetting to Unloaded lets a later assignment of the selection try again.
        if (prefab == null) {
            Debug.LogError("No prefab available from geometry for product: " + CurrentRoomObjectSelection.Product.FriendlyName);
            LoadState = ContentState.Unloaded;
            if (OnLoadFailed != null) {
                OnLoadFailed(CurrentRoomObjectSelection.RoomObjectDefinition());
            }
            return;
        }

        // Unity's == treats a destroyed object as null, so a callback that arrives after
        // destruction is dropped.
        if (this==null) {
            Debug.LogWarning ("RoomObject has been destroyed. Ignoring content loaded callback");
            return;
        }

		GameObject content = GameObject.Instantiate (prefab, gameObject.transform);
        content.transform.localScale = Vector3.one;

        // At 100 units per cm, 0.01 is a 1 cm lift above the object's origin.
        content.transform.localPosition = new Vector3(0f, 0.01f, 0f);

        content.transform.localRotation = Quaternion.identity;
        // Wall art content is turned half a turn about its up axis.
        if (LoadedRoomObjectSelection.Product.Category == "wallart")
        {
            content.transform.Rotate(content.transform.up,180.0f);
        }

		// The placeholder box is hidden once real content exists.
		RoomObjectDummy.GetComponent<MeshRenderer> ().enabled = false;

		content.layer = this.gameObject.layer;
		// Passing true includes inactive children, so every part ends up on this object's layer.
		Transform[] children = content.GetComponentsInChildren<Transform> (true);
		foreach (var child in children) 
		{
			child.gameObject.layer = this.gameObject.layer;
		}

        AddStayVisibleMarkers();

        // Init must run before OnRotationChanged so the controller has its selection when it
        // receives the current yaw.
        geometryController = AttachGeometryControllerForGeometryType(content);
        if (geometryController != null)
        {
            // there's a separate controller to handle the static model and the pivot angle
            geometryController.Init(CurrentRoomObjectSelection, source, 0f);
            OnRotationChanged();
        }

        // Re-applies the last alpha, since the newly instantiated materials start with the
        // prefab's own values.
        SetSemiTransparent(savedAlpha);

        LoadState = ContentState.Loaded;
	}

	/// <summary>
	/// very crude way of applying "set transparent" to all materials in all renderers in the object, incl children
	/// </summary>
	/// <param name="alpha"></param>
	public override void SetSemiTransparent (float alpha)
	{
        bool set_handled = false;
        // The geometry controller gets the first chance. The per-material path runs only if it
        // declines.
        if (geometryController != null)
        {
            set_handled = geometryController.HandleTransparencyRequest(alpha);
        }

        if (!set_handled)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();

            foreach (var renderer in renderers)
            {

                // The placeholder's material is never made transparent.
                if (renderer.gameObject == RoomObjectDummy)
                { // skip the dummy

                    continue;
                }
                foreach (var material in renderer.materials)
                {
                    material.SetSemiTransparent(alpha);
                }
            }
            // savedAlpha is updated only on this path, so an alpha handled by the controller is
            // not re-applied after the next load.
            savedAlpha = alpha;
        }
	}

    private float savedAlpha = 1.0f;

    private FurnitureEditorViewComponent FurnitureEditorViewComponent;
    protected override void SetFloatingIconsActive(bool Value)
    {

        // The scene search repeats on each call until the component is found.
        if (!FurnitureEditorViewComponent)
        {
            FurnitureEditorViewComponent = FindObjectOfType<FurnitureEditorViewComponent>();
        }

        if (FurnitureEditorViewComponent)
        {
            FurnitureEditorViewComponent.FloatingIconsTracker.transform.gameObject.SetActive(Value);
        }
    }

    protected override void OnRotationChanged()
    {
        if (geometryController != null)
        {
            // eulerAngles gives yaw in the range 0 to 360.
            float degree = transform.localRotation.eulerAngles.y;
            geometryController.OnRotationChanged(degree);
        }
    }



    /// <summary>
    /// Attachs a controller for particular geometry sources that have special geometry needs: 
    /// 1) Paperdolls: They use prefabs unique to the user. This prefabs define the content with its bundle dependency. This requires updating 
    /// Material colors dynamically
    /// 2) Planes: area rugs.
    /// </summary>
    /// <param name="geometry">Geometry.</param>
    private BaseGeometryController AttachGeometryControllerForGeometryType(GameObject geometry)
    {

        GeometryDefinition geo = CurrentRoomObjectSelection.GeometryDefinition;
        if (geo == null)
            return null;
        // Lower-casing makes the source match case-insensitive. Any other source gets no
        // controller.
        string source = geo.GeometrySource.ToLower();
        if (source.Equals("assetbundle_pd"))
        {
            PaperDollController controller = geometry.AddComponent<PaperDollController>();
            return controller;
        } else
        if (source == "plane")
        {
            AreaRugController controller = geometry.AddComponent<AreaRugController>();
            return controller;
        }

        return null;
    }

}
