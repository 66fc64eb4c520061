using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using IO.Swagger.Model;

/// <summary>
/// Paint toolbar is an ui component embedded in the product features that
/// allow the user to edit the Surfaces of the Room Model.
/// </summary>
public class PaintingToolbar : MaterialToolbar {

  [Header("Toolbar Buttons")]
  /// <summary>
  /// The delete button.
  /// </summary>
  public Button DeleteButton;
  /// <summary>
  /// The apply tool toggle.
  /// </summary>
  public Toggle ApplyToolToggle;
  /// <summary>
  /// The erase tool toggle
  /// </summary>
  public Toggle EraseToolToggle;
  /// <summary>
  /// Image to show for the current layout style.
  /// </summary>
  public Image LayoutButtonIconImage;
  /// <summary>
  /// Image to show for the current tile aspect ratio (square or tall).
  /// </summary>
  public Image TileAspectRatioButtonImage;
  /// <summary>
  /// Rotation icon image.
  /// </summary>
  public Image RotationIconImage;
  /// <summary>
  /// Tile layout button.
  /// </summary>
  public Button LayoutButton;
  /// <summary>
  /// Tile size button.
  /// </summary>
  public Button TileSizeButton;
  /// <summary>
  /// Rotation button.
  /// </summary>
  public Button RotationButton;

  /// <summary>
  /// RectTransform for the collection of Toolbar Buttons at right.
  /// </summary>
  public RectTransform ToolbarButtonsRectTransform;
  /// <summary>
  /// The VerticalLayout for the collection of Toolbar Buttons at right.
  /// </summary>
  public VerticalLayoutGroup ToolbarButtonsVerticalLayout;

  /// <summary>
  /// Struct for associating layout style with an icon for a button.
  /// </summary>
  [Serializable]
  public struct LayoutChoice {
    public TilePattern.TileLayoutStyle Style;   // Layout style (e.g., brick, parquet, etc.)
    public Sprite Icon;   // Toggle button icon for the given style.
  }

  /// <summary>
  /// List of layout styles and matching icons for toggling layout buttons.
  /// </summary>
  public List<LayoutChoice> LayoutIconMap;

  /// <summary>
  /// Sprites for displaying current tile aspect ratio for the treatment.
  /// </summary>
  public Sprite SquareTileSprite;
  public Sprite TallTileSprite;

  // Central event for indicating the user has completed a (successful) gesture that may indicate a help
  // affirmation change.
  public static SequenceHelpAffirmation OnSequenceTileHelpAffirmation;

  /// <summary>
  /// Gets or sets the assigned ProductSelection.
  /// </summary>
  /// <value>The assigned ProductSelection.</value>
  public override ProductSelection AssignedProductSelection {
    // Every assignment, including those made through AssignedTreatmentApplication, refreshes the
    // buttons after the base class has stored the value, so UpdateButtonStates always sees the new
    // selection.
    set {
      base.AssignedProductSelection = value;
      UpdateButtonStates();
    }
  }

  /// <summary>
  /// Brings the four buttons and their icons in line with the current treatment application.
  /// Everything is disabled unless an application with a product is assigned and the apply or erase
  /// tool is active, which is what lets the button handlers below assume an application exists.
  /// </summary>
  private void UpdateButtonStates() {
    if (AssignedTreatmentApplication == null || AssignedTreatmentApplication.Product == null || (Singleton<ProjectEditor>.Instance.CurrentlyActiveToolType != ProjectEditor.SurfaceToolType.ApplyTool && Singleton<ProjectEditor>.Instance.CurrentlyActiveToolType != ProjectEditor.SurfaceToolType.EraseTool)) {
      // If there's no selected or stored treatment application, or no product in it,
      // or if not in the proper editing mode,
      // then everything should be off (not enabled).
      LayoutButton.interactable = false;
      TileSizeButton.interactable = false;
      RotationButton.interactable = false;
      DeleteButton.interactable = false;
      return;
    }

    // All of the selectable tile options in the toolbar are disabled until preliminary data validation is done.
    DeleteButton.interactable = true;
    RotationButton.interactable = true;

    // layout toggle: only enabled if this has more than one layout and actively editing.
    // Change icon to match current layout style.
    // For now, to do the icon swap, must get tile pattern id from the selection since enum lists are only stored by
    // layout style by not per tile pattern.

    // Range of rotations: for now there are 8 evenly spaced rotations, 0-315 in steps of 45.
    // Icon must indicate the current rotation of the treatment application.
    Vector3 rotation = RotationIconImage.transform.rotation.eulerAngles;
    // A null TileRotation counts as 0. Multiples of 90 (0, 90, 180, 270) tilt the icon to 45 so it
    // reads as an X; the diagonal steps show it upright. For example, 135 % 90 = 45 gives an icon
    // angle of 0.
    rotation.z = AssignedTreatmentApplication.TileRotation.GetValueOrDefault(0);
    if (rotation.z % 90 == 0) {   // displaying square count icon as basis right now, so making one use an X
      rotation.z = 45f;
    } else {
      rotation.z = 0f;
    }
    RotationIconImage.transform.rotation = Quaternion.Euler(rotation);

    // A null pattern list only disables the layout button; the rotation and size states below are
    // still refreshed.
    if (AssignedTreatmentApplication.ProductAsSurfaceTreatment().TilePatternIds == null) {
      Debug.LogWarning(">>>> Uh oh! We have a Surface Treatment with no Supported Tile Pattern Config Ids!!!!: (" + AssignedTreatmentApplication.Product.Id + "): " + AssignedTreatmentApplication.Product.FriendlyName);
      LayoutButton.interactable = false;
    } else {
      // Needs at least two pattern ids, since cycling a single pattern lands back on itself.
      LayoutButton.interactable = (AssignedTreatmentApplication.ProductAsSurfaceTreatment().TilePatternIds.Count > 1);

      // Set whatever the icon choice is to the stored layout icon for it.
      TilePattern currentPattern = Singleton<GenieDataLibrary>.Instance.GetTilePattern(AssignedTreatmentApplication.GetTilePatternId());
      // The first matching entry wins; with no match the icon keeps whatever sprite it already
      // had.
      foreach (LayoutChoice choice in LayoutIconMap) {
        if (choice.Style == currentPattern.LayoutStyleEnum()) {
          LayoutButtonIconImage.sprite = choice.Icon;
          break;
        }
      }
    }

    // Variations toggle: only enabled if this layout uses multiple variations.
    float aspectRatio = 1f;
    SurfaceTreatmentVariation variation = AssignedTreatmentApplication.SurfaceTreatmentVariation;
    // Matches the early return in ButtonToggleSize, which does nothing with fewer than two
    // variations.
    TileSizeButton.interactable = (AssignedTreatmentApplication.ProductAsSurfaceTreatment().Variations.Count > 1);

    // Width over length picks the icon. For example, 30 by 60 gives 0.5, which shows the tall
    // sprite unrotated. 60 by 30 gives 2, which shows the tall sprite turned 90 and mirrored so it
    // reads as wide. Only exactly equal sides count as square.
    aspectRatio = (variation.PieceSizeInCm.Width / variation.PieceSizeInCm.Length).Value;
    if (aspectRatio == 1f) {
      TileAspectRatioButtonImage.sprite = SquareTileSprite;
      // Rotation and scale are reset in every branch because the wide branch changes them on the
      // same image.
      TileAspectRatioButtonImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
      TileAspectRatioButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
    } else if (aspectRatio > 1f) {
      TileAspectRatioButtonImage.sprite = TallTileSprite;
      TileAspectRatioButtonImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
      TileAspectRatioButtonImage.transform.localScale = new Vector3(-1f, 1f, 1f);
    } else {
      TileAspectRatioButtonImage.sprite = TallTileSprite;
      TileAspectRatioButtonImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
      TileAspectRatioButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
    }
  }

  /// <summary>
  /// Gets or sets the assigned treatment application.
  /// </summary>
  /// <value>The assigned treatment application.</value>
  private SurfaceTreatmentApplication AssignedTreatmentApplication {
    get {
      // This is null whenever the selection is not a SurfaceTreatmentApplication.
      return AssignedProductSelection as SurfaceTreatmentApplication;
    }
    set {
      // Goes through the AssignedProductSelection setter, so the buttons refresh as well.
      AssignedProductSelection = value;
    }
  }


  /// <summary>
  /// Handles ProjectEditor.CurrentlySelectedSurfaceTreatmentApplication changes.
  /// </summary>
  /// <param name="newProductSelection">Newly assigned ProductSelection.</param>
  protected override void CallOnAssignedProductSelectionChanged(ProductSelection newProductSelection) {
    (Singleton<ProjectEditor>.Instance).CurrentlySelectedSurfaceTreatmentApplication = newProductSelection as IO.Swagger.Model.SurfaceTreatmentApplication;
  }

  /// <summary>
  /// Called right after the toolbar UI is enabled to perform any actions.
  /// </summary>
  override public void Setup() {
    // The setter also runs UpdateButtonStates here, possibly before a tool is active, in which
    // case every button comes out disabled for now.
    this.AssignedProductSelection = (Singleton<ProjectEditor>.Instance).CurrentlySelectedSurfaceTreatmentApplication; // Handles tile pattern ID limits debug check.

    base.Setup();

    // Select the apply tool unless the erase tool is already active.
    ButtonApplyToolEnabled(Singleton<ProjectEditor>.Instance.CurrentlyActiveToolType != ProjectEditor.SurfaceToolType.EraseTool);

    // Indicate whether shadows should be on or off, based on the current project.
    Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
    // A null shadow value counts as 0, meaning off. Any positive stored value counts as on.
    bool showingShadows = (project.DefaultView().Shadows ?? 0) > 0;
    ShadowsEnabled(showingShadows);

    // Start tracking edits to surfaces.
    ProjectEditor.OnSelectedSurfaceTreatmentChanged += HandleSurfaceTreatmentChanged;

    // Watch for changes to the tool type, enabled/disabled buttons accordingly.
    ProjectEditor.OnToolTypeChanged += HandleToolTypeChanged;

    // Show the toolbar buttons.
    DisplayToolbarButtons(true);

    // Runs again after the tool choice above. The change handlers were subscribed only afterwards,
    // so any tool change raised by that choice was not seen by this toolbar.
    UpdateButtonStates();
  }

  /// <summary>
  /// Adjust the contents based on desired UI position. (Note this is also used later to reposition to regular.)
  /// </summary>
  override protected void AdjustForSmallScreen() {
    // The buttons are raised by 20 and the spacing is tightened to 6.
    ToolbarButtonsRectTransform.anchoredPosition = new Vector2(0, -20f);
    ToolbarButtonsVerticalLayout.spacing = 6f;
  }

  /// <summary>
  /// Called right before the toolbar UI is disabled to perform any cleanup actions.
  /// </summary>
  public override void Teardown() {
    // This pairs with Setup. The events are static, so a handler left subscribed would keep this
    // toolbar referenced and still be called after it is hidden.
    base.Teardown();

    // Disable the active tool types, so that the project renders with normal textures.
    // Since the project is not necessarily the project controlled by this toolbar,
    // handle resetting the properties here.
    Singleton<ProjectEditor>.Instance.CurrentlyActiveToolType = ProjectEditor.SurfaceToolType.None;

    // Remove the update watcher when not visible.
    ProjectEditor.OnSelectedSurfaceTreatmentChanged -= HandleSurfaceTreatmentChanged;

    // Remove the tool type change watcher when not visible.
    ProjectEditor.OnToolTypeChanged -= HandleToolTypeChanged;
  }

  /// <summary>
  /// Handles changes to the selected treatment.
  /// </summary>
  /// <param name="treatmentApplication">Treatment.</param>
  private void HandleSurfaceTreatmentChanged(IO.Swagger.Model.SurfaceTreatmentApplication treatmentApplication) {
    AssignedTreatmentApplication = treatmentApplication;
  }

  /// <summary>
  /// Handles changes to the active tool type.
  /// </summary>
  /// <param name="type">Type.</param>
  private void HandleToolTypeChanged(ProjectEditor.SurfaceToolType type) {
    // Tool changes are ignored while the toolbar object is inactive; Setup refreshes the buttons
    // when it is shown again.
    if (!gameObject.activeSelf) {
      return;
    }
    UpdateButtonStates();
  }

  /// <summary>
  /// Delete the current treatment application surface action.
  /// </summary>
  public void ButtonDeleteSurface() {
    // With no RoomPainter, nothing is cleared.
    if (Singleton<ProjectEditor>.Instance.RoomPainter != null) {
      Singleton<ProjectEditor>.Instance.RoomPainter.ClearSelectedSurface();
    }
  }

  /// <summary>
  /// Enables/disables the apply tool.
  /// </summary>
  /// <param name="applyToolEnabled">If set to <c>true</c> apply tool enabled.</param>
  public void ButtonApplyToolEnabled(bool applyToolEnabled) {
    // Apply and erase call each other with false to switch the other tool off. The recursion stops
    // because the false branch never calls back.
    Singleton<ProjectEditor>.Instance.SetApplyToolActive(applyToolEnabled);
    ApplyToolToggle.isOn = applyToolEnabled;
    EraseToolToggle.isOn = !applyToolEnabled;
    if (applyToolEnabled) {
      Singleton<ProjectEditor>.Instance.DrawingBoard.gameObject.SetActive(true);
      Singleton<ProjectEditor>.Instance.DrawingBoard.StrokeType = PaintStroke.StrokeType.Add;
      ButtonEraseToolEnabled(false);

      // Refresh the selection feedback, in case an erase action just happened.
      if (Singleton<ProjectEditor>.Instance.RoomPainter != null) {
        Singleton<ProjectEditor>.Instance.RoomPainter.UpdateSelectionFeedback();
      }
    }

    // This is logged on every call, including the nested false call, so switching to erase also
    // records an apply-tool event.
    AnalyticsEngine.ControlTouchedEvent("Painting Toolbar Apply Tool");
  }
  /// <summary>
  /// Enables/disables the erase tool.
  /// </summary>
  /// <param name="eraseToolEnabled">If set to <c>true</c> erase tool enabled.</param>
  public void ButtonEraseToolEnabled(bool eraseToolEnabled) {
    // Mirror of ButtonApplyToolEnabled: the toggles are always set as a pair, so exactly one of
    // them shows as on.
    Singleton<ProjectEditor>.Instance.SetEraseToolActive(eraseToolEnabled);

    ApplyToolToggle.isOn = !eraseToolEnabled;
    EraseToolToggle.isOn = eraseToolEnabled;
    if (eraseToolEnabled) {
      Singleton<ProjectEditor>.Instance.DrawingBoard.gameObject.SetActive(true);
      Singleton<ProjectEditor>.Instance.DrawingBoard.StrokeType = PaintStroke.StrokeType.Subtract;
      ButtonApplyToolEnabled(false);

      // Refresh the selection feedback.
      Singleton<ProjectEditor>.Instance.RoomPainter.UpdateSelectionFeedback();
    }

    // Also logged by the nested call when the apply tool is chosen.
    AnalyticsEngine.ControlTouchedEvent("Painting Toolbar Erase Tool");
  }

  ///<summary>
  /// Turn shadows on or off.
  /// </summary>
  /// <param name="shadowsOn">Whether shadows should be on or off</param>
  public void ShadowsEnabled(bool shadowsOn) {
    Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
    if (project != null) {
      RoomView view = project.DefaultView();
      // The same value is used as the stored shadow strength and as the mixing contribution.
      float shadowValue = shadowsOn ? 0.1f : 0f;
      // When the stored value already matches, nothing is changed or re-rendered.
      if (!Mathf.Approximately(shadowValue, (view.GetShadows()))) {
        view.SetShadows(shadowValue);
        // The blurred source is used only while shadows are on; with them off, the source image is
        // left out entirely.
        if (shadowValue > 0) {
          Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DownsampleBlurUpsample;
        } else {
          Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DontUseSourceAtAll;
        }
        Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.ShadowMixingContribution = shadowValue;
        Singleton<ProjectEditor>.Instance.RoomPainter.RerenderRoom();
      }
    }
  }

  /// <summary>
  /// Rotate the tiles on the treatment.
  /// </summary>
  public void ButtonRotate() {
    // Rotation steps by 45. A result of 360 or more restarts at 0 instead of wrapping, so 315
    // becomes 0 and 330 + 45 = 375 also becomes 0.
    float rotation = AssignedTreatmentApplication.TileRotation.GetValueOrDefault(0) + 45f;

    if (rotation >= 360f) {
      rotation = 0f;
    }

    // NOTE: The resulting TileRotation will be taken CARE OF by a callback on property change that's invoked as
    // part of this call (ResetAssignedTreatmentApplication)!
    ResetAssignedTreatmentApplication(AssignedTreatmentApplication.SubstanceConfigId, AssignedTreatmentApplication.GetTilePatternId(), AssignedTreatmentApplication.SurfaceTreatmentVariation, rotation);

    // This is a static event and is null when nothing listens.
    if (OnSequenceTileHelpAffirmation != null) {
      OnSequenceTileHelpAffirmation(1);
    }

    AnalyticsEngine.ControlTouchedEvent("Painting Toolbar Tile Rotation Toggle");
  }

  /// <summary>
  /// Toggle the layout pattern for the tiles through the tile patterns of this treatment.
  /// </summary>
  public void ButtonToggleLayout() {
    // This is the only handler here that checks for a missing application.
    if (AssignedTreatmentApplication == null) {
      Debug.Log("AssignedTreatmentApplication is null");
      return;
    }

    string currentPattern = AssignedTreatmentApplication.GetTilePatternId();
    // IndexOf returns -1 when the current pattern is not listed, so the next index is 0 and the
    // first pattern is chosen.
    int currentIndex = AssignedTreatmentApplication.ProductAsSurfaceTreatment().TilePatternIds.IndexOf(currentPattern);

    // Choose the next tile pattern.
    int nextIndex = currentIndex + 1;
    // Wraps to the start. With three ids, index 2 moves to 0; with one id, next and current are
    // both 0 and nothing is reset.
    if (nextIndex > AssignedTreatmentApplication.ProductAsSurfaceTreatment().TilePatternIds.Count - 1) {
      nextIndex = 0;
    }

    // Only reapply the pattern if it changed.
    if (nextIndex != currentIndex) {
      string nextPattern = AssignedTreatmentApplication.ProductAsSurfaceTreatment().TilePatternIds[nextIndex];

      // Sets up to reapply the pattern at a later time.
      ResetAssignedTreatmentApplication(AssignedTreatmentApplication.SubstanceConfigId, nextPattern, AssignedTreatmentApplication.SurfaceTreatmentVariation, AssignedTreatmentApplication.TileRotation.GetValueOrDefault(0));
    }

    // The affirmation fires even when the pattern did not change.
    if (OnSequenceTileHelpAffirmation != null) {
      OnSequenceTileHelpAffirmation(1);
    }

    AnalyticsEngine.ControlTouchedEvent("Painting Toolbar Tile Layout Toggle");
  }

  /// <summary>
  /// Toggle the size for the pattern of the tiles.
  /// </summary>
  public void ButtonToggleSize() {
    List<SurfaceTreatmentVariation> variations = AssignedTreatmentApplication.ProductAsSurfaceTreatment().Variations;
    if (variations.Count < 2) {
      return;
    }

    SurfaceTreatmentVariation currentVariation = AssignedTreatmentApplication.SurfaceTreatmentVariation;
    // If the current variation's Id is not found, the index stays 0 and the toggle moves to index
    // 1.
    int currentIndex = 0;
    for (int i = 0; i < variations.Count; i++) {
      if (variations[i].Id == currentVariation.Id) {
        currentIndex = i;
        break;
      }
    }

    int previousIndex = currentIndex;
    // Wraps around, e.g. with three variations index 2 moves to (2 + 1) % 3 = 0.
    currentIndex = (currentIndex + 1) % variations.Count;

    if (previousIndex != currentIndex) {
      ResetAssignedTreatmentApplication(AssignedTreatmentApplication.SubstanceConfigId, AssignedTreatmentApplication.GetTilePatternId(), variations[currentIndex], AssignedTreatmentApplication.TileRotation.GetValueOrDefault(0));

      AnalyticsEngine.ControlTouchedEvent("Painting Toolbar Size Variation Toggle");
    }
  }

  /// <summary>
  /// Makes a new SurfaceTreatmentApplication for the currentSelection,
  ///   then assigns it as a new SurfaceTreatmentApplication.
  /// </summary>
  /// <param name="substanceConfigId">Substance config ID.</param>
  /// <param name="tilePatternId">Tile pattern ID.</param>
  /// <param name="variation">Variation.</param>
  /// <param name="tileRotation">Tile rotation.</param>
  protected void ResetAssignedTreatmentApplication(string substanceConfigId, string tilePatternId,
                                                   SurfaceTreatmentVariation variation,
                                                   float tileRotation) {
    // Find the current treatment application to copy some of its properties.
    SurfaceTreatmentApplication currentTreatmentApplication = AssignedProductSelection as SurfaceTreatmentApplication;
    // Compared against the original before copying. A pattern or variation change clears Pattern,
    // while a rotation-only or substance-only change keeps it. This method never sets
    // AssignedProductSelection itself; it only hands the copy to ProjectEditor.
    bool differentLayout = tilePatternId != currentTreatmentApplication.GetTilePatternId() || variation.Id != currentTreatmentApplication.SurfaceTreatmentVariation.Id;

    // Work with a copy of it.
    currentTreatmentApplication = currentTreatmentApplication.ShallowCopy() as SurfaceTreatmentApplication;
    currentTreatmentApplication.SubstanceConfigId = substanceConfigId;
    currentTreatmentApplication.TilePatternId = tilePatternId;
    currentTreatmentApplication.SurfaceTreatmentVariation = variation;
    // New treatment applications always start out with no pattern if there's a different layout.
    //   That key preserves the previous layout pattern, otherwise.
    currentTreatmentApplication.Pattern = differentLayout ? null : currentTreatmentApplication.Pattern;
    // The copy gets its own Id instead of keeping the source's.
    currentTreatmentApplication.Id = currentTreatmentApplication.GenerateId();
    currentTreatmentApplication.TileRotation = tileRotation;

    // Assigning the property does fun stuff, like remove the renders and start the budget countdown.
    CallOnAssignedProductSelectionChanged(currentTreatmentApplication);
  }
}
