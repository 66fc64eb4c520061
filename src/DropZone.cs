/*
 * Reacts to Draggable ghosts entering, leaving and dropping on this area, and raises the static
 * DragEnter and DragExit events. When a furniture, counter, wallart or arearug product enters, a
 * room object is added at once and moved on each drag step through the Draggable's Dragged event;
 * leaving removes it again through undo. Dropping a tile or carpet product switches the painting
 * toolbar to apply mode, selects the material and finishes the drawing board's stroke at the drop
 * point. ProductSelectionButtonBeingDragged is set only in OnPointerEnter, so drop handling for
 * placed objects relies on an earlier enter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using IO.Swagger.Model;

public class DropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	internal static event System.Action DragEnter;
	internal static event System.Action DragExit;

	ProductSelectionButton ProductSelectionButtonBeingDragged; // only for objects that are placed in the room

	public void OnDrop(PointerEventData eventData)
	{
		Draggable Draggable = eventData.pointerDrag.GetComponent<Draggable>();
		if (!Draggable) { return; }
		GameObject Data = Draggable.Data;
		if (!Data) { return; }

		// A drop also counts as leaving, so DragExit fires when the item lands.
		OnDragExit();

		ProductSelectionButton button = Data.GetComponent<ProductSelectionButton>();

		if (button)
		{
			string category = button.AssignedProductSelection.Product.Category;
			if (category == "tile" || category == "carpet")
			{
				ProjectEditor.Instance.RoomPainter.CurrentlySelectedSurfaceRenderFragmentPainter = null;

				((PaintingEditorView)button.MaterialTray.ProjectView.PaintingEditorView).PaintingToolbar.ApplyToolToggle.isOn = true;

				// Selects the material only when its toggle is off, so an already chosen material
				// is not selected again.
				if (!button.Toggle.isOn)
				{
					button.MaterialSelected(true);
				}

				((DrawingBoardTool)ProjectEditor.Instance.DrawingBoard).SimulatePointerUp(eventData.position);
			}

			// A still-visible ghost means a wall art object that never moved, so the new object is
			// removed; otherwise the move is completed and recorded for undo.
			if (ProductSelectionButtonBeingDragged)
			{
				// delete new object if dropped on material
				if (Draggable.Ghost.activeSelf)
				{
					DeleteRecentlyAddedObject();
				}
				else
				{
					ProjectEditor.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.HandleMoveComplete();
					ProjectEditor.Instance.CurrentRoomObjectManager.PushUndoableCommand();
				}

				// Unsubscribes so later drags of the same item no longer move this object.
				Draggable.Dragged -= Draggable_Dragged;
				ProductSelectionButtonBeingDragged = null;
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!eventData.pointerDrag) { return; }
		Draggable Draggable = eventData.pointerDrag.GetComponent<Draggable>();
		if (!Draggable) { return; }
		GameObject Data = Draggable.Data;
		if (!Data) { return; }

		OnDragEnter();

		ProductSelectionButton button = Data.GetComponent<ProductSelectionButton>();
		string category = button ? button.AssignedProductSelection.Product.Category : null;
		// Only these four categories become room objects; any other product leaves the field null.
		ProductSelectionButtonBeingDragged = button &&
			(category == "furniture" || category == "counter" || category == "wallart" || category == "arearug") ? button : null;

		if (ProductSelectionButtonBeingDragged)
		{
			// don't add the new object if dragged to material (so drag and drop acts like highlight/didSelect)
			RoomObjectManager roomObjectManager = ProjectEditor.Instance.CurrentRoomObjectManager;

			// deselect current object
			roomObjectManager.CurrentlySelectedRoomObject = null;

			// add new object
			roomObjectManager.AddRoomObjectAndHighlight(ProductSelectionButtonBeingDragged.AssignedProductSelection as RoomObjectSelection, null);

			// Runs only when adding the object left it selected.
			if (roomObjectManager.CurrentlySelectedRoomObject != null)
			{
				// push move start
				roomObjectManager.PushUndoableCommand();
				roomObjectManager.CurrentlySelectedRoomObject.HandleMoveStart(Vector3.zero, null);
			}

			// don't show ghost
			if (Draggable.Ghost)
			{
				// Wall art hides its new room object and keeps the ghost until the object's first
				// move, which then hides the ghost; other categories hide the ghost at once.
				if (category == "wallart")
				{
					if (roomObjectManager.CurrentlySelectedRoomObject != null)
					{
						roomObjectManager.CurrentlySelectedRoomObject.MovedFirstTime += () => { Draggable.Ghost.SetActive(false); };
						roomObjectManager.CurrentlySelectedRoomObject.gameObject.SetActive(false);
					}
				}
				else
				{
					Draggable.Ghost.SetActive(false);
				}
			}

			// From here each Draggable.OnDrag step calls Draggable_Dragged until exit or drop
			// unsubscribes.
			Draggable.Dragged += Draggable_Dragged;
		}
	}

	static void OnDragEnter()
	{
		if (DragEnter != null)
		{
			DragEnter();
		}
	}

	static void OnDragExit()
	{
		if (DragExit != null)
		{
			DragExit();
		}
	}

	void Draggable_Dragged()
	{
		if (ProductSelectionButtonBeingDragged)
		{
			// this sync just moves any actual new objects to their new position, no commands are added
			RoomObjectManager roomObjectManager = ProjectEditor.Instance.CurrentRoomObjectManager;
			roomObjectManager.HandleRoomObjectMoveRequest(roomObjectManager.CurrentlySelectedRoomObject);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!eventData.pointerDrag) { return; }
		Draggable Draggable = eventData.pointerDrag.GetComponent<Draggable>();
		if (!Draggable) { return; }
		GameObject Data = Draggable.Data;
		if (!Data) { return; }

		OnDragExit();

		if (ProductSelectionButtonBeingDragged)
		{
			// delete new object if dragged on material
			DeleteRecentlyAddedObject();
			ProductSelectionButtonBeingDragged = null;
		}

		// The ghost is shown again on leaving, whether or not an object was added.
		Draggable.Ghost.SetActive(true);
		Draggable.Dragged -= Draggable_Dragged;
	}

	static void DeleteRecentlyAddedObject()
	{
		// Undo runs only while a room object is selected; the selection is cleared in either case.
		if (ProjectEditor.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject)
		{
			ProjectEditor.Instance.UndoManager.Undo();
		}
		ProjectEditor.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
	}
}
