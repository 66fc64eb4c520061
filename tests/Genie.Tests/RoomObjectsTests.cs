/*
 * Tests that drive the app through an AppScene, which takes text commands (screen dumps, method
 * calls on named objects, frame steps, drags and taps), and then check the state that the
 * ProjectEditor, GenieDataLibrary and ApplicationModel singletons expose. InMode reaches the same
 * starting point for each test: home screen, then the sample projects list, then the "Living Room"
 * project, then a tray mode. ToMode can also switch modes partway through a test. ScreenPoint
 * turns world positions into the "x,y" screen text that tap and drag commands take, so gestures
 * can aim at live objects. Each scene is disposed by its using block.
 */
using System.Globalization;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using Xunit;

public class RoomObjectsTests
{
    /// <summary>
    /// Read through the singleton on every access rather than cached, so it follows whatever room
    /// object manager is current after a mode switch or a new project.
    /// </summary>
    private static RoomObjectManager Objects
    {
        get { return Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager; }
    }

    /// <summary>
    /// This is null both when nothing is selected and when the selection is not a Counter. Tests
    /// use that null to check that a tap away deselects.
    /// </summary>
    private static Counter Selected
    {
        get { return Objects.CurrentlySelectedRoomObject as Counter; }
    }

    // The sample project open, in the mode the tray's mode choice picks.
    private static AppScene InMode(string choice)
    {
        AppScene scene = new AppScene();
        // Each wait is asserted, so a screen that never appears fails the test here instead of at
        // a later call to an object that is missing.
        Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("HomeView")));
        scene.Do("call NewProjectView TransitionToNewView SampleProjectsView");
        Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("\"Living Room\"")));
        scene.Do("call ProjectSelectButton Select");
        // The tray is tapped next, so this waits both for the shared room to exist and for the
        // busy dialog to close.
        Assert.True(scene.RunUntil(() => Singleton<ProjectEditor>.Instance.SharedRoomInstance != null && !scene.Do("screen").Contains("BusyDialog")));
        ToMode(scene, choice);
        return scene;
    }

    // The tray's mode choices opened and one picked.
    private static void ToMode(AppScene scene, string choice)
    {
        // The first tap, on the current choice, opens the list of choices. The 30 frames let it
        // open before the second tap picks a choice by its label, for example "Counters".
        scene.Do("call ExpandableTrayModeControl OnChoiceTapped SelectedChoice");
        scene.Do("frames 30");
        scene.Do("call ExpandableTrayModeControl OnChoiceTapped " + choice);
        scene.Do("frames 30");
    }

    // Where the point is seen on the screen.
    private static string ScreenPoint(Vector3 world)
    {
        Vector3 point = Objects.RoomObjectsCamera.WorldToScreenPoint(world);
        // InvariantCulture keeps the decimal point a dot, because a comma separates x from y. For
        // example, 540.5 and 960.25 become "540.5,960.25" under any locale.
        return point.x.ToString(CultureInfo.InvariantCulture) + "," + point.y.ToString(CultureInfo.InvariantCulture);
    }

    [Fact]
    public void UnfavouritingAProductTheRoomUsesIsRefused()
    {
        using (AppScene scene = InMode("Counters"))
        {
            Assert.True(scene.RunUntil(() => Selected != null));
            string used = Selected.CurrentRoomObjectSelection.Product.Id;
            // The counter in use is one of the two sample counters, so the other one serves as the
            // unused product.
            string unused = used == "ro-granite" ? "ro-counter" : "ro-granite";
            // Button names come from the product's display name, so "ro-granite" maps to "Granite
            // Counter" and anything else maps to "Quartz Counter".
            Assert.Equal("", scene.Do("call ProductSelectionButton:\"" + (used == "ro-granite" ? "Granite Counter" : "Quartz Counter") + "\" UnFavoriteButtonPressed"));
            // The product is still a favourite after the button press, which shows that the
            // unfavourite was refused.
            Assert.True(GenieDataLibrary.Instance.IsFavoriteProduct(used));
            Assert.Equal("", scene.Do("call ProductSelectionButton:\"" + (unused == "ro-granite" ? "Granite Counter" : "Quartz Counter") + "\" UnFavoriteButtonPressed"));
            Assert.False(GenieDataLibrary.Instance.IsFavoriteProduct(unused));
        }
    }

    [Fact]
    public void CounterIsAddedReplacedReshapedMovedLiftedAndSavedAndUndoRevertsTheLastChange()
    {
        using (AppScene scene = InMode("Counters"))
        {
            Assert.True(scene.RunUntil(() => Selected != null));
            // Recorded here so that swapping the product can be checked to keep the counter where
            // it was.
            Vector3 place = Selected.transform.position;
            scene.Do("call ProductSelectionButton:\"Granite Counter\" MaterialSelected true");
            Assert.Equal("ro-granite", Selected.CurrentRoomObjectSelection.Product.Id);
            Assert.Equal(place, Selected.transform.position);
            // Only counters whose TopCounter is themselves are counted, which leaves out
            // sub-counters. One such counter means the product replaced the counter rather than
            // adding a second one.
            Assert.Single(Singleton<ProjectEditor>.Instance.SharedRoomInstance.CountersParent.GetComponentsInChildren<Counter>(), c => c.TopCounter == c);
            Assert.Equal(CounterConstants.CounterType.RECTANGULAR, Selected.Type);
            // This button turns the rectangular counter into an L shape and adds the
            // SubCounterExtendable arm found below.
            scene.Do("call CounterToolbar ButtonCounterChoice");
            Assert.Equal(CounterConstants.CounterType.LSHAPE, Selected.Type);
            SubCounterExtendable arm = Selected.GetComponentInChildren<SubCounterExtendable>();
            scene.Do("call TapGesture:TapPanel Tap " + ScreenPoint(arm.transform.position));
            // Tapping the arm selects the arm itself, and the base toggle is then not
            // interactable. Tapping the arm's TopCounter selects the main counter again, so the
            // base can be switched on.
            Assert.Same(arm, Selected);
            Assert.False(((CounterToolbar)Player.Commands.Find("CounterToolbar")).CounterToggleBaseButton.interactable);
            scene.Do("call TapGesture:TapPanel Tap " + ScreenPoint(arm.TopCounter.transform.position));
            scene.Do("call CounterToolbar ButtonToggleBaseCounter true");
            Assert.True(Selected.BaseOn);

            Vector3 before = Selected.transform.position;
            // The counter is wider than the sample room, so it stays snapped to a wall unless the finger takes it
            // past the snap distance: it is dragged 30 cm towards the camera along the floor.
            scene.Do("drag ScreenTransformGesture:PinchPanel " + ScreenPoint(before) + " " + ScreenPoint(before + new Vector3(0f, 0f, -30f)));
            // The position must change, but the height must stay within 3 decimal places, because
            // a floor drag moves only in x and z.
            Assert.NotEqual(before, Selected.transform.position);
            Assert.Equal(before.y, Selected.transform.position.y, 3);

            float height = Selected.transform.position.y;
            // Dragging the lift button 60 px down the screen raises the counter.
            scene.Do("drag GestureButton:LiftGestureButton 900,300 900,360");
            Assert.True(Selected.transform.position.y > height);

            // Undo reverts only the last change, the lift, so the height returns to the value
            // taken after the move.
            scene.Do("call UndoManager Undo");
            scene.Do("frames 2");
            Assert.Equal(height, Selected.transform.position.y, 3);
            // A tap away selects nothing, and the counter's buttons go.
            scene.Do("call TapGesture:TapPanel Tap 540,1900");
            // The scale button is hidden once nothing is selected.
            Assert.False(((CounterEditorViewComponent)Player.Commands.Find("CounterEditorViewComponent")).PrimaryScaleGestureButton.gameObject.activeInHierarchy);

            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectsView));
            // Single() fails if the save left anything other than the one counter.
            RoomObjectItem saved = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().RoomObjects.Single();
            Assert.Equal("ro-granite", saved.RoomObjectSelection.Product.Id);
            // The L shape, the base and the arm are each checked to be saved: the geometry source
            // is "l-shape", OptionalItemsVisible is true after the base was switched on, and the
            // arm is the one child.
            Assert.Equal("l-shape", saved.RoomObjectSelection.GeometryDefinition.GeometrySource);
            Assert.True(saved.OptionalItemsVisible);
            Assert.Single(saved.Children);
        }
    }

    [Fact]
    public void ProductsDraggedFromTheTrayArePlacedOnTheirSurfaceWithTheirModelAndWallArtMovesAlongTheWall()
    {
        using (AppScene scene = InMode("Furniture"))
        {
            // The room made 2.5 m wide, the most its dimensions step allows.
            scene.Do("call ProjectView RequestEditGrid");
            scene.Do("call RoomEditorViewComponent NextStep");
            // Each drag from the top to the bottom of the screen widens the room. Two drags reach
            // the 2.5 m limit.
            scene.Do("drag ScreenTransformGesture:PinchPanel 540,100 540,1900");
            scene.Do("drag ScreenTransformGesture:PinchPanel 540,100 540,1900");
            scene.Do("call RoomEditorViewComponent NextStep");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("FurnitureEditorView") && !scene.Do("screen").Contains("BusyDialog")));
            // The trailing DropZone names the target that the drag releases over.
            scene.Do("drag \"ProductSelectionButton:Kilim Rug\" 540,1800 300,500 DropZone");
            RoomObject rug = Objects.CurrentlySelectedRoomObject;
            // The rug's height must equal the floor surface's height.
            Assert.Equal(Singleton<ProjectEditor>.Instance.SharedRoomInstance.Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.position.y, rug.transform.position.y, 3);
            // The controller type is compared by name, so a renamed class fails this check.
            Assert.Equal("AreaRugController", rug.GetComponentInChildren<BaseGeometryController>().GetType().Name);

            scene.Do("drag \"ProductSelectionButton:Loft Sofa\" 540,1800 700,300 DropZone");
            RoomObject sofa = Objects.CurrentlySelectedRoomObject;
            // The sofa's model loads asynchronously, so this waits for the Loaded state with a
            // larger limit than the default.
            Assert.True(scene.RunUntil(() => sofa.LoadState == RoomObject.ContentState.Loaded, 60));
            // The dummy box's renderer is off once the model is shown. Taps still aim at the
            // dummy's position.
            Assert.False(sofa.RoomObjectDummy.GetComponent<MeshRenderer>().enabled);
            // A tap on its seat, the middle of its box, selects it.
            scene.Do("call TapGesture:TapPanel Tap 540,1900");
            scene.Do("call TapGesture:TapPanel Tap " + ScreenPoint(sofa.RoomObjectDummy.transform.position));
            Assert.Same(sofa, Objects.CurrentlySelectedRoomObject);
            scene.Do("call FurnitureEditorViewComponent DeleteRoomObjectButton");

            scene.Do("drag \"ProductSelectionButton:Forest Print\" 540,1800 300,1300 DropZone");
            RoomObject art = Objects.CurrentlySelectedRoomObject;
            Transform backWall = Singleton<ProjectEditor>.Instance.SharedRoomInstance.Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform;
            // The art was dropped at screen x 300, left of the 540 centre, so it lands on the left
            // of the room.
            Assert.True(art.transform.position.x < 0f);
            // The art faces along the back wall's normal, which is that wall's up vector.
            Assert.Equal(backWall.up.z, art.transform.forward.z, 3);
            // A tap on the placed art selects it, and a drag slides it along the wall.
            scene.Do("call TapGesture:TapPanel Tap 540,1900");
            string onArt = ScreenPoint(art.RoomObjectDummy.transform.position);
            scene.Do("call TapGesture:TapPanel Tap " + onArt);
            Assert.Same(art, Objects.CurrentlySelectedRoomObject);
            float x = art.transform.position.x;
            // The drag target is 20 units to the right of the art's dummy in world x, so the art's
            // x must grow.
            scene.Do("drag ScreenTransformGesture:PinchPanel " + onArt + " " + ScreenPoint(art.RoomObjectDummy.transform.position + new Vector3(20f, 0f, 0f)));
            Assert.True(art.transform.position.x > x);

            scene.Do("call FurnitureEditorViewComponent DeleteRoomObjectButton");
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            Assert.True(scene.RunUntil(() => Singleton<ApplicationModel>.Instance.CurrentViewController is ProjectsView));
            // The sofa and the art were deleted, so the saved view holds only the rug.
            Assert.Equal("ro-rug", Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().RoomObjects.Single().RoomObjectSelection.Product.Id);
        }
    }

    [Fact]
    public void ReflectionControlsSetTheSkyboxAndTheTappedCountersSmoothness()
    {
        using (AppScene scene = InMode("Counters"))
        {
            Assert.True(scene.RunUntil(() => Selected != null));
            Counter counter = Selected;
            string onCounter = ScreenPoint(counter.transform.position);
            // A tap on empty space must leave no counter selected before the counter is tapped
            // again.
            scene.Do("call TapGesture:TapPanel Tap 540,1900");
            Assert.Null(Selected);
            scene.Do("call TapGesture:TapPanel Tap " + onCounter);
            Assert.Same(counter, Selected);

            scene.Do("call CounterReflectionControls SelectHDRISkyboxButton");
            // Slider values are passed as arguments and checked exactly below: 0.5 becomes the
            // reflection intensity and 0.8 the material's _Glossiness.
            scene.Do("call CounterReflectionControls UpdateSkyboxReflectionFromSlider 0.5");
            scene.Do("call CounterReflectionControls UpdateCounterSmoothnessFromSlider 0.8");
            Assert.Same(((CounterReflectionControls)Player.Commands.Find("CounterReflectionControls")).HDRISkybox, RenderSettings.customReflection);
            Assert.Equal(0.5f, RenderSettings.reflectionIntensity);
            Assert.Equal(0.8f, counter.GetComponent<Renderer>().material.GetFloat("_Glossiness"));
        }
    }

    [Fact]
    public void PhotoLookIsSavedIntoTheRoomViewOnDoneResetOnlyResetsTheCurrentModeAndTheToolbarTogglesShadows()
    {
        using (AppScene scene = InMode("Tiles"))
        {
            RoomView view = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();
            // Brightness is set to 8 and warmth to 2, then Reset is pressed while warmth is the
            // current mode.
            scene.Do("call FilterEditorViewComponent ShowComponent false");
            scene.Do("call FilterEditorViewComponent ButtonBrightness");
            scene.Do("call SliderOnPointerUp set_value 8");
            scene.Do("call SliderOnPointerUp OnPointerUp null");
            scene.Do("call FilterEditorViewComponent ButtonWarmth");
            scene.Do("call SliderOnPointerUp set_value 2");
            scene.Do("call SliderOnPointerUp OnPointerUp null");
            scene.Do("call FilterEditorViewComponent ButtonReset");
            // The view still reads 0 before Done, so slider changes are not saved into the
            // RoomView until then.
            Assert.Equal(0f, view.GetBrightness());

            scene.Do("call FilterEditorViewComponent ButtonFilterEditDone");
            // After Done, brightness from the slider at 8 is kept as 0.6, while warmth is back at
            // its default. Reset therefore cleared only warmth, the current mode.
            Assert.Equal(0.6f, view.GetBrightness(), 3);
            Assert.Equal(Singleton<ProjectEditor>.Instance.DefaultFilterSettings.DefaultWarmth, view.GetWarmth());
            // The same 0.6 brightness reaches the render camera's colour grading.
            Assert.Equal(0.6f, Singleton<ProjectEditor>.Instance.RoomPainter.RenderCamera.GetComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>().colorGrading.basics.value, 3);
            Assert.Equal(1.3f, view.GetBrightnessCounters(), 3);

            // Turning shadows on sets 0.1 in both the view and the painting input image, and
            // switches the image to the downsample-blur-upsample strategy.
            scene.Do("call PaintingToolbar ShadowsEnabled true");
            PaintingInputImage photo = Singleton<ProjectEditor>.Instance.RoomPainter.InputImage;
            Assert.Equal(0.1f, view.GetShadows());
            Assert.Equal(0.1f, photo.ShadowMixingContribution);
            Assert.Equal(BlurStrategy.DownsampleBlurUpsample, photo.RenderStrategy);
        }
    }

    // A drag of the secondary scale button lengthens an L-shaped counter's arm by the drag's centimetres in the room
    // (200 cm for half the screen's height past the dead zone), and never below the least counter depth.
    [Fact]
    public void LShapeArmIsScaledInRoomCentimetresAndKeepsItsLeastLength()
    {
        using (AppScene scene = InMode("Counters"))
        {
            Assert.True(scene.RunUntil(() => Selected != null));
            scene.Do("call CounterToolbar ButtonCounterChoice");
            Counter counter = Selected;
            Transform arm = Selected.GetComponentInChildren<SubCounterExtendable>().transform;
            // The arm's lossyScale.z is its length in room units.
            float before = arm.lossyScale.z;
            // The drag covers 970 px, just over half of a 1920 px screen height, so the arm grows
            // by 200.
            scene.Do("drag GestureButton:SecondaryScaleGestureButton 900,300 900,1270");
            Assert.Equal(before + 200f, arm.lossyScale.z, 1);
            // Switching to Furniture and back must keep the same counter selected and the scaled
            // length.
            ToMode(scene, "Furniture");
            ToMode(scene, "Counters");
            Assert.Same(counter, Selected);
            Assert.Equal(before + 200f, arm.lossyScale.z, 1);

            // This long drag in the opposite direction would shrink the arm below zero, so the
            // length stops at MinCounterDepth.
            scene.Do("drag GestureButton:SecondaryScaleGestureButton 900,1800 900,0");
            Assert.Equal(Singleton<ProjectEditor>.Instance.DefaultCounterSettings.MinCounterDepth, arm.lossyScale.z, 1);
        }
    }
}
