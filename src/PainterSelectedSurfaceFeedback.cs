/*
 * Outlines the currently selected room surface on a UI graphic. SelectedSurfaceChanged takes the
 * surface's polygon from the shared room's extractor, scales its points to this rect's size and
 * hands them to Outline. A newly selected surface flashes from FlashColor to SelectedColor over
 * FlashTime seconds, while reselecting the same surface just sets SelectedColor. No room, a NONE
 * type, or fewer than three points hides the outline.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityStandardAssets.CrossPlatformInput;

using OpenCVForUnity;

using CYRIRAUtility;

public class PainterSelectedSurfaceFeedback : MaskableGraphic
{
    public PolyEditorUIPolyLine Outline;
    public Color FlashColor;
    public Color SelectedColor;

    /// <summary>
    /// Compared with the new type to decide whether to flash.
    /// </summary>
    protected SurfaceManager.SurfaceType selectedSurface = SurfaceManager.SurfaceType.NONE;
    public float FlashTime=1;
    
	public void SelectedSurfaceChanged(SurfaceManager.SurfaceType type)
    {
        SurfaceManager.SurfaceType oldSurface = selectedSurface;

        selectedSurface = type;

        RoomManager room = ProjectEditor.Instance.SharedRoomInstance;

        // Stops any running flash so an older tween cannot keep overwriting the outline color.
        LeanTween.cancel(this.gameObject);

        if (room == null || type == SurfaceManager.SurfaceType.NONE)
        {
            ReInit(null);
            return;
        }

        SurfacePolyExtractor polyExtractor = room.GetPolyExtractor();
        // ReInit treats these points as fractions of the rect, e.g. (0.5, 0.25) in a 400 by 200
        // rect becomes (200, 50).
        List<Point> pts = polyExtractor.PolyForSurface(type, false, true);

        if (pts.Count<3)
        {
            ReInit(null);
            return;
        }

        ReInit(pts);

        if (oldSurface != selectedSurface)
        {

            Outline.LineColor = FlashColor;
            LeanTween.value(this.gameObject, FlashColor, SelectedColor, FlashTime).setOnUpdateColor((Color c) => 
            {
                UpdateColor(c);
            });
        }
        else
        {
            Outline.LineColor = SelectedColor;
        }
    }

    private void UpdateColor(Color c)
    {
        // Unity's == reports a destroyed object as null, so a tween update arriving after
        // destruction is ignored.
        if (this==null)
        {
            return;
        }

        Outline.LineColor = c;
    }

    private void ReInit(List<Point> pts)
    {
        if (pts == null)
        {
            Outline.gameObject.SetActive(false);
            return;
        }

        float w = rectTransform.rect.width;
        float h = rectTransform.rect.height;

        if (pts.Count<3)
        {
            Outline.gameObject.SetActive(false);
            return;
        }

        foreach (Point p in pts )
        {
            // Point must be a reference type for this to compile, so the scaling changes the
            // list's points in place.
            p.x *= w;
            p.y *= h;
        }
        
        Outline.gameObject.SetActive(true);
        // Reset with the rect size comes before the points are assigned.
        Outline.Reset(w, h);
        Outline.CVPoints = pts;
    }
}
