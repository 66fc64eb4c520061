using System;
using System.Reflection;
using Xunit;

public class SessionTests
{
    private const string LastSessionKey = "LastSessionTimePlayer";

    private static int DaysSinceLastSession
    {
        get { return (int)typeof(ApplicationModel).GetProperty("DaysSinceLastSession", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
    }

    [Fact]
    public void DaysSinceTheLastSessionAreKeptAcrossStarts()
    {
        using (AppScene scene = new AppScene())
        {
            LocalData.Instance.SetString(LastSessionKey, DateTime.Now.AddDays(-10).ToString());
            scene.Start();
            Assert.Equal(10, DaysSinceLastSession);
            scene.Start();
            Assert.Equal(0, DaysSinceLastSession);

            LocalData.Instance.SetString(LastSessionKey, DateTime.Now.AddDays(-10).ToString());
            scene.Do("pause");
            scene.Do("resume");
            scene.Start();
            Assert.Equal(0, DaysSinceLastSession);

            LocalData.Instance.SetString(LastSessionKey, "not a date");
            scene.Start();
            Assert.True(DaysSinceLastSession > 365);
        }
    }
}
