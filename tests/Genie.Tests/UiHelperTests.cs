using UnityEngine;
using Xunit;

public class UiHelperTests
{
    [Fact]
    public void DesignBrowserPromoButtonShowsTheAppClientsVideoAndPlaysIt()
    {
        using (AppScene scene = new AppScene())
        {
            Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
            Handheld.PlayedMovies.Clear();
            scene.Do("call NewProjectView TransitionToNewView DesignBrowserViewPrefab");
            Assert.True(scene.RunUntil(() => Object.FindObjectOfType<PromoVideoButton>() != null));
            Assert.Equal("Genie", Object.FindObjectOfType<PromoVideoButton>().Name.text);
            scene.Do("call PagedDesignBrowserView PlayPromoVideo");
            Assert.Equal(scene.ApiUrl + "/files/promo.mp4", Assert.Single(Handheld.PlayedMovies));
        }
    }
}
