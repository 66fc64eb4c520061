/*
 * Opens the About view from the home view after one frame and expects the dump to show the
 * production environment label.
 */
using Xunit;

public class AboutTests
{
    [Fact]
    public void TheAboutViewShowsTheEnvironment()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 1");
            scene.Do("call NewProjectView TransitionToNewView AboutViewPrefab");
            Assert.Contains("EnvDisplay \"Environment: production\"", scene.Do("screen"));
        }
    }
}
