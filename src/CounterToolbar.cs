/*
 * Counter-editor toolbar that keeps its assigned product selection equal to the project editor's
 * selected room object selection. It shows the selected counter's layout as a button icon and its
 * base as a toggle. Setup copies the editor's selection and subscribes to selection events, and
 * Teardown unsubscribes, so the two calls must be paired. Changing the layout picks the matching
 * geometry variation and sends a new copy of the selection back to the editor through
 * CallOnAssignedProductSelectionChanged. The list of allowed layouts is never empty; it falls back
 * to rectangular.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using IO.Swagger.Model;

public class CounterToolbar : MaterialToolbar {
    /// <summary>
    /// Pairs a counter type with its icon in the inspector. UpdateCounterChoiceButton scans
    /// CounterIconMap in order and uses the first match.
    /// </summary>
    [System.Serializable]
    public struct CounterChoice {
        public CounterConstants.CounterType type;
        public Sprite Icon;
    }

    public Button CounterChoiceButton;
    public Toggle CounterToggleBaseButton;
    public Sprite MatteSurfaceFinishIcon;
    public Sprite PolishedSurfaceFinishIcon;
    public List<CounterChoice> CounterIconMap;

    /// <summary>
    /// Set by RoomObjectSelectedHandler, and cleared only when that handler receives null.
    /// </summary>
    Counter CurrentlySelectedCounter;
	/// <summary>
	/// Typed view of AssignedProductSelection. It is null when the assigned selection is not a
	/// RoomObjectSelection.
	/// </summary>
	RoomObjectSelection AssignedRoomObjectSelection {
		get {
			return AssignedProductSelection as RoomObjectSelection;
		}
		set {
			AssignedProductSelection = value;
		}
	}

    /// <summary>
    /// The editor's selection is copied before base.Setup, so the base setup already sees it
    /// assigned.
    /// </summary>
    public override void Setup() {
        // Keep AssignedProductSelection in sync with what is currently selected in the PE - those two things should ALWAYS be the same
		AssignedProductSelection = Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection;
        base.Setup();

        ProjectEditor.OnSelectedRoomObjectChanged += HandleRoomObjectSelectionChanged;
        RoomObjectManager.OnRoomObjectSelected += RoomObjectSelectedHandler;
		DisplayToolbarButtons (true);
    }

    public override void Teardown() {
        base.Teardown();

        ProjectEditor.OnSelectedRoomObjectChanged -= HandleRoomObjectSelectionChanged;
        RoomObjectManager.OnRoomObjectSelected -= RoomObjectSelectedHandler;
    }

	/// <summary>
	/// Writes the new selection to the project editor instead of storing it here. The local copy
	/// changes when HandleRoomObjectSelectionChanged is called.
	/// </summary>
	protected override void CallOnAssignedProductSelectionChanged(ProductSelection newSelection) {
		Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection = (newSelection as RoomObjectSelection);
	}

    void HandleRoomObjectSelectionChanged(RoomObjectSelection roomObjectSelection) {
        AssignedProductSelection = roomObjectSelection;
        UpdateCounterTypeButton();
    }

    /// <summary>
    /// A non-null object becomes the selected counter only if its definition's category is
    /// "counter" and it is not equal to the editor's current selection. A null object clears the
    /// counter, and any other object leaves it unchanged. The button state is refreshed in every
    /// case.
    /// </summary>
    void RoomObjectSelectedHandler(RoomObject roomObject) {
        Counter counter = null;
        if (roomObject != null && roomObject.CurrentRoomObjectSelection.RoomObjectDefinition().Category.Equals("counter") && !roomObject.Equals(Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection)) {
            counter = roomObject.GetComponent<Counter>();
            Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection = counter.CurrentRoomObjectSelection;
            CurrentlySelectedCounter = counter;
        } else if (roomObject == null) {
            CurrentlySelectedCounter = null;
        }
        UpdateCounterTypeButton();
        EnsureCounterChoiceIsAllowed ();
    }

    public void UpdateAfterMaterialSelected() {
        UpdateCounterTypeButton();
        EnsureCounterChoiceIsAllowed ();
    }

    /// <summary>
    /// With no counter selected, the icon comes from the editor's counter selection, or is
    /// rectangular if there is none, and the toggle shows the default base setting. With a counter
    /// selected, both come from the counter, and a SUBCOUNTER locks the buttons.
    /// </summary>
    public void UpdateCounterTypeButton() {
        // May not be fully constructed yet
		if (this == null || Singleton<ProjectEditor>.Instance == null) {
			return;
		}

        if (CurrentlySelectedCounter == null
			&& Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection != null
			&& Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection.RoomObjectDefinition().Category.Equals("counter")) {

			UpdateCounterChoiceButton(Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection.GeometryDefinition.AsCounterType());
			SetCounterBaseToggleValueWithoutFiringEvent(Singleton<ProjectEditor>.Instance.DefaultCounterSettings.NewCounterBaseOn);
			EnableCounterButtons (true);

		} else if (CurrentlySelectedCounter == null) {

            UpdateCounterChoiceButton(CounterConstants.CounterType.RECTANGULAR);
            SetCounterBaseToggleValueWithoutFiringEvent(Singleton<ProjectEditor>.Instance.DefaultCounterSettings.NewCounterBaseOn);
            EnableCounterButtons (true);

        } else {

            UpdateCounterChoiceButton(CurrentlySelectedCounter.Type);
            SetCounterBaseToggleValueWithoutFiringEvent(CurrentlySelectedCounter.BaseOn);

            if (CurrentlySelectedCounter.Type == CounterConstants.CounterType.SUBCOUNTER) {
                EnableCounterButtons (false);
            } else {
                EnableCounterButtons (true);
            }
        }
    }

    void EnableCounterButtons(bool value) {
        // The layout button can be pressed only when more than one type is allowed.
        CounterChoiceButton.interactable = value && AllowedTypes().Count > 1;
        CounterToggleBaseButton.interactable = value;
    }

    void UpdateCounterChoiceButton(CounterConstants.CounterType counterType) {
        foreach (CounterChoice choice in CounterIconMap) {
            if (choice.type == counterType && CounterChoiceButton.image != null) {
                CounterChoiceButton.image.sprite = choice.Icon;
                break;
            }
        }
    }

    /// <summary>
    /// Assumes the toggle's handler is its first persistent listener (index 0). That listener is
    /// restored as RuntimeOnly afterwards.
    /// </summary>
    void SetCounterBaseToggleValueWithoutFiringEvent(bool value) {
        // Turn off per object persistent listener to prevent dispatch, set value, and turn it back
        CounterToggleBaseButton.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        CounterToggleBaseButton.isOn = value;
        CounterToggleBaseButton.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }
		
	/// <summary>
	/// A missing definition, or one with no supported types, gives a list containing only
	/// RECTANGULAR.
	/// </summary>
	protected List<CounterConstants.CounterType> AllowedTypes () {
		RoomObjectDefinition def = AssignedRoomObjectSelection != null ? AssignedRoomObjectSelection.RoomObjectDefinition() : null;
		List<CounterConstants.CounterType> types = new List<CounterConstants.CounterType> ();
		if (def != null) {
			types = def.SupportedCounterTypes ();
		}
		if (types.Count == 0) {
			types.Add (CounterConstants.CounterType.RECTANGULAR);
		}
		return types;
	}

	/// <summary>
	/// Example: if the allowed list is [RECTANGULAR] and the counter's geometry is SUBCOUNTER, it
	/// falls back to RECTANGULAR. The icon always updates, but the geometry is reset only when a
	/// counter is selected.
	/// </summary>
	protected void EnsureCounterChoiceIsAllowed () {
		// Ensure the current counter type is allowed for the AssignedRoomObjectSelection
		List<CounterConstants.CounterType> types = AllowedTypes ();

		CounterConstants.CounterType counterType = CounterConstants.CounterType.RECTANGULAR;
		if (CurrentlySelectedCounter != null) {
			counterType = CurrentlySelectedCounter.CurrentRoomObjectSelection.GeometryDefinition.AsCounterType ();
		} else if (AssignedRoomObjectSelection != null) {
			counterType = AssignedRoomObjectSelection.GeometryDefinition.AsCounterType ();
		}

		if (types.Contains (counterType)) {
			return;
		}
		// Fall back to the first allowed type
		counterType = types [0];

		UpdateCounterChoiceButton (counterType);
		if (CurrentlySelectedCounter != null) {
			ResetCounterType (counterType);
		}
	}

    /// <summary>
    /// Cycles to the next allowed type. With three allowed types and the current one at index 2, it
    /// moves to index 0. A type not in the list counts as index 0 and so moves to index 1. With one
    /// allowed type nothing changes, but the analytics event is still sent.
    /// </summary>
    public void ButtonCounterChoice() {
		List<CounterConstants.CounterType> types = AllowedTypes ();

		CounterConstants.CounterType currentType = CounterConstants.CounterType.RECTANGULAR;
		if (CurrentlySelectedCounter != null) {
			currentType = CurrentlySelectedCounter.Type;
		} else if (AssignedRoomObjectSelection != null) {
			currentType = AssignedRoomObjectSelection.GeometryDefinition.AsCounterType ();
		}
		CounterConstants.CounterType originalType = currentType;

		int index = types.Contains (currentType) ? types.IndexOf (currentType) : 0;
		index = (index + 1) % types.Count;
		currentType = types [index];
		if (currentType != originalType) {
			UpdateCounterChoiceButton (currentType);
			ResetCounterType (currentType);
		}

        AnalyticsEngine.ControlTouchedEvent("Counter Layout Button", null);
    }

    /// <summary>
    /// Applies the value to the current counter, pushes an undo entry, and stores it as the default
    /// for new counters. This happens only when a room object manager exists.
    /// </summary>
    public void ButtonToggleBaseCounter(bool value) {
        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager != null) {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.ToggleCounterBase(value);
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
            Singleton<ProjectEditor>.Instance.DefaultCounterSettings.NewCounterBaseOn = value;
        }

		AnalyticsEngine.ControlTouchedEvent("Toggle Counter Base", null);
    }

    /// <summary>
    /// Keeps the current geometry if no variation matches the type. Otherwise it gives a shallow
    /// copy of the selection the new geometry and a freshly generated id, then passes it to the
    /// editor.
    /// </summary>
    protected void ResetCounterType(CounterConstants.CounterType newCounterType) {
        // find the geom description of the counter type
		GeometryDefinition newGeometryDefinition = AssignedRoomObjectSelection.GeometryDefinition;
		foreach (GeometryDefinition def in AssignedRoomObjectSelection.RoomObjectDefinition().GetVariations()) {
			if (newCounterType == def.AsCounterType ()) {
				newGeometryDefinition = def;
				break;
			}
        }
		RoomObjectSelection its = AssignedRoomObjectSelection.ShallowCopy() as RoomObjectSelection;
		its.GeometryDefinition = newGeometryDefinition;
		its.Id = its.GenerateId ();
		CallOnAssignedProductSelectionChanged(its);
    }
}
