/*
 * Slides a UI tray out of view while the user drags onto a drop zone, touches an image overlay or
 * edits a room object, brings it back when they finish, and lets a button toggle it by hand. The
 * static event hooks feed AutoHide and AutoShow. Both these and the button set the state and call
 * AnimateVisibility, which cancels any pending tween on this object before it swaps the button
 * sprite and moves the tray.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialTrayVisibilityHandler : MonoBehaviour
{
    public RectTransform TrayTransform;
    public Image ToggleButtonIcon;
    public Sprite ToggleButtonHideSprite;
    public Sprite ToggleButtonShowSprite;

    public enum VisibilityState { Minimized, Maximized, AutoMinimized };
    /// <summary>
    /// AutoMinimized marks a hide caused by an interaction. ToggleVisibility ignores that state, so
    /// the button does nothing until an auto-show sets Maximized again.
    /// </summary>
    protected VisibilityState state = VisibilityState.Maximized;

    void OnEnable()
    {
        DropZone.DragEnter += AutoHide;
        DropZone.DragExit += AutoShow;
        TouchableImageOverlay.OnTouchStart += AutoHide;
        TouchableImageOverlay.OnTouchEnded += AutoShow;
        RoomObjectEditorViewComponent.OnRoomObjectChangeStart.AddListener(AutoHide);
        RoomObjectEditorViewComponent.OnRoomObjectChangeEnd.AddListener(AutoShow);
    }

    /// <summary>
    /// The events are static, so this component must unsubscribe here or it keeps receiving them
    /// while disabled.
    /// </summary>
    void OnDisable()
    {
        DropZone.DragEnter -= AutoHide;
        DropZone.DragExit -= AutoShow;
        TouchableImageOverlay.OnTouchStart -= AutoHide;
        TouchableImageOverlay.OnTouchEnded -= AutoShow;
        RoomObjectEditorViewComponent.OnRoomObjectChangeStart.RemoveListener(AutoHide);
        RoomObjectEditorViewComponent.OnRoomObjectChangeEnd.RemoveListener(AutoShow);
    }

    void AutoHide() {
        HandleVisibilityChangingEvent(false);
    }

    void AutoShow() {
        HandleVisibilityChangingEvent(true);
    }

    public void ToggleVisibility() {
        if (state == VisibilityState.Minimized) {
            state = VisibilityState.Maximized;
            AnimateVisibility(true);
            return;
        }
        if (state == VisibilityState.Maximized) {
            state = VisibilityState.Minimized;
            AnimateVisibility(false);
            return;
        }
    }

    void HandleVisibilityChangingEvent(bool makeVisible) {
        if (makeVisible) {
            state = VisibilityState.Maximized;
            AnimateVisibility(true);
            return;
        }

        // Hiding waits 0.1 s. A show that arrives within that delay cancels the pending call,
        // because AnimateVisibility cancels tweens on this object, so a brief touch does not hide
        // the tray.
        LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, 0.1f, () => {
            state = VisibilityState.AutoMinimized;
            AnimateVisibility(false);
            return;
        });
    }

    void AnimateVisibility(bool visible) {
        LeanTween.cancel(gameObject);
        ToggleButtonIcon.sprite = visible ? ToggleButtonHideSprite : ToggleButtonShowSprite;
        if (visible) {
            LeanTween.move(TrayTransform, Vector2.zero, 0.25f).setEase(LeanTweenType.easeOutQuad);
            return;
        }
        // The shown position is zero, and the hidden one is offset down by the tray's own height.
        // For example, a 300-unit-tall rect moves to y = -300.
        LeanTween.move(TrayTransform, new Vector2(0, -TrayTransform.rect.height), 0.25f).setEase(LeanTweenType.easeOutQuad);
    }
}
