using UnityEngine;
using Xunit;

public class HelpTests
{
    [Fact]
    public void HelpButtonShowsEachViewsPanelAtItsTargetsUntilTheOverlayIsTapped()
    {
        using (AppScene scene = new AppScene())
        {
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
            scene.Do("call HelpToggle OnPointerClick null");
            Assert.True(Help.Instance.NewHelpOverlayPanel.activeSelf);
            NewProjectView home = Object.FindObjectOfType<NewProjectView>();
            AssertPanel("NewProjectHelpPanel", home.HelpPanelTargetsNewProject);

            // Help stays on: the view shown brings its panel, the view left takes its own away.
            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            scene.Do("frames 5");
            AssertPanel("HomeHelpPanel", Object.FindObjectOfType<ProjectsView>().GetComponent<HelpPanelTargets>());
            scene.Do("call ProjectsView TransitionBack");
            scene.Do("frames 5");
            AssertPanel("NewProjectHelpPanel", home.HelpPanelTargetsNewProject);

            scene.Do("call NewProjectView TransitionToNewView DefaultMaterialBrowserPrefab");
            // Once the first page shows, the second target is its first tile's like button.
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("Blue Mosaic")));
            scene.Do("frames 1");
            HelpPanels panel = AssertPanel("MaterialBrowserHelpPanel", Object.FindObjectOfType<PagedMaterialBrowserView>().HelpPanelTargetsMaterials);
            Assert.Same(Object.FindObjectOfType<MaterialBrowserButton>().favoriteButton.transform.GetChild(0), panel.ResizableHelpDialogs[1].HelpTargetRectTransform);

            scene.Do("call Help OverlayPanelTapped");
            scene.Do("frames 1");
            Assert.False(Help.Instance.NewHelpOverlayPanel.activeSelf);
            Assert.Empty(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<HelpPanels>());
            Assert.False(ProjectEditor.Instance.Settings.DefaultHelpSettings.IsHelpOn);
            Assert.False(Object.FindObjectOfType<PagedMaterialBrowserView>().GetComponentInChildren<HelpToggle>().isOn);

            // A target left unset leaves its dialog as it is; the dialogs after it still get theirs.
            RectTransform[] targets = Object.FindObjectOfType<PagedMaterialBrowserView>().HelpPanelTargetsMaterials.HelpPanelRectTransformTargets;
            targets[0] = null;
            scene.Do("call HelpToggle OnPointerClick null");
            scene.Do("frames 1");
            panel = Assert.Single(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<HelpPanels>());
            Assert.Same(targets[1], panel.ResizableHelpDialogs[1].HelpTargetRectTransform);
        }
    }

    [Fact]
    public void ProjectViewHelpShowsTheLessonOfItsModeWhoseStepsItsButtonsAffirm()
    {
        using (AppScene scene = ProjectsTests.Started())
        {
            ProjectsTests.OpenSample(scene);
            scene.Do("call HelpToggle OnPointerClick null");
            SequenceHelpPanel lesson = AssertLesson("TileHelpPanel");
            // Picking a tile in the tray is the tile lesson's first step.
            scene.Do("call Toggle:ProductSelectionButton(Clone) OnPointerClick null");
            Assert.True(lesson.HelpSteps[0].Affirmation.activeSelf);
            // Its next step: turning the tiles.
            scene.Do("call SequenceHelpPanel AffirmationCompleted 0");
            scene.Do("call PaintingToolbar ButtonRotate");
            Assert.True(lesson.HelpSteps[1].Affirmation.activeSelf);

            scene.Do("call ProjectView RequestEditGrid");
            scene.Do("frames 1");
            AssertLesson("RoomEditorComboHelpPanel");
            scene.Do("call ProjectView RequestReturnToLastDecorateMode");
            scene.Do("frames 1");
            AssertLesson("TileHelpPanel");
            scene.Do("call ExpandableTrayModeControl OnChoiceTapped SelectedChoice");
            scene.Do("frames 30");
            scene.Do("call ExpandableTrayModeControl OnChoiceTapped Counters");
            scene.Do("frames 30");
            lesson = AssertLesson("CounterHelpPanel");
            // While help is on, the browser button is the lesson's first step rather than a way out.
            scene.Do("call ProjectView ShowMaterialBrowser");
            scene.Do("frames 5");
            Assert.True(lesson.HelpSteps[0].Affirmation.activeSelf);
            Assert.Equal("ProjectView", ProjectsTests.CurrentView);

            // The filter panel shown brings its own help, and takes it away when hidden.
            scene.Do("call FilterEditorViewComponent ShowComponent false");
            scene.Do("frames 1");
            Assert.Equal("FilterHelpPanel(Clone)", Assert.Single(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<HelpPanels>()).name);
            scene.Do("call FilterEditorViewComponent HideComponent false");
            scene.Do("frames 1");
            Assert.Empty(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<HelpPanels>());

            // Leaving the project clears its lesson; the projects list brings its own panel.
            scene.Do("call ProjectView RequestEditGrid");
            scene.Do("call ProjectView CleanupProjectAndTransitionBack");
            Assert.True(scene.RunUntil(() => ProjectsTests.CurrentView == "ProjectsView"));
            scene.Do("frames 1");
            Assert.Null(Object.FindObjectOfType<SequenceHelpPanel>());
            AssertPanel("HomeHelpPanel", Object.FindObjectOfType<ProjectsView>().GetComponent<HelpPanelTargets>());
        }
    }

    // The one lesson showing, at its first step.
    private static SequenceHelpPanel AssertLesson(string name)
    {
        SequenceHelpPanel lesson = Assert.Single(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<SequenceHelpPanel>());
        Assert.Equal(name + "(Clone)", lesson.name);
        Assert.True(lesson.HelpSteps[0].Message.activeSelf);
        return lesson;
    }

    // The one help panel showing is the view's, and its dialogs point at the view's targets.
    private static HelpPanels AssertPanel(string name, HelpPanelTargets targets)
    {
        HelpPanels panel = Assert.Single(ProjectEditor.Instance.HelpOverlayView.GetComponentsInChildren<HelpPanels>());
        Assert.Equal(name + "(Clone)", panel.name);
        Assert.Same(targets.HelpPanelRectTransformTargets[0], panel.ResizableHelpDialogs[0].HelpTargetRectTransform);
        return panel;
    }
}
