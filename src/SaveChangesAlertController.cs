/*
 * Shows a single modal save-changes prompt, but only when the project editor's undo manager
 * reports unsaved work or the caller forces it. The static entry point creates the prefab under
 * the given parent, hides other views and stores the instance in a shared static slot. Each button
 * handler then destroys that instance, clears the slot and restores the hidden views. Save and
 * don't-save then run their stored callback, while cancel runs none.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SaveChangesAlertController : MonoBehaviour
{
    public Text MessageText;

    private Action continueWithoutSaveAction;

    private Action saveAction;

    private static SaveChangesAlertController currentController = null;

    /// <summary>
    /// Returns true only when a dialog was created. It returns false when one is already open or
    /// nothing is dirty, and in either case neither callback runs.
    /// </summary>
    public static bool ShowSaveChangesIfNecessary (GameObject prefab, GameObject parent, String message, Action saveAction, Action continueWithoutSaveAction, bool alwaysShow = false)
    {
        if (currentController != null)
        {
            Debug.LogWarning("Attempting to open save dialog while it's open. Not allowed");
            return false;
        }
        
        // Work counts as unsaved if the undo manager flags changes that cannot be undone, or if at
        // least one undoable command is recorded.
        bool isDirty = Singleton<ProjectEditor>.Instance.UndoManager.DirtyButNotUndoable || Singleton<ProjectEditor>.Instance.UndoManager.UndoableCommandCount > 0;
        
        if (isDirty || alwaysShow) {
            GameObject saveController = GameObject.Instantiate(prefab);
            // Passing false keeps the prefab's local layout relative to the new parent instead of
            // preserving its world position.
            saveController.transform.SetParent (parent.transform, false);
            saveController.transform.localPosition = Vector3.zero;

            saveController.transform.localScale = Vector3.one;
            currentController = saveController.GetComponent<SaveChangesAlertController>();
            currentController.Show (message, saveAction, continueWithoutSaveAction);

            HideEverything.Hide (HideEverything.HideReason.VIEW_EDITED_PROJECT);
            return true;
        }

        return false;
    }

    protected static void HideAndReport (Action callback) 
    {
        // The null guard makes a second click after the dialog is gone do nothing, so no callback
        // runs twice.
        if (currentController != null) {
            Destroy (currentController.gameObject);
            currentController = null;
            HideEverything.Show ();
            // The slot is already cleared here, so the callback may itself open a new save dialog
            // without being refused.
            if (callback != null)
            {
                callback();
            }
        }
    }

    public void Show (string withMessage, Action saveAction, Action continueWithoutSaveAction)
    {
        MessageText.text = withMessage;
        this.saveAction = saveAction;
        this.continueWithoutSaveAction = continueWithoutSaveAction;
    }

    public void OnCancelClicked()
    {
        SaveChangesAlertController.HideAndReport (null);
    }

    public void OnSaveClicked()
    {
        SaveChangesAlertController.HideAndReport (this.saveAction);
    }

    public void OnDontSaveClicked()
    {
        SaveChangesAlertController.HideAndReport (this.continueWithoutSaveAction);
    }
}
