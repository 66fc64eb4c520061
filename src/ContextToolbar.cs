/*
 * Hides the toolbar buttons while the user touches or drags in the editor and shows them again
 * when that ends. Both moments are forwarded through the static OnTouchStarted and OnTouchEnded
 * actions. Setup subscribes to the drag, touch and toolbar events and Teardown removes the same
 * handlers, so the two calls need to be paired.
 */
using System;
using UnityEngine;

public class ContextToolbar : MonoBehaviour
{
    public GameObject ToolbarButtons;
    public static Action OnTouchStarted;
    public static Action OnTouchEnded;

    protected void DisplayToolbarButtons(bool value)
    {
        if (ToolbarButtons != null)
        {
            ToolbarButtons.SetActive(value);
        }
    }

    public virtual void Setup()
    {
        DropZone.DragEnter += HandleTouchStart;
        DropZone.DragExit += HandleTouchEnded;

        TouchableImageOverlay.OnTouchStart += HandleTouchStart;
        TouchableImageOverlay.OnTouchEnded += HandleTouchEnded;

		RoomObjectEditorViewComponent.OnTouchStart += HandleTouchStart; 
		RoomObjectEditorViewComponent.OnTouchEnded += HandleTouchEnded;

        ProjectToolbar.OnHideToolbars += HandleTouchStart; 
        ProjectToolbar.OnShowToolbars += HandleTouchEnded;

        // The adjustment runs when UIUtils reports a wide screen; the base version does nothing.
        if (UIUtils.IsWideScreen())
        {
            AdjustForSmallScreen();
        }
    }

    protected virtual void AdjustForSmallScreen()
    { }

    public virtual void Teardown()
    {
        DropZone.DragEnter -= HandleTouchStart;
        DropZone.DragExit -= HandleTouchEnded;

        TouchableImageOverlay.OnTouchStart -= HandleTouchStart;
        TouchableImageOverlay.OnTouchEnded -= HandleTouchEnded;

        RoomObjectEditorViewComponent.OnTouchStart -= HandleTouchStart;
        RoomObjectEditorViewComponent.OnTouchEnded -= HandleTouchEnded;

        ProjectToolbar.OnHideToolbars -= HandleTouchStart;
        ProjectToolbar.OnShowToolbars -= HandleTouchEnded;
    }

    /// <summary>
    /// Hiding waits 0.1 seconds and first cancels any pending delayed hide, so a touch that ends
    /// within that time cancels the hide and leaves the buttons visible.
    /// </summary>
    void HandleTouchStart()
    {
        LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, 0.1f, () =>
             {
                 DisplayToolbarButtons(false);
             });

        if (OnTouchStarted != null)
        {
            OnTouchStarted();
        }
    }

    void HandleTouchEnded()
    {
        LeanTween.cancel(gameObject);
        DisplayToolbarButtons(true);

        if (OnTouchEnded != null)
        {
            OnTouchEnded();
        }
    }
}
