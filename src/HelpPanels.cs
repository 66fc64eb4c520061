/*
 * Gives each dialog in ResizableHelpDialogs the target at the same index, pairing the two arrays
 * by position.
 */
using UnityEngine;

public class HelpPanels : MonoBehaviour
{
    public ResizableHelpDialog[] ResizableHelpDialogs;

    public void UpdateAllHelpPanels(RectTransform[] HelpRectTransformTargets)
    {
        int i = 0;

        foreach (ResizableHelpDialog resizableHelpDialog in ResizableHelpDialogs)
        {
            // Dialogs past the end of the targets array, or with a null target, are skipped; extra
            // targets are ignored.
            if (i < HelpRectTransformTargets.Length && HelpRectTransformTargets[i] != null)
            {
                resizableHelpDialog.UpdateHelpTarget(HelpRectTransformTargets[i]);
            }
            ++i;
        }
    }
}
