using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defines attributes used by the RoomVisibilityController to display rooms in
/// different ways.
/// </summary>
public class WallVisibiltyFlags
{
    public bool visibleGrid;
    public bool visibleTargets;
    public bool visibleEdges;
    public bool visibleScalingElements;
    public bool visibleSelectedSurface;

    /// <summary>
    /// This is a plain value holder, and each flag is read by ApplyWalls.
    /// </summary>
    public WallVisibiltyFlags(bool visibleGrid, bool visibleTargets, bool visibleEdges, bool visibleScalingElements, bool visibleSelectedSurface)
    {
        this.visibleGrid = visibleGrid;
        this.visibleTargets = visibleTargets;
        this.visibleEdges = visibleEdges;
        this.visibleScalingElements = visibleScalingElements;
        this.visibleSelectedSurface = visibleSelectedSurface;
    }
};

/// <summary>
/// Class for modifying visuals of a Room by configuring the visibility and transparency of
/// scene elements.
/// </summary>
public class RoomVisibilityController {

    /// <summary>
    /// How opaque elements on screen should appear. 0=Fully see-through, 1=fully opaque
    /// </summary>
	public const float TRANSPARENT_ALPHA = 0.6f;

    /// <summary>
    /// Visibility states for furnishings.
    /// </summary>
	public enum ObjectVisibility {
        /// <summary>
        /// fully viewable, not transparent
        /// </summary>
		Opaque,

        /// <summary>
        /// semi-transparent
        /// </summary>
        Transparent,

        /// <summary>
        /// invisible
        /// </summary>
		Hidden
	}

	protected ObjectVisibility furnitureVisibility;

	protected ObjectVisibility counterVisibility;


	protected WallVisibiltyFlags wallVisibility;

    /// <summary>
    /// Returns a newly instantiated RoomVisibilityController with the specified attributes set.
    /// </summary>
    /// <param name="wallVisibility">enables or disables visbility of all edges, snap indicators, grid and transparency of selection circle</param>
    /// <param name="counterVisibility">sets transparency of kitchen counters</param>
    public RoomVisibilityController (WallVisibiltyFlags wallVisibility, ObjectVisibility counterVisibility, ObjectVisibility furnitureVisibility)
	{
		this.wallVisibility = wallVisibility;
		this.counterVisibility = counterVisibility;
		this.furnitureVisibility = furnitureVisibility;
    }

    /// <summary>
    /// Applies visibility settings to a given room.
    /// </summary>
    /// <param name="room">A Room item where visibilty will be applied.</param>
    public void Apply(RoomManager room) {
        if (room == null) {
            Debug.LogWarning("Cannot apply visibility to a null room");
            return;
        }
        ApplyFurniture (room);
        ApplyCounters (room);
        ApplyWalls (room);

    }

    private void ApplyWalls(RoomManager room)
	{
        // While scaling controls are shown, grid and target flags are not applied, so surfaces
        // keep their previous settings.
        if (wallVisibility.visibleScalingElements)
        {
            room.ShowRoomScaleControls();
        }
        else
        {
            room.HideRoomScaleControls();

            foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> entry in room.Surfaces) {
                entry.Value.SetGridVisibility (wallVisibility.visibleGrid);
                entry.Value.SetWidgetVisibility (wallVisibility.visibleTargets);
            }
        }
		// this needs to be handled a bit differently
		room.SetEdgeVisibility (wallVisibility.visibleEdges);

        // Edge and selected-surface settings apply in both branches. This requires
        // ProjectEditor.Instance to exist.
        ProjectEditor.Instance.SelectedSurfaceUI.gameObject.SetActive(wallVisibility.visibleSelectedSurface);

        // Selection feedback is refreshed only when the UI is shown and a painter exists.
        if (wallVisibility.visibleSelectedSurface && ProjectEditor.Instance.RoomPainter != null)
                ProjectEditor.Instance.RoomPainter.UpdateSelectionFeedback();
	}

	private void ApplyFurniture (RoomManager room) {
		switch (furnitureVisibility) {
            // Hidden only deactivates the parent. Each item's transparency is left as it was.
            case ObjectVisibility.Hidden:
                room.FurnitureParent.gameObject.SetActive(false);
                break;
            case ObjectVisibility.Transparent:
				room.FurnitureParent.gameObject.SetActive (true);
				// Only direct children are visited. Children without a RoomObject are skipped.
				for (int i = 0; i < room.FurnitureParent.childCount; ++i) {
					RoomObject furniture = room.FurnitureParent.GetChild (i).GetComponent<RoomObject> ();
					if(furniture != null)
						furniture.SetSemiTransparent (TRANSPARENT_ALPHA);
				}
				break;
			case ObjectVisibility.Opaque:
				room.FurnitureParent.gameObject.SetActive (true);
				for (int i = 0; i < room.FurnitureParent.childCount; ++i) {
					RoomObject furniture = room.FurnitureParent.GetChild (i).GetComponent<RoomObject> ();
					if(furniture != null)
						furniture.SetSemiTransparent (1f);
				}
				break;

		}
    }

	private void ApplyCounters (RoomManager room) {

		switch (counterVisibility) {
            // Hidden deactivates the counters' parent and leaves their transparency unchanged.
            case ObjectVisibility.Hidden:
                room.CountersParent.gameObject.SetActive(false);
                break;
            case ObjectVisibility.Transparent:
				room.CountersParent.gameObject.SetActive (true);
				for (int i = 0; i < room.CountersParent.childCount; ++i) {
					// There is no null check, so every direct child of CountersParent must carry a
					// Counter.
					Counter counter = room.CountersParent.GetChild (i).GetComponent<Counter> ();
					counter.SetSemiTransparent (TRANSPARENT_ALPHA);
				}
				break;
			case ObjectVisibility.Opaque:
				room.CountersParent.gameObject.SetActive (true);
				for (int i = 0; i < room.CountersParent.childCount; ++i) {
					Counter counter = room.CountersParent.GetChild (i).GetComponent<Counter> ();
					counter.SetSemiTransparent (1f);
				}
				break;

		}
    }
}
