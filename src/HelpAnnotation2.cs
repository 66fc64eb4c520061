/*
 * Shows a help annotation panel while help mode is on and draws a two-point leader line from the
 * panel back to the center of the element it annotates. Help.OnHelpShowingChanged drives
 * everything: showing sets the panel's localized term from a content provider, moves the panel
 * under the overlay panel and recomputes the line; hiding deactivates the panel and moves it back
 * under its original parent. The original parent's RectTransform is cached on first read, which
 * happens in Awake before any reparenting, so later reads still return the annotated element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using I2.Loc;

/// <summary>
/// Awake and OnDestroy also run in the editor, so the Help event subscription is made and removed
/// there too.
/// </summary>
[ExecuteInEditMode]
public class HelpAnnotation2 : MonoBehaviour
{
	public int PageIndex;
	public string AnnotationId;
	/// <summary>
	/// Fraction of the panel-to-target distance the line covers; 1 reaches the target center, 0.5
	/// stops halfway.
	/// </summary>
	public float LineLengthPercentage = 1.0f;
	public MonoBehaviour helpProviderObject;

	protected IHelpAnnotationContentProvider helpProvider = null;
	/// <summary>
	/// Resolved lazily by casting helpProviderObject; stays null when the assigned component does
	/// not implement IHelpAnnotationContentProvider, which ShowHelpPanel reports as an error.
	/// </summary>
	protected IHelpAnnotationContentProvider HelpProvider
	{
		get
		{
			if (helpProvider == null && helpProviderObject != null) {
				helpProvider = helpProviderObject as IHelpAnnotationContentProvider;
			}
			return helpProvider;
		}
	}

    GameObject _HelpAnnotationPanel;
    private GameObject HelpAnnotationPanel
    {
        get
        {
            return gameObject;
        }
    }
    UILineRenderer _UILineRenderer;
    private UILineRenderer UILineRenderer
    {
        get
        {
            if (_UILineRenderer == null){
                // Includes inactive children, so the line renderer is found even while the panel
                // is hidden.
                _UILineRenderer = GetComponentInChildren(typeof(UILineRenderer), true) as UILineRenderer;
            }
            return _UILineRenderer;
        }
    }

    RectTransform _HelpAnnotationPanelRT;
    private RectTransform HelpAnnotationPanelRT
    {
        get
        {
            if(_HelpAnnotationPanelRT == null){
                _HelpAnnotationPanelRT = HelpAnnotationPanel.GetComponent<RectTransform>();
            }
            return _HelpAnnotationPanelRT;
        }
    }
    RectTransform _HelpAnnotationParentRT;
    private RectTransform HelpAnnotationParentRT
    {
        get
        {
            if(_HelpAnnotationParentRT == null){
                _HelpAnnotationParentRT = transform.parent.GetComponent<RectTransform>();
            }
            return _HelpAnnotationParentRT;
        }
    }
    RectTransform _UILineRendererRT;
    private RectTransform UILineRendererRT
    {
        get
        {
            if(_UILineRendererRT == null){
                _UILineRendererRT = UILineRenderer.GetComponent<RectTransform>();
            }
            return _UILineRendererRT;
        }
    }
    Text _HelpText;
    private Text HelpText
    {
        get
        {
            if (_HelpText == null)
            {
                _HelpText = GetComponentInChildren<Text>();
            }
            return _HelpText;
        }
    }

    Localize _LocalizeText;
    private Localize LocalizeText
    {
        get
        {
            if (_LocalizeText == null)
            {
                _LocalizeText = GetComponentInChildren<Localize>();
            }
            return _LocalizeText;
        }
    }

	private void Awake()
	{
		HideHelpPanel();
		Help.OnHelpShowingChanged += OnHelpShowingChanged;
	}
	private void OnDestroy()
	{
		Help.OnHelpShowingChanged -= OnHelpShowingChanged;
	}

    Vector2 Point0;
    Vector2 Point1;

    private void UpdateLinePoints()
    {
        // get the root canvas (and it's camera)
        var canvases = GetComponentsInParent<Canvas>();
        if (canvases.Length < 1)
            return;
        var rootCanvas = canvases[canvases.Length - 1];

        // find the 2 out points in the screen's space
        Vector3 pos1 = HelpAnnotationPanelRT.TransformPoint(Vector2.zero);
        Vector3 pos2 = HelpAnnotationParentRT.TransformPoint(Vector2.zero);
        Vector2 point0SS = new Vector2(pos1.x, pos1.y);
        Vector2 point1SS = new Vector2(pos2.x, pos2.y);
        // Moves the parent point from its pivot to its rect center: pivot (0,0) with sizeDelta
        // (200,100) adds (100,50), and a centered pivot adds nothing.
        point1SS.x += (0.5f - HelpAnnotationParentRT.pivot.x) * HelpAnnotationParentRT.sizeDelta.x;
        point1SS.y += (0.5f - HelpAnnotationParentRT.pivot.y) * HelpAnnotationParentRT.sizeDelta.y;

        // find these coords in the UILineRenderer's RectTransform
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UILineRendererRT, point0SS, null, out Point0);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UILineRendererRT, point1SS, null, out Point1);

        float deltaX = (Point1.x - Point0.x) * LineLengthPercentage;
        float deltaY = (Point1.y - Point0.y) * LineLengthPercentage;
        Point1.x = Point0.x + deltaX;
        Point1.y = Point0.y + deltaY;

        // apply to the UILineRenderer
        if (UILineRenderer == null)
            return;

        // The line always has exactly two points; an array of any other size is replaced before
        // both entries are written.
        if (UILineRenderer.Points.Length != 2)
            UILineRenderer.Points = new Vector2[2];

        UILineRenderer.Points[0] = Point0;
        UILineRenderer.Points[1] = Point1;

        UILineRenderer.enabled = true;
        // Marks the mesh for rebuild so the new points are drawn.
        UILineRenderer.SetVerticesDirty();
    }
    void Update()
    {
    }

	private void OnHelpShowingChanged(bool value, GameObject helpOverlayPanel, int pageIndex = 0)
	{
		if (value &&
		   transform.parent.gameObject.activeInHierarchy)
		{
			// On non-wide screens every annotation whose parent is active is shown whatever the
			// page; on wide screens only those whose PageIndex matches the incoming page are
			// shown.
			if (!UIUtils.IsWideScreen ())
			{
				ShowHelpPanel(helpOverlayPanel);
			}
			else if (pageIndex == PageIndex)
			{
				ShowHelpPanel(helpOverlayPanel);
			}
			else
			{
				HideHelpPanel();
			}
		}
		else {
			HideHelpPanel();
		}
	}

	private void ShowHelpPanel(GameObject helpOverlayPanel)
	{
		if (HelpAnnotationPanel)
		{
			if (!string.IsNullOrEmpty(AnnotationId))
			{
				if(HelpProvider != null){
                LocalizeText.Term = HelpProvider.ContentForHelpById (AnnotationId);
				} else {
					Debug.LogError("HelpProvider is null for " + transform.name);
				}
			}
				
			if (helpOverlayPanel)
			{
				// worldPositionStays true keeps the panel where it is on screen while it moves
				// under the overlay.
				HelpAnnotationPanel.transform.SetParent (helpOverlayPanel.transform, true);
			}

			HelpAnnotationPanel.SetActive (true);
			UpdateLinePoints ();
		}
	}
	private void HideHelpPanel()
	{
		if (HelpAnnotationPanel)
		{
			HelpAnnotationPanel.SetActive (false);
			HelpAnnotationPanel.transform.SetParent (HelpAnnotationParentRT.transform, true);
		}
	}
}
