/*
 * Drives a two-part button widget. Selected and Deselected swap both buttons' materials and move
 * the inner button between two local offsets. SlideIntoVisiblePosition pulls the widget toward a
 * far-axis anchor until a renderer enters the camera frustum. Size reports the outer button's
 * bounds through a lazily cached renderer.
 */
using UnityEngine;

public class MoveWidget : MonoBehaviour {

	public GameObject InnerButton;
	public GameObject OuterButton;


	public Material InnerSelectedMaterial;
	public Material InnerDeselectedMaterial;

	public Material OuterSelectedMaterial;
	public Material OuterDeselectedMaterial;

	public Transform CenterPointMoveWidgetFarAxis;
	public Renderer VisibilityRenderer;

    protected Renderer outerRenderer;

    public Vector3 InnerPositionSelected = new Vector3(0, -0.1f, 0);
    public Vector3 InnerPositionDeselected = new Vector3(0, -0.3f, 0);

    protected Renderer OuterRenderer 
    {
        get
        {
            // The renderer is cached on first use. If OuterButton has no Renderer, the lookup
            // repeats on each call and Size falls back to Vector3.one.
            if (outerRenderer == null)
        		outerRenderer = OuterButton.GetComponent<Renderer> ();
            return outerRenderer;
        }
    }


	public void Selected() {
		InnerButton.GetComponent<Renderer>().material = InnerSelectedMaterial;
		OuterButton.GetComponent<Renderer>().material = OuterSelectedMaterial;
        InnerButton.transform.localPosition = InnerPositionSelected;
	}

	public void Deselected() {
		InnerButton.GetComponent<Renderer>().material = InnerDeselectedMaterial;
		OuterButton.GetComponent<Renderer>().material = OuterDeselectedMaterial;
        InnerButton.transform.localPosition = InnerPositionDeselected;
	}

	public void SlideIntoVisiblePosition(Camera camera){

		if ( VisibilityRenderer == null ) {
			return;
		}
		Plane[] cameraFrustum = GeometryUtility.CalculateFrustumPlanes (camera);
		Vector3 furthestVisibleWidgetPosition = this.transform.position;
		// Steps in tenths from the starting position toward the anchor, stopping at the first step
		// where VisibilityRenderer's bounds intersect the frustum.
		for (float i = 0.0f; i <= 1.0f; i += 0.1f) {
			this.transform.position = Vector3.Lerp (furthestVisibleWidgetPosition, CenterPointMoveWidgetFarAxis.position, i);
			// check if visible
			if (GeometryUtility.TestPlanesAABB(cameraFrustum, VisibilityRenderer.bounds)) {
				break;
			}
		}
        // Whether or not a visible step was found, the widget ends halfway between the last tried
        // position and the anchor. For example, a stop at 0.2 of the way lands at 0.6 of the way.
        this.transform.position = 0.5f * (this.transform.position + CenterPointMoveWidgetFarAxis.position);
    }

	public bool CheckVisibility() {
		if (InnerButton.GetComponent<Renderer> ().isVisible) {
			return true;
		}

		return false;
	}


	public void PositionWidget(Vector3 newWorldPos) {
		this.transform.position = newWorldPos;
	}

	public Vector3 Size() {
        if (OuterRenderer != null)
        {
            return OuterRenderer.bounds.size;
        }
        else
        {
            return Vector3.one;
        }

	}
}
