/*
 * Links the main poly editor to its remote counterpart on Start and reinitialises it with null,
 * which the reset button repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolyEditorTester : MonoBehaviour
{
    public PolyEditorUI PolyEditor;
    public PolyEditorUI PolyEditorRemote;

    public Button ResetButton;

    public void OnResetButtonPressed()
    {
        PolyEditor.ForceReInit(null);
    }

    void Start()
    {
        PolyEditor.RemoteEditor = PolyEditorRemote;
        PolyEditor.ForceReInit(null);
    }
}
