/*
 * Walks the view stack with call commands on each view's transitions and reads the current view
 * controller and the latest transition. One test goes forward and back, then presses back at home,
 * which must request quit. The other checks that back skips a view that died and that, with
 * history cleared, back leads home.
 */
using UnityEngine;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void ForwardAndBackKeepTheStackAndBackAtHomeQuits()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 1");
            ViewController home = scene.App.CurrentViewController;
            Assert.IsType<NewProjectView>(home);

            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            ViewController projects = scene.App.CurrentViewController;
            Assert.IsType<ProjectsView>(projects);
            // The latest transition records home as the view it came from.
            Assert.Same(home, scene.App.PeekLatestTransition().FromViewController);

            scene.Do("call ProjectsView TransitionBack");
            scene.Do("frames 1");
            Assert.Same(home, scene.App.CurrentViewController);
            // Unity's overloaded == reports a destroyed object as null, while Assert.Null would
            // only check the reference.
            Assert.True(projects == null);
            // Once back at home, the latest transition has no from view.
            Assert.Null(scene.App.PeekLatestTransition().FromViewController);
            Assert.False(PlayerLoop.QuitRequested);

            // Back from home with no history left requests quit.
            scene.Do("call NewProjectView TransitionBack");
            Assert.True(PlayerLoop.QuitRequested);
        }
    }

    [Fact]
    public void BackSkipsAViewThatDiedAndWithoutHistoryLeadsHome()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 1");
            ViewController home = scene.App.CurrentViewController;
            scene.Do("call NewProjectView TransitionToNewView MyProjectsViewPrefab");
            // The projects view is gone after moving to About, so back from About skips it and
            // lands on home.
            scene.Do("call ProjectsView TransitionToNewViewAndDie AboutViewPrefab");
            scene.Do("call AboutView TransitionBack");
            Assert.Same(home, scene.App.CurrentViewController);

            scene.Do("call NewProjectView TransitionToNewView AboutViewPrefab");
            // With history cleared, back from About still leads home rather than quitting.
            scene.App.ClearTransitionHistory();
            scene.Do("call AboutView TransitionBack");
            Assert.Same(home, scene.App.CurrentViewController);
            Assert.False(PlayerLoop.QuitRequested);
        }
    }
}
