/*
 * Lets a list item either be dragged out as a ghost copy or pass the gesture to its enclosing
 * ScrollRect, depending on the first drag movement. OnInitializePotentialDrag records the press
 * position, OnBeginDrag chooses ghost or scroll, OnDrag moves the ghost and raises Dragged, and
 * OnEndDrag destroys the ghost and re-enables the Toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class Draggable : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IInitializePotentialDragHandler
{
	public GameObject GhostSource;
	internal GameObject Ghost { get; private set; }

	private ScrollRect ScrollRect;
	private Toggle Toggle;
	private Vector2 Offset;

	private Vector2 InitialDragPosition;
	internal event System.Action Dragged;

	void Start()
	{
		Toggle = GetComponent<Toggle>();
		ScrollRect = GetComponentInParent<ScrollRect>();
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		if (ScrollRect)
		{
			ScrollRect.OnInitializePotentialDrag(eventData);
		}

		InitialDragPosition = eventData.position;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Drops listeners left from the previous drag, so subscribers must attach after the drag
		// begins.
		Dragged = null;
		Toggle.enabled = false;
		// A mostly vertical first movement starts a ghost drag; a mostly horizontal one goes to
		// the ScrollRect.
		if (Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x))
		{
			Ghost = Instantiate(GhostSource, ScrollRect ? ScrollRect.transform : transform);
			// Keeps the ghost at the same offset from the pointer as at the initial press.
			Offset = InitialDragPosition - (Vector2)Ghost.transform.position;
			CanvasGroup canvasGroup = Ghost.GetComponent<CanvasGroup>();
			if (!canvasGroup)
			{
				canvasGroup = Ghost.AddComponent<CanvasGroup>();
			}
			canvasGroup.blocksRaycasts = false;
			Data = gameObject;
		}
		else if (ScrollRect)
		{
			ScrollRect.OnBeginDrag(eventData);
		}
	}

	internal GameObject Data;

	public void OnDrag(PointerEventData eventData)
	{
		if (Ghost)
		{
			Ghost.transform.position = eventData.position - Offset;
			if(Dragged!=null)
			{
				Dragged();
			}
		}
		else if (ScrollRect)
		{
			ScrollRect.OnDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		Toggle.enabled = true;
		if (Ghost)
		{
			Destroy(Ghost);
		}
		else if (ScrollRect)
		{
			ScrollRect.OnEndDrag(eventData);
		}
	}
}
