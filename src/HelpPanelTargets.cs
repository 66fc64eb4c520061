/*
 * Holds an inspector-set array of rects for help panels to point at.
 */
using UnityEngine;

public class HelpPanelTargets : MonoBehaviour
{
    public RectTransform[] HelpPanelRectTransformTargets;
}
