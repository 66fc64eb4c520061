using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Provides methods for zooming and panning a RectTransform,
/// that must be a full-screen RectTransform to provide the
/// concept of panning and zooming to a "full screen" display area.
/// </summary>
public class PanZoomable : MonoBehaviour {

  public delegate void ZoomChanged(float zoom);
  public ZoomChanged OnZoomChanged;

  /// <summary>
  /// 1 means the size captured as InitialSize. DeltaZoom never goes below 1.
  /// </summary>
  private float currentZoom = 1f;
  public float CurrentZoom {
    get {
      return currentZoom;
    }
    set {
      currentZoom = value;
      if (OnZoomChanged != null) {
        OnZoomChanged.Invoke(currentZoom);
      }
    }
  }

  protected Canvas myCanvas;

  protected float zoomMarginX = 40f;
  protected float zoomMarginY = 60f;

  private Vector2 InitialSize = Vector2.zero;

  public void DeltaZoom(float zoomDelta) {
    float destinationZoom = CurrentZoom * zoomDelta;
    // Zooming out stops at 1. For example, 1.2 times a pinch of 0.5 gives 0.6, which is raised to
    // 1.
    destinationZoom = destinationZoom < 1.0f ? 1.0f : destinationZoom;
    ZoomTo(destinationZoom);
  }

  public void DeltaPosition(Vector3 positionDelta) {
    RectTransform myRect = (this.transform as RectTransform);
    // A zero-size rect is skipped until layout has given it a size.
    if (Mathf.Approximately(myRect.rect.width, 0) || Mathf.Approximately(myRect.rect.height, 0)) {
      return;
    };

    PanTo(new Vector2(myRect.anchoredPosition3D.x + positionDelta.x, myRect.anchoredPosition3D.y + positionDelta.y));
  }

  protected void ZoomTo(float destinationZoom) {
    RectTransform myRect = (this.transform as RectTransform);
    if (Mathf.Approximately(myRect.rect.width, 0) || Mathf.Approximately(myRect.rect.height, 0)) {
      return;
    };

    // Captured once, on the first zoom with a non-zero rect. All later zooms scale that size, and
    // later layout changes do not update it.
    if (InitialSize.Equals(Vector2.zero)) {
      InitialSize = myRect.rect.size;
    }

    float nextWidth = InitialSize.x * destinationZoom;
    float nextHeight = InitialSize.y * destinationZoom;

    // For a stretched full-screen rect, sizeDelta is the growth past the anchors. A 1000x800 rect
    // at zoom 1.5 gives (500, 400).
    myRect.sizeDelta = new Vector2(nextWidth - InitialSize.x, nextHeight - InitialSize.y);

    CurrentZoom = destinationZoom;

    // Re-clamps the position, since the pan bounds depend on the new sizeDelta.
    PanTo(new Vector2(myRect.anchoredPosition3D.x, myRect.anchoredPosition3D.y));

  }

  // Change the a position of the center of the zoom rect.
  public void PanTo(Vector2 location) {
    RectTransform myRect = (this.transform as RectTransform);
    if (Mathf.Approximately(myRect.rect.width, 0) || Mathf.Approximately(myRect.rect.height, 0)) {
      return;
    };

    // Determine constraints based on the zoom increase.
    float maxX = Mathf.Abs(myRect.sizeDelta.x) * myRect.pivot.x + zoomMarginX;
    float minX = -Mathf.Abs(myRect.sizeDelta.x) * (1 - myRect.pivot.x) - zoomMarginX;
    float maxY = Mathf.Abs(myRect.sizeDelta.y) * myRect.pivot.y + zoomMarginY;
    float minY = -Mathf.Abs(myRect.sizeDelta.y) * (1 - myRect.pivot.y) - zoomMarginY;

    // Constrain the desired movement.
    float nextX = location.x;
    float nextY = location.y;

    if (nextX > maxX) {
      nextX = maxX;
    } else if (nextX < minX) {
      nextX = minX;
    }

    if (nextY > maxY) {
      nextY = maxY;
    } else if (nextY < minY) {
      nextY = minY;
    }

    myRect.anchoredPosition3D = new Vector3(nextX, nextY, myRect.anchoredPosition3D.z);
  }

  public void ResetZoom() {
    ZoomTo(1f);

    PanTo(Vector2.zero);

    RectTransform myRect = (this.transform as RectTransform);
    // The pivot is restored to the centre after the zoom and pan reset.
    myRect.pivot = new Vector2(0.5f, 0.5f);
  }

  public void PanHorizontally(float destiniationX) {
    RectTransform myRect = (this.transform as RectTransform);
    if (Mathf.Approximately(myRect.rect.width, 0) || Mathf.Approximately(myRect.rect.height, 0)) {
      return;
    };
    // The X argument is negated here, unlike PanVertically.
    PanTo(new Vector2(-destiniationX, myRect.anchoredPosition3D.y));
  }

  public void PanVertically(float destinationY) {
    RectTransform myRect = (this.transform as RectTransform);
    if (Mathf.Approximately(myRect.rect.width, 0) || Mathf.Approximately(myRect.rect.height, 0)) {
      return;
    };
    PanTo(new Vector2(myRect.anchoredPosition3D.x, destinationY));
  }

  public void PivotToScreenPoint(Vector2 screenPosition) {
    RectTransform myRect = (this.transform as RectTransform);

    Vector2 localPoint;
    // Screen-space overlay canvases need a null camera for this conversion.
    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(myRect, screenPosition,
                                                                MyCanvas.renderMode == RenderMode.ScreenSpaceOverlay ?
      null : MyCanvas.worldCamera, out localPoint)) {
      // We need to adjust the point to account for the pivot point's location.
      // The pivot effects where the (0,0) point is on the rect, meaning the point
      // we just got.
      // To get back to where the pivot started as (0,0), we add a localized offset
      // by transforming the pivot to pixels (it's a normalized mapping to the size of the
      // element, whereas the point we just got is in whatever range the elements width and height are)
      Vector2 originalSize = new Vector2(myRect.rect.width, myRect.rect.height);
      Vector2 pivotOffset = new Vector2(myRect.pivot.x * originalSize.x, myRect.pivot.y * originalSize.y);
      localPoint.x += pivotOffset.x;
      localPoint.y += pivotOffset.y;

      // The pivot becomes the touched point as a fraction of the rect. For example, 300 px into a
      // 1200 px wide rect gives 0.25.
      myRect.pivot = new Vector2(localPoint.x / myRect.rect.width, localPoint.y / myRect.rect.height);
    }

    PanTo(new Vector2(myRect.anchoredPosition3D.x, myRect.anchoredPosition3D.y));
  }

  protected Canvas MyCanvas {
    get {
      // Looked up once and cached.
      if (myCanvas == null) {
        myCanvas = GetComponentInParent<Canvas>();
      }
      return myCanvas;
    }
  }
} // public class PanZoomable
