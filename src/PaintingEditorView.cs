/*
 * Switches the shared room's visibility settings as the camera zoom changes while the painting
 * editor is enabled: at zoom 1 objects are transparent, otherwise they are hidden. The toolbar is
 * set up and torn down with the component, and zoom changes arrive through the Zoomable's
 * OnZoomChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaintingEditorView : ViewComponent
{
    public PaintingToolbar PaintingToolbar;

    /// <summary>
    /// True while the hidden, zoomed-in settings are applied, so repeated zoom changes away from 1
    /// do not build a new controller each time.
    /// </summary>
    private bool zoomedInVisibilityShowing;

    void OnEnable()
    {
        PaintingToolbar.Setup();

        zoomedInVisibilityShowing = false;
        AttemptShowIntroDialog();

        // Applied once for the current zoom before subscribing, because the event reports only
        // later changes.
        SetRoomVisibility(Singleton<ProjectEditor>.Instance.Zoomable.CurrentZoom);
        Singleton<ProjectEditor>.Instance.Zoomable.OnZoomChanged += SetRoomVisibility;
    }

    void OnDisable()
    {
        // Skips the unsubscribe when the ProjectEditor singleton is already gone.
        if (Singleton<ProjectEditor>.Instance != null)
        {
            Singleton<ProjectEditor>.Instance.Zoomable.OnZoomChanged -= SetRoomVisibility;
        }
        
        PaintingToolbar.Teardown();
    }

    void SetRoomVisibility(float zoom)
    {    
        if (Singleton<ProjectEditor>.Instance.SharedRoomInstance != null)
        {
            // Approximately treats any zoom within float tolerance of 1 as unzoomed; leaving this
            // state clears the flag, so the next zoom-in applies the hidden settings again.
            if (Mathf.Approximately(1f, zoom))
            {
                RoomVisibilityController visibilityController = 
                    new RoomVisibilityController(new WallVisibiltyFlags(false, false, false, false, true),
                                                 RoomVisibilityController.ObjectVisibility.Transparent,
                                                 RoomVisibilityController.ObjectVisibility.Transparent);
                
                Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = visibilityController;
                zoomedInVisibilityShowing = false;
            }
            else if (!zoomedInVisibilityShowing)
            {
                RoomVisibilityController zoomedInVisibilityController = 
                    new RoomVisibilityController(new WallVisibiltyFlags(false, false, false, false, true),
                                                 RoomVisibilityController.ObjectVisibility.Hidden,
                                                 RoomVisibilityController.ObjectVisibility.Hidden);
                
                Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = zoomedInVisibilityController;
                zoomedInVisibilityShowing = true;
            }
        }
    }
}
