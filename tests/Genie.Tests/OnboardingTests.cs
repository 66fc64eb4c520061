/*
 * Checks the first-run help: the app intro carousel, the per-screen intro dialogs and the camera
 * roll help. Each test reads the screen dump after call commands. Restarts go through Reopen,
 * which clears the app's static flags with NewProcess before Start, so a restart behaves like a
 * fresh launch while keeping stored data. One test moves the stored last session time back to test
 * the week-away rule.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class OnboardingTests
{
    [Fact]
    public void AppIntroShowsUntilHiddenThenAgainOnlyAfterAWeekAway()
    {
        using (AppScene scene = new AppScene())
        {
            // Statics left from earlier tests in the same process would otherwise keep the intro
            // hidden.
            NewProcess();
            Assert.True(scene.RunUntil(() => Showing(scene, "AppIntro")));
            // Left before it is gone through, it shows again at the next start.
            Reopen(scene);
            Assert.True(scene.RunUntil(() => Showing(scene, "AppIntro")));
            // Reaching page 2 does not end the intro. Page 3 and Hide do, and the stored show
            // count becomes 1.
            scene.Do("call FeatureIntroducerController PageControllerPageChanged 2");
            Assert.True(Showing(scene, "AppIntro"));
            scene.Do("call FeatureIntroducerController PageControllerPageChanged 3");
            scene.Do("call FeatureIntroducerController Hide");
            Assert.False(Showing(scene, "AppIntro"));
            Assert.Equal(1, LocalData.Instance.GetInt("FeatureIntroTimesShown-", 0));

            // The start recorded the session: reopened the same day, the intro stays away.
            Reopen(scene);
            scene.Do("frames 30");
            Assert.False(Showing(scene, "AppIntro"));

            // Putting the last session eight days back makes the next start count as a week away.
            LocalData.Instance.SetString("LastSessionTimePlayer", DateTime.Now.AddDays(-8).ToString());
            Reopen(scene);
            Assert.True(scene.RunUntil(() => Showing(scene, "AppIntro")));
        }
    }

    [Fact]
    public void ScreenIntroShowsAfterTheAppIntroUntilClosedOnce()
    {
        using (AppScene scene = new AppScene())
        {
            NewProcess();
            Assert.True(scene.RunUntil(() => Showing(scene, "AppIntro")));
            // The screen intro waits until the app intro is hidden.
            Assert.False(Showing(scene, "IntroDialog"));
            scene.Do("call FeatureIntroducerController Hide");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("HeaderField \"IntroDialog/HomeView/Header\"")));

            // Left open, it goes with the home view; a project's painting intro goes with the project, and My
            // Projects shows its own.
            scene.Do("call NewProjectView TransitionToNewView SampleProjectsView");
            scene.Do("frames 10");
            scene.Do("call ProjectSelectButton Select");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("IntroDialog/PaintingEditorView/Header")));
            scene.Do("call ScreenIntroDialogController:\"IntroDialog/PaintingEditorView/Header\" CloseDialog");
            scene.Do("call ProjectView SaveProjectAndFinishEditing");
            scene.Do("frames 60");
            // Exactly one My Projects header shows, so the painting intro closed with the project
            // and did not stack.
            Assert.Single(Regex.Matches(scene.Do("screen"), "HeaderField \"IntroDialog/MyProjectsView/Header\""));
            scene.Do("call ScreenIntroDialogController CloseDialog");
            scene.Do("frames 1");
            Assert.False(Showing(scene, "IntroDialog"));
            // Closing it once stores 1 under that PlayerPrefs key, which keeps it from coming
            // back.
            Assert.Equal(1, PlayerPrefs.GetInt("IntroDialogScrMyProjectsView", 0));
        }
    }

    [Fact]
    public void WhenTheInternetCheckFailsTheIntroDialogGivesWayToTheAlert()
    {
        using (AppScene scene = new AppScene())
        {
            NewProcess();
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable() && Showing(scene, "AppIntro")));
            scene.Do("call FeatureIntroducerController Hide");
            Assert.True(scene.RunUntil(() => Showing(scene, "IntroDialog")));

            // Disposing the server makes the internet check fail on the next view.
            scene.Server.Dispose();
            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("Sorry - we can't reach the internet")));
            Assert.False(Showing(scene, "IntroDialog"));
        }
    }

    [Fact]
    public void CameraRollHelpWelcomesTwiceThenStartsAtItsFirstStep()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 2");
            // Passing true finds the help component while it is still inactive.
            CameraRollAssistance help = UnityEngine.Object.FindObjectOfType<NewProjectView>().GetComponentInChildren<CameraRollAssistance>(true);
            scene.Do("call CameraRollAssistance DisplayHelp");
            Assert.True(help.Panels[0].activeSelf);
            scene.Do("call CameraRollAssistance NextPanelButton");
            Assert.True(help.Panels[1].activeSelf && !help.Panels[0].activeSelf);
            // Three Next presses go past the last panel and hide the help.
            scene.Do("call CameraRollAssistance NextPanelButton");
            scene.Do("call CameraRollAssistance NextPanelButton");
            Assert.False(help.gameObject.activeSelf);

            scene.Do("call CameraRollAssistance DisplayHelp");
            Assert.True(help.Panels[0].activeSelf);
            scene.Do("call CameraRollAssistance HideHelp");
            // After the second welcome, hiding and reopening starts at panel 1 rather than the
            // welcome at panel 0.
            scene.Do("call CameraRollAssistance DisplayHelp");
            Assert.True(help.Panels[1].activeSelf && !help.Panels[0].activeSelf);
        }
    }

    // A new process forgets what the app kept in statics: the intro shown this session, the dialog showing.
    private static void NewProcess()
    {
        // Reflection reaches private static fields, so these strings must match the field names
        // exactly.
        typeof(FeatureIntroducerController).GetField("ShownInThisSession", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(ScreenIntroDialogController).GetField("currentlyShowing", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
    }

    private static void Reopen(AppScene scene)
    {
        NewProcess();
        scene.Start();
    }

    private static bool Showing(AppScene scene, string name)
    {
        // Matches only a line that is the name alone, with optional indent and (Clone) suffix. For
        // example, "  AppIntro(Clone)" counts, but a HeaderField line containing the name does
        // not.
        return Regex.IsMatch(scene.Do("screen"), "^ *" + name + "(\\(Clone\\))?$", RegexOptions.Multiline);
    }
}
