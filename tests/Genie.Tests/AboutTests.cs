using Xunit;

public class AboutTests
{
    [Fact]
    public void TheEnvironmentAndTheBuildStringAreShown()
    {
        using (AppScene scene = new AppScene())
        {
            ServiceConfiguration.Instance.ShowBuildInfo = true;
            scene.Do("frames 1");
            Assert.Contains("\"production 1.0 (1)\"", scene.Do("screen"));

            scene.Do("call NewProjectView TransitionToNewView AboutViewPrefab");
            Assert.Contains("EnvDisplay \"Environment: production\"", scene.Do("screen"));
        }
    }
}
