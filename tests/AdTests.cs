/*
 * Tests the game's ads through the Driver's text screen: banners taking turns outside play,
 * retrying a failed banner load, the ad on every fourth launch and after levels two and four, and
 * a rewarded video closed early. Each test drives the game with Launch, Relaunch and Do commands
 * and checks the returned screen. Flags on GoogleMobileAd make the next banner load fail or the
 * next video close without a reward.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class AdTests
{
    /// <summary>
    /// Keeps the first seven characters of each line starting with "banner", so a screen with both
    /// banners gives "banner1,banner2" and one with none gives "".
    /// </summary>
    static string Banners(string screen) =>
        string.Join(",", screen.Split('\n').Where(line => line.StartsWith("banner")).Select(line => line.Substring(0, 7)));

    /// <summary>An interstitial or a rewarded video is on the screen.</summary>
    static bool ShowsAnAd(string screen) => screen.Contains("interstitial:") || screen.Contains("rewardedVideo:");

    [Fact]
    public void ABannerShowsOutsidePlayRefreshesAndTheTwoBannersTakeTurns()
    {
        Assert.Equal("banner1", Banners(Launch()));
        // At 59 seconds banner2 shows its first ad; at 60 banner1 is on its second.
        Assert.StartsWith("ad 1 ", Field(Do("wait 59"), "banner2"));
        Assert.StartsWith("ad 2 ", Field(Do("wait 1"), "banner1"));
        Assert.StartsWith("ad 2 ", Field(Do("wait 30"), "banner2"));
        Do("click btnNewGame", "click btnEasy");
        // No banner shows during play.
        Assert.Equal("", Banners(Do("wait 30")));
        // Pausing shows a banner twice, once as play stops and once under the popup; one stays.
        Assert.Equal("banner2", Banners(Do("click btnPause")));
        Assert.Equal("", Banners(Do("click btnLeft")));
    }

    [Fact]
    public void AFailedBannerLoadIsTriedAgainAfterTheRefreshPeriod()
    {
        Launch();
        // banner2's first load, half a period after the start, fails; it loads a period later and
        // shows on its next turn.
        GoogleMobileAd.FailNextBannerLoad = true;
        Do("wait 60");
        Assert.StartsWith("ad 1 ", Field(Do("wait 60"), "banner2"));
    }

    [Fact]
    public void EveryFourthLaunchShowsAnAdAtStart()
    {
        // The first three launches show no ad. The fourth does and resets GAMEAWAKE_COUNT to 0.
        foreach (var screen in new[] { Launch(), Relaunch(), Relaunch() })
            Assert.False(ShowsAnAd(screen));
        Assert.True(ShowsAnAd(Relaunch()));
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
        // Cells (3,4) and (4,4) then complete the level.
        ArrangeLastPair();
        var screen = Do("cell 3 4", "cell 4 4");
        Assert.Contains("Completed level: " + level, screen);
        Assert.Equal(ad, ShowsAnAd(screen));
    }

    [Fact]
    public void AVideoClosedWithoutRewardRunsTheFailure()
    {
        FillTables(1000);
        Do("click btnNewGame", "click btnEasy");
        Assert.True(UMController.Instance.IsRewardVideoLoaded);
        // With no turns left on a stuck board, closing the video without a reward must end in a
        // loss, and a new video is loaded afterwards.
        Game.RemainTurn = 0;
        ArrangeStuck();
        Do("cell 7 4", "cell 8 4");
        GoogleMobileAd.CloseNextVideoWithoutReward = true;
        var screen = Do("click btnLeft", "wait 3");
        Assert.Contains("txtContent: You Lose!!! / Your score: 2", screen);
        Assert.True(UMController.Instance.IsRewardVideoLoaded);
    }
}
