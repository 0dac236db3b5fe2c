using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class AdTests
{
    static string Banners(string screen) =>
        string.Join(",", screen.Split('\n').Where(line => line.StartsWith("banner")).Select(line => line.Substring(0, 7)));

    [Fact]
    public void ABannerShowsOutsidePlayRefreshesAndTheTwoBannersTakeTurns()
    {
        Assert.Equal("banner1", Banners(Launch()));
        Assert.StartsWith("ad 1 ", Field(Do("wait 59"), "banner1"));
        Assert.StartsWith("ad 2 ", Field(Do("wait 1"), "banner1"));
        Do("click btnNewGame", "click btnEasy");
        Assert.Equal("", Banners(Do("wait 30")));
        // Pausing shows a banner twice, once as play stops and once under the popup: each banner once.
        Assert.Equal("banner1,banner2", Banners(Do("click btnPause")));
        Assert.Equal("", Banners(Do("click btnLeft")));
    }

    [Fact]
    public void EveryFourthLaunchShowsAnAdAtStart()
    {
        foreach (var screen in new[] { Launch(), Relaunch(), Relaunch() })
            Assert.DoesNotContain("interstitial:", screen.Replace("rewardedVideo:", "interstitial:"));
        Assert.Contains("interstitial:", Relaunch().Replace("rewardedVideo:", "interstitial:"));
        Assert.Equal(0, PlayerPrefs.GetInt("GAMEAWAKE_COUNT"));
    }

    [Theory]
    [InlineData(2, true)]
    [InlineData(3, false)]
    [InlineData(4, true)]
    public void AnAdFollowsLevelsTwoAndFour(int level, bool ad)
    {
        NewGame();
        Game.Level = level;
        Arrange((x, y) => y == 4 && (x == 3 || x == 4) ? 5 : null);
        var screen = Do("cell 3 4", "cell 4 4").Replace("rewardedVideo:", "interstitial:");
        Assert.Contains("Completed level: " + level, screen);
        Assert.Equal(ad, screen.Contains("interstitial:"));
    }

    [Fact]
    public void AVideoClosedWithoutRewardRunsTheFailure()
    {
        FillTables(1000);
        Do("click btnNewGame", "click btnEasy");
        Assert.True(UMController.Instance.IsRewardVideoLoaded);
        Game.RemainTurn = 0;
        Arrange((x, y) => y == 4 && x == 8 ? 35 : Stuck(x, y));
        Do("cell 7 4", "cell 8 4");
        GoogleMobileAd.CloseNextVideoWithoutReward = true;
        var screen = Do("click btnLeft", "wait 3");
        Assert.Contains("txtContent: You Lose!!! / Your score: 2", screen);
        Assert.True(UMController.Instance.IsRewardVideoLoaded);
    }
}
