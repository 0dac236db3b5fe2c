/*
 * Tests the local top-ten score tables for each difficulty, shown as "rank | name | score" rows,
 * along with entering a new high score and sending scores to the online leaderboard through the
 * game-service classes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class ScoreTests
{
    /// <summary>
    /// Each table row is a "PrefabEntry(Clone): " line, and the 20-character prefix is cut off.
    /// </summary>
    static string[] Rows(string screen) =>
        screen.Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("PrefabEntry(Clone): ")).Select(line => line.Substring(20)).ToArray();

    [Fact]
    public void TheRankButtonOpensTheHardTableAndNextAndBackCycleThePages()
    {
        Launch();
        var screen = Do("click btnRank");
        Assert.Equal("HARD", Field(screen, "TxtTitle"));
        Assert.Equal("No data", Field(screen, "TxtNodata"));
        Assert.Contains("banner1:", screen);
        Assert.Equal("EASY", Field(Do("click BtnNext"), "TxtTitle"));
        Assert.Equal("MEDIUM", Field(Do("click BtnNext"), "TxtTitle"));
        Assert.Equal("HARD", Field(Do("click BtnNext"), "TxtTitle"));
        Assert.Equal("MEDIUM", Field(Do("click BtnBack"), "TxtTitle"));
        Assert.DoesNotContain("TxtTitle", Do("click BtnClose"));

        FillTables(100);
        // The filled tables, from 100 down by tens, show ten rows and no "No data" text.
        screen = Do("click btnNewGame", "click btnEasy", "click btnRank");
        Assert.Equal("HARD", Field(screen, "TxtTitle"));
        Assert.Equal(new[] { "1 | P0 | 100", "2 | P1 | 90" }, Rows(screen).Take(2));
        Assert.Equal(10, Rows(screen).Length);
        Assert.Null(Field(screen, "TxtNodata"));
    }

    [Fact]
    public void ANewHighScoreIsEnteredUnderTheSavedNameAndKept()
    {
        NewGame();
        MatchHint();
        // With an empty table, two easy points count as a high score. The name field starts with
        // the default name, and an empty name disables confirm.
        var screen = Do("wait 600");
        Assert.Equal("2", Field(screen, "TxtScore"));
        Assert.Equal("[PikaPika]", Field(screen, "InputUsername"));
        Assert.Contains("[BtnConfirmNewScore]\n", screen);
        Assert.Contains("[BtnConfirmNewScore] (off)", Do("type "));
        Assert.Contains("[BtnConfirmNewScore]\n", Do("type Ann"));

        screen = Do("click BtnConfirmNewScore");
        Assert.Equal("EASY", Field(screen, "TxtTitle"));
        Assert.Equal(new[] { "1 | Ann | 2" }, Rows(screen));
        // Confirming opens that difficulty's table and plays a rewarded video; closing it asks for
        // the menu or a restart.
        Assert.Contains("rewardedVideo: rewarded video", screen);
        screen = Do("click BtnClose");
        Assert.Contains("txtContent: Back to Menu or Restart?", screen);
        Assert.Contains("[btnNewGame]", Do("click btnLeft"));

        Relaunch();
        Assert.Equal(new[] { "1 | Ann | 2" }, Rows(Do("click btnRank", "click BtnNext")));
        Do("click BtnClose", "click btnNewGame", "click btnEasy");
        // The name used last time is offered next time.
        Assert.Equal("[Ann]", Field(Do("wait 600"), "InputUsername"));
        Assert.Contains("[btnMedium]", Do("click BtnConfirmNewScore", "click BtnClose", "click btnRight"));
    }

    [Fact]
    public void AScoreGoesInOrderAfterEqualScoresAndTheEleventhIsCut()
    {
        FillTables(100);
        // A score of 10 equals the last of the ten entries and is not taken; 50 is.
        Assert.False(Game.Leaderboard.CheckNewScore(10, DifficultyLevel.Medium));
        Assert.True(Game.Leaderboard.CheckNewScore(50, DifficultyLevel.Medium));
        var rows = Rows(Do("type New", "click BtnConfirmNewScore"));
        // The new 50 goes after the existing 50, and P9's 10 drops off the end.
        Assert.Equal(new[] { "1 | P0 | 100", "2 | P1 | 90", "3 | P2 | 80", "4 | P3 | 70", "5 | P4 | 60", "6 | P5 | 50",
            "7 | New | 50", "8 | P6 | 40", "9 | P7 | 30", "10 | P8 | 20" }, rows);
        Assert.Equal("MEDIUM", Field(Do(), "TxtTitle"));
        Assert.Equal("1 | P0 | 100", Rows(Do("click BtnNext"))[0]);
    }

    [Fact]
    public void ScoresGoToTheOnlineLeaderboardAndTheRankingButtonShowsIt()
    {
        NewGame("btnDifficult");
        MatchHint();
        // A difficult pair scores 8. Three seconds after confirming, it is on the hard leaderboard
        // under the local player.
        Do("wait 600", "click BtnConfirmNewScore", "wait 3");
        var screen = Do("click BtnGoogleRanking");
        Assert.Equal("leaderboards: LeaderBoard_Hard local-player 8", Field(screen, "leaderboardsUI"));

        // The unlocked achievement appears once a moment has passed.
        UMController.Instance.UnlockAchiviement();
        Do();
        Assert.Contains(GooglePlayManager.Instance.Achievements, achievement => achievement.Id == "you_Achievement_id_here");
    }

    [Fact]
    public void SignedOutScoresAreDroppedAndTheRankingButtonSignsInFirst()
    {
        Launch();
        // While signed out, the confirmed score is not sent. The ranking button then connects
        // first and finds no scores.
        UM_GameServiceManager.Instance.Disconnect();
        Game.Leaderboard.CheckNewScore(30, DifficultyLevel.Easy);
        Do("click BtnConfirmNewScore");
        Assert.Empty(UM_GameServiceManager.Instance.Leaderboards);
        Assert.Equal("leaderboards: no scores", Field(Do("click BtnGoogleRanking"), "leaderboardsUI"));
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
    }
}
