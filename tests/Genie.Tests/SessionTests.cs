using System;
using Xunit;

public class SessionTests
{
    private const string LastSessionKey = "LastSessionTimePlayer";

    // Coming back to the app records the session; the app intro counts the days since (OnboardingTests).
    [Fact]
    public void ComingBackRecordsTheSession()
    {
        using (AppScene scene = new AppScene())
        {
            // Ten days back, so only a rewrite on resume brings it under a day; written with
            // ToString and read with Parse.
            LocalData.Instance.SetString(LastSessionKey, DateTime.Now.AddDays(-10).ToString());
            scene.Do("pause");
            scene.Do("resume");
            Assert.True((DateTime.Now - DateTime.Parse(LocalData.Instance.GetString(LastSessionKey, ""))).TotalDays < 1);
        }
    }
}
