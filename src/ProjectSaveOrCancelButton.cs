/*
 * Decides whether the project editor's action button saves or cancels, and shows the matching
 * sprite. On enable it works out the state from the current project and subscribes to the undo
 * manager's static stack-change event. Any undo or redo stack change turns Cancel into Save. A
 * click calls the view's save method or its cleanup method, depending on the state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ProjectSaveOrCancelButton : MonoBehaviour
{
    public Image ButtonIcon;

    public Sprite SaveSprite;
    public Sprite CancelSprite;

    public ProjectView MainView;

    protected enum ButtonState {Save, Cancel, Unknown};

    /// <summary>
    /// Starts as Unknown, but OnEnable always replaces it with Save or Cancel before any click can
    /// read it.
    /// </summary>
    private ButtonState state = ButtonState.Unknown;

    //
    // Mono-behaviour MonoBehaviour Methods
    //

    private void OnEnable()
    {
        SetupButtonState();
        UndoManager.OnUndoStacksChanged += RespondToChangedRoom;
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a disabled button keeps no handler on the
        // static event.
        UndoManager.OnUndoStacksChanged -= RespondToChangedRoom;
    }

    //
    // Event Handlers
    //
    public void OnClicked()
    {
        if (state == ButtonState.Save)
        {
            MainView.SaveProjectAndFinishEditing();
        }
        else
        {
            MainView.CleanupProjectAndTransitionBack();
        }
    }

    private void SetupButtonState()
    {
        var currentProject = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
        // Save is the default. Cancel is chosen only when all three hold: a current project
        // exists, it is a default clone, and it is new.
        state = ButtonState.Save;
        if (currentProject != null &&
            Singleton<ProjectEditor>.Instance.Projects.IsDefaultClone(currentProject.Id) &&
            Singleton<ProjectEditor>.Instance.Projects.CurrentProjectIsNew)
        {
            state = ButtonState.Cancel;
        }

        if (state == ButtonState.Save)
        {
            ButtonIcon.sprite = SaveSprite;
        }
        else
        {
            ButtonIcon.sprite = CancelSprite;
        }
    }

    private void RespondToChangedRoom(int undos, int redos)
    {
        // The change only goes one way. Once the state is Save, it stays Save until the next
        // OnEnable works it out again.
        if (state == ButtonState.Cancel)
        {
            state = ButtonState.Save;
            ButtonIcon.sprite = SaveSprite;
        }
    }
}
