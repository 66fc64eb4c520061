/*
 * A UI graphic that turns TouchScript gestures into virtual pointer-down, drag and up calls for
 * subclasses, and raises static touch-start and touch-end notifications. A one-finger transform
 * gesture gives a down on start, a drag on each move and an up on completion at the last seen
 * position. A tap gives a down immediately followed by an up. Remote-controlled instances attach
 * no gesture handlers. GetPositionInEditor maps screen points to rect coordinates with the origin
 * at the bottom-left corner.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TouchScript;
using TouchScript.Gestures;

/// <summary>
/// Guarantees that the lazy GetComponent lookups in PinchPanel and TapPanel find both gestures.
/// </summary>
[RequireComponent( typeof( ScreenTransformGesture), typeof(TapGesture))]
public class TouchableImageOverlay : MaskableGraphic
{
    public delegate void TouchStarted ();
    public delegate void TouchEnded ();

    private ScreenTransformGesture pinchPanel;

    private TapGesture tapPanel;

    public static TouchStarted OnTouchStart;
    public static TouchEnded OnTouchEnded;

    [Tooltip ("Whether the user directly controls this editor, or not")]
    public bool IsRemoteControlled = false;

    /// <summary>
    /// Gates only the static notifications. Subclass overrides still run when this is false.
    /// </summary>
    public bool ShouldSendTouchEvents = true;

    #region private and protected variables
    /// <summary>
    /// Kept because completion reports the up at the last position seen during the gesture.
    /// </summary>
    private Vector2 LastScreenPositionForGesture;
    private bool InAGesture = false;
    #endregion

    #region public Properties

    public ScreenTransformGesture PinchPanel {
        get {
            if (this.pinchPanel == null) {
                this.pinchPanel = GetComponent<ScreenTransformGesture> ();
            }
            return pinchPanel;
        }
    }
    public TapGesture TapPanel {
        get {
            if (this.tapPanel == null) {
                this.tapPanel = GetComponent<TapGesture> ();
            }
            return tapPanel;
        }
    }
        
    #endregion

    #region Monobehaviour Lifecycle events

    protected override void OnEnable ()
    {
        base.OnEnable ();
        // IsRemoteControlled is read at both enable and disable. Changing it while enabled leaves
        // the attach and detach unmatched.
        if (!IsRemoteControlled) {
            this.PinchPanel.TransformStarted += PinchPanel_TransformStarted;
            this.PinchPanel.Transformed += PinchPanel_Transformed;            
            this.PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;
            this.TapPanel.Tapped += TapPanel_Tapped;
        }
    }

    protected override void OnDisable ()
    {
        base.OnDisable ();
        if (!IsRemoteControlled) {
            this.PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
            this.PinchPanel.Transformed -= PinchPanel_Transformed;            
            this.PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;
            this.TapPanel.Tapped -= TapPanel_Tapped;
        }
    }

    #endregion

    #region Private, protected and internal methods

    protected virtual void ReInit ()
    {
    }

    /// <summary>
    /// Given a position in the screen space, get the position in Image space
    /// </summary>
    /// <returns><c>true</c>, if position in editor was gotten, <c>false</c> otherwise.</returns>
    /// <param name="screenPosition">Screen position.</param>
    /// <param name="localPoint">Local point.</param>
    protected bool GetPositionInEditor (Vector2 screenPosition, out Vector2 localPoint)
    {
        // Overlay canvases need a null camera for the screen-to-local conversion.
        Camera eventCamera = canvas.renderMode ==
            RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle (
                rectTransform, screenPosition, eventCamera, out localPoint
            )) {
            Vector2 dimension = new Vector2 (rectTransform.rect.width, rectTransform.rect.height);
            // The local point is pivot-relative, and adding the pivot offset moves the origin to
            // the bottom-left. For a 200x100 rect with pivot (0.5, 0.5), local (-100, -50) becomes
            // (0, 0) and the center becomes (100, 50).
            Vector2 pivotOffset = new Vector2 (rectTransform.pivot.x * dimension.x, rectTransform.pivot.y * dimension.y);

            // Adjust for Pivot coordinates
            localPoint.x += pivotOffset.x;
            localPoint.y += pivotOffset.y;

            // Make sure within valid bounds
            if (localPoint.x < 0.0f || localPoint.x > dimension.x || localPoint.y < 0.0f || localPoint.y > dimension.y) {
                // On this path localPoint still holds the shifted value even though false is
                // returned.
                return false;
            }

            return true;
        }
        return false;
    }

    protected virtual bool ValidatePointerDown (Vector2 position)
    {
        if (IsRemoteControlled) {
            return false;
        }
        return true;
    }

    public virtual void OnPointerDown (Vector2 position)
    {
        if (OnTouchStart != null && ShouldSendTouchEvents) {
            OnTouchStart ();
        }
    }

    protected virtual bool ValidateDrag (Vector2 position)
    {
        return true;
    }

    public virtual void OnDrag (Vector2 position)
    {
    }

    protected virtual bool ValidatePointerUp (Vector2 position)
    {
        if (IsRemoteControlled) {
            return false;
        }
        return true;
    }

    public virtual void OnPointerUp (Vector2 position)
    {
        // Unlike OnPointerDown, the end notification is also gated by ValidatePointerUp, so a
        // remote-controlled overlay never raises it.
        if (ValidatePointerUp (position) && OnTouchEnded != null && ShouldSendTouchEvents) {
            OnTouchEnded ();
        }
    }

    #endregion

    #region Hookup callbacks

    private void PinchPanel_TransformStarted (object sender, EventArgs e)
    {
        // Gestures that start with several touches are ignored, so pinches produce no pointer
        // calls.
        if (TouchManager.Instance.NumberOfTouches == 1) {
            this.InAGesture = true;
            OnPointerDown (this.PinchPanel.ScreenPosition);
            this.LastScreenPositionForGesture = PinchPanel.ScreenPosition;
        }
    }

    private void PinchPanel_Transformed (object sender, EventArgs e)
    {
        if (InAGesture) {
            // If a second finger joins mid-gesture, drags pause, but completion still ends the
            // gesture.
            if (TouchManager.Instance.NumberOfTouches == 1) {
                OnDrag (this.PinchPanel.ScreenPosition);
                this.LastScreenPositionForGesture = PinchPanel.ScreenPosition;
            }
        }
    }

    private void PinchPanel_TransformCompleted (object sender, EventArgs e)
    {
        if (InAGesture) {
            OnPointerUp (LastScreenPositionForGesture);
            InAGesture = false;
        }
    }

    /// <summary>
    /// A tap sends down and up at the same position, with no drag in between.
    /// </summary>
    private void TapPanel_Tapped (object sender, EventArgs e)
    {
        OnPointerDown (TapPanel.ScreenPosition);
        OnPointerUp (TapPanel.ScreenPosition);
    }
    
    #endregion
}
