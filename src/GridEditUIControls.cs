/*
 * Manages the grid editor's mode toggles for yaw, move, pitch and roll, plus an advanced-mode
 * button. The basic view shows only yaw and move, in compact positions, with move forced on; the
 * advanced view also shows pitch and roll, with all toggles at their original positions. A toggle
 * turning a mode on is reported to ModeDelegate, and switching views raises AdvancedModeSwitched
 * along with static help-sequence callbacks. InitialSetup chooses the first view, which is applied
 * once, on the first enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridEditUIControls : MonoBehaviour
{
    public enum ModeCode { Yaw, Move, Pitch, Roll, None };
    public delegate void ModeChangeDelegate(ModeCode code);
    
    public Transform YawToggleMin;
    public Transform MoveToggleMin;
    public Button AdvancedModeToggle;

    /// <summary>
    /// These are captured in Awake so the full layout can be restored after the toggles collapse to
    /// the positions of the Min transforms.
    /// </summary>
    private Vector3 originalYawPos;
    private Vector3 originalMovePos;
    private Vector3 minYawPos;
    private Vector3 minMovePos;
    private bool isAdvancedView;


    public bool IsAdvancedView { get { return isAdvancedView; } }

    private ModeChangeDelegate modeDelegate = null;
    public ModeChangeDelegate ModeDelegate
    {
        get { return modeDelegate; }
        set { modeDelegate = value; }
    }

    public delegate void AdvancedModeSwitchedDelegate(bool isAdvanced);
    public AdvancedModeSwitchedDelegate AdvancedModeSwitched;

    public Toggle YawMode;
    public Toggle MoveMode;
    public Toggle RollMode;
    public Toggle PitchMode;
    private bool startOpen = false;
    private bool initialStateSet;

    public static SequenceHelpAffirmation OnSequenceRoomEditorHelpAffirmation;
    public static SequenceHelpAffirmation OnSequenceRoomEditorHelpJump;

    /// <summary>
    /// The toggles are checked in the order yaw, move, roll, pitch, so the first one that is on
    /// wins; the result is None when all are off.
    /// </summary>
    public ModeCode CurrentMode
    {
        get
        {
            if (YawMode.isOn)
                return ModeCode.Yaw;

            if (MoveMode.isOn)
                return ModeCode.Move;

            if (RollMode.isOn)
                return ModeCode.Roll;

            if (PitchMode.isOn)
                return ModeCode.Pitch;

            return ModeCode.None;
        }
    }

    void Awake()
    {
        originalYawPos = YawMode.transform.position;
        originalMovePos = MoveMode.transform.position;
        minYawPos = YawToggleMin.position;
        minMovePos = MoveToggleMin.position;
    }

    /// <summary>
    /// This has an effect only when called before the first OnEnable; later calls change nothing.
    /// </summary>
    public void InitialSetup(bool startOpen = false)
    {
        this.startOpen = startOpen;
    }

    void OnEnable()
    {
        if (initialStateSet == false) 
        { 
            initialStateSet = true;
            if (startOpen)
            {
                SetAllowPitchAndRoll(true);
            }
            else
            {
                SetAllowPitchAndRoll(false);
            }
        }
    }

    public void ToggleAdvancedMode()
    {
        // The view flips first, so AdvancedModeSwitched and the jump check below see the new
        // state.
        SetAllowPitchAndRoll(!isAdvancedView);

        AnalyticsEngine.ControlTouchedEvent("Grid Editor Advanced Toggle", null);

        if (OnSequenceRoomEditorHelpAffirmation != null)
            OnSequenceRoomEditorHelpAffirmation(2);

        if (AdvancedModeSwitched != null)
        {
            AdvancedModeSwitched(isAdvancedView);
        }

        // The jump callback fires only when collapsing back to the basic view.
        if (IsAdvancedView == false && OnSequenceRoomEditorHelpJump != null)
            OnSequenceRoomEditorHelpJump(12);
    }

    public void SetAllowPitchAndRoll(bool allow)
    {
        RollMode.gameObject.SetActive(allow);
        PitchMode.gameObject.SetActive(allow);
        YawMode.gameObject.SetActive(true);
        MoveMode.gameObject.SetActive(true);

        isAdvancedView = allow;

        if (!allow)
        {
            // Collapsing turns off the hidden pitch and roll toggles so that CurrentMode cannot
            // report a mode whose toggle is hidden, and move becomes the active mode.
            YawMode.isOn = false;
            PitchMode.isOn = false;
            RollMode.isOn = false;
            MoveMode.isOn = true;

            YawMode.transform.position = minYawPos;
            MoveMode.transform.position = minMovePos;
            // The button is turned 90 degrees in the basic view and back to 0 in the advanced
            // view.
            AdvancedModeToggle.transform.rotation = Quaternion.Euler(0, 0, 90);
        }
        else
        {
            YawMode.transform.position = originalYawPos;
            MoveMode.transform.position = originalMovePos;
            AdvancedModeToggle.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
    
    public void OnToggleChanged(Toggle which)
    {
        if (ModeDelegate == null)
        {
            return;
        }
        
        // Toggles turning off are ignored, so only a mode being switched on reaches ModeDelegate.
        if (!which.isOn)
        {
            return;
        }

        if (which == YawMode)
        {
            ModeDelegate(ModeCode.Yaw);

        }
        else if (which == MoveMode)
        {
            ModeDelegate(ModeCode.Move);
        }
        else if (which == RollMode)
        {
            ModeDelegate(ModeCode.Roll);
        }
        else if (which == PitchMode)
        {
            ModeDelegate(ModeCode.Pitch);
        }
        else
        {
            Debug.Log("Unknown Toggle");
        }
    }
}
