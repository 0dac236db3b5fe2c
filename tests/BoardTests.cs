/*
 * Tests the tile-matching board from a fresh launch through Driver. Where the layout matters, each
 * test deals the cells by hand with Arrange, then taps cells or buttons as typed commands and
 * reads the results from the screen text, ItemPanel and MainGameController. Cells sit on a
 * 16-wide, 9-row grid at index x + y * 16. The tests cover joining rules, the score per
 * difficulty, how cells slide after a match at each level, reshuffles and turns, hints and
 * rewarded videos, the countdown, and the end of a level or game.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class BoardTests
{
    /// <summary>
    /// The same pair scores 2, 4 or 8 points as the difficulty goes from easy to difficult.
    /// </summary>
    [Theory]
    [InlineData("btnEasy", "2")]
    [InlineData("btnMedium", "4")]
    [InlineData("btnDifficult", "8")]
    public void AJoinablePairIsClearedAndScoredAndOtherTapsAreIgnored(string difficulty, string score)
    {
        NewGame(difficulty);
        // The hint pair is taken because it is a joinable pair on the board as dealt.
        var (a, b) = (Board.HintItems[0].Coordinates, Board.HintItems[1].Coordinates);
        Assert.Contains("sfxSource played: Clicked", Do($"cell {a.x} {a.y}"));
        // Tapping the selected cell again does not add it twice, so the selection still holds one
        // cell.
        Do($"cell {a.x} {a.y}");
        Assert.Single(Board.ListCellSelected);
        var screen = Do($"cell {b.x} {b.y}");
        Assert.Contains("Correct", screen);
        Assert.Equal(score, Field(screen, "txtScore"));
        Assert.True(Board.HintItems[0].CellDeactived || Cell((int)a.x, (int)a.y).CellDeactived);
        // Execute is called directly because tapping a cleared cell gives a non-null result, which
        // Driver.Do would reject; the tap leaves nothing selected.
        Assert.NotNull(EngineLoop.Execute($"cell {a.x} {a.y}"));
        Assert.Empty(Board.ListCellSelected);
    }

    /// <summary>
    /// Each row places cells A and B, clears the listed "x y" cells and says whether B gets A's
    /// icon. Points counts the positions on the drawn line: 2 for a straight join, one more per
    /// turn, and 0 when no line is drawn.
    /// </summary>
    [Theory]
    [InlineData(3, 4, 6, 4, "4 4,5 4", true, 2)]          // straight, through cleared cells
    [InlineData(3, 2, 6, 4, "4 2,5 2,6 2,6 3", true, 3)]  // one turn
    [InlineData(3, 2, 6, 4, "4 2,4 3,4 4,5 4", true, 4)]  // two turns inside the board
    [InlineData(0, 2, 0, 6, "", true, 4)]                 // around the left edge
    [InlineData(3, 2, 9, 1, "3 0,3 1,9 0", true, 4)]      // around the top
    [InlineData(3, 2, 6, 4, "", true, 0)]                 // blocked
    [InlineData(3, 4, 4, 4, "", false, 0)]                // different icons
    public void APairIsJoinedByALineOfAtMostTwoTurns(int ax, int ay, int bx, int by, string cleared, bool sameIcon, int points)
    {
        NewGame();
        // RemoveEmptyEntries makes an empty string mean that no cell is cleared.
        var gaps = cleared.Split(',', System.StringSplitOptions.RemoveEmptyEntries);
        // B takes A's stuck icon only when sameIcon is set; every other cell keeps the stuck
        // pattern, so no other pair can be joined. For example, A at (3,4) gives B icon (3 + 64) %
        // 36 = 31.
        Arrange((x, y) => gaps.Contains(x + " " + y) ? null : x == bx && y == by && sameIcon ? Stuck(ax, ay) : Stuck(x, y));
        var (drawn, screen) = Link(ax, ay, bx, by);
        Assert.Equal(points, drawn);
        // Only a joined pair is cleared, and either way neither cell stays selected.
        Assert.Equal(points > 0, Cell(ax, ay).CellDeactived);
        Assert.Equal(points > 0, Cell(bx, by).CellDeactived);
        Assert.Contains(points > 0 ? "Correct" : "Incorrect", screen);
        Assert.Equal(points > 0 ? "2" : "0", Field(screen, "txtScore"));
        Assert.False(Cell(ax, ay).CellSelected || Cell(bx, by).CellSelected);
    }

    /// <summary>
    /// The level decides how cells move into the two gaps a match leaves. Each row names a cell
    /// whose icon is checked afterwards and the gaps that must then be cleared. For example, at
    /// level 4 (5,3) ends up with icon 19, which Stuck gives to (7,3): (7 + 48) % 36 = 19, so the
    /// row shifted left by two.
    /// </summary>
    [Theory]
    [InlineData(1, 5, 4, 33, "5 3,6 3")]   // cells stay
    [InlineData(2, 5, 3, 33, "5 8,6 8")]   // up
    [InlineData(3, 5, 3, 1, "5 0,6 0")]    // down
    [InlineData(4, 5, 3, 19, "14 3,15 3")] // left
    [InlineData(5, 6, 3, 16, "0 3,1 3")]   // right
    [InlineData(6, 5, 3, 19, "6 3,7 3")]   // the gaps go to the centre
    [InlineData(7, 6, 3, 16, "0 3,1 3")]   // the gaps go to the edges
    public void AfterAMatchTheLevelSlidesTheCells(int level, int x, int y, int icon, string gaps)
    {
        NewGame();
        // The level is set after the deal, before the match whose sliding it controls.
        Game.Level = level;
        // (5,3) and (6,3) make the pair; (14,0) and (15,0) one more, so that no reshuffle follows.
        Arrange((cx, cy) => cx == 6 && cy == 3 ? 17 : cx == 15 && cy == 0 ? 14 : Stuck(cx, cy));
        // Stuck gives (5,3) icon (5 + 48) % 36 = 17, the same as the 17 placed at (6,3). Each
        // Remove drops one occurrence, so the two calls take out the pair, and the rest must only
        // move, never change.
        var icons = Board.CellItem.Select(cell => cell.ItemIndex).OrderBy(i => i).ToList();
        icons.Remove(17);
        icons.Remove(17);
        Link(5, 3, 6, 3);
        Assert.Equal(icon, Cell(x, y).ItemIndex);
        foreach (var gap in gaps.Split(',').Select(g => g.Split(' ').Select(int.Parse).ToArray()))
            Assert.True(Cell(gap[0], gap[1]).CellDeactived);
        // Sorted, the icons left on the board must equal the dealt ones minus the pair.
        Assert.Equal(icons, Board.CellItem.Where(cell => !cell.CellDeactived).Select(cell => cell.ItemIndex).OrderBy(i => i));
    }

    /// <summary>
    /// ArrangeStuck leaves only (7,4)–(8,4) joinable. Once that pair is cleared, a reshuffle costs
    /// one of the ten turns and leaves a joinable hint pair of uncleared cells.
    /// </summary>
    [Fact]
    public void AStuckBoardIsReshuffledForATurn()
    {
        NewGame();
        ArrangeStuck();
        var screen = Do("cell 7 4", "cell 8 4");
        Assert.Equal("9", Field(screen, "txtRemainTurn"));
        Assert.Contains("Random", screen);
        Assert.True(Cell(7, 4).CellDeactived && Cell(8, 4).CellDeactived);
        // 144 dealt cells minus the cleared pair: the reshuffle moves icons but clears none.
        Assert.Equal(142, Board.CellItem.Count(cell => !cell.CellDeactived));
        Assert.Equal(Board.HintItems[0].ItemIndex, Board.HintItems[1].ItemIndex);
        Assert.DoesNotContain(Board.HintItems, cell => cell.CellDeactived);
    }

    /// <summary>
    /// With no turns left, being stuck offers a video that btnLeft accepts. Three seconds later the
    /// dialog is gone, the turn count still reads 0 and the clock runs.
    /// </summary>
    [Fact]
    public void OutOfTurnsAVideoBuysOneMoreTurnOncePerLevel()
    {
        NewGame();
        Game.RemainTurn = 0;
        ArrangeStuck();
        var screen = Do("cell 7 4", "cell 8 4");
        Assert.Contains("txtContent: Watch video to get one more turn?", screen);
        screen = Do("click btnLeft");
        Assert.Contains("rewardedVideo: rewarded video", screen);
        screen = Do("wait 3");
        Assert.DoesNotContain("txtContent", screen);
        Assert.Equal("0", Field(screen, "txtRemainTurn"));
        // The timer fill must change over ten seconds, which shows the clock runs again after the
        // video.
        Assert.NotEqual(Field(screen, "imgTimer"), Field(Do("wait 10"), "imgTimer"));

        // This is the same level, so the one video is spent. A second stuck board ends the game
        // with two easy pairs' 4 points.
        ArrangeStuck();
        screen = Do("cell 7 4", "cell 8 4");
        Assert.DoesNotContain("Watch video", screen);
        Assert.Contains("GameOver", screen);
        Assert.Equal("4", Field(screen, "TxtScore"));
    }

    [Fact]
    public void RefusingTheExtraTurnEndsTheGame()
    {
        // The tables are filled high, so 2 points is not a new high score and the lose dialog
        // comes up instead of name entry.
        FillTables(1000);
        Do("click btnNewGame", "click btnEasy");
        Game.RemainTurn = 0;
        ArrangeStuck();
        Do("cell 7 4", "cell 8 4");
        // btnRight refuses the video offer.
        var screen = Do("click btnRight");
        Assert.Contains("txtContent: You Lose!!! / Your score: 2", screen);
        Assert.False(Game.IsPlaying);
    }

    [Fact]
    public void HintsMarkAJoinablePairAndAVideoBuysOneAtZero()
    {
        NewGame();
        // Using a hint lowers the count from 2 to 1 and lights the frames of exactly the two hint
        // cells.
        var screen = Do("click btnHint");
        Assert.Equal("1", Field(screen, "txtHintQuantity"));
        Assert.All(Board.HintItems, cell => Assert.True(cell.ImgFrame.enabled));
        Assert.Equal(2, Board.CellItem.Count(cell => cell.ImgFrame.enabled));
        Assert.Equal("2", Field(MatchHint(), "txtScore"));
        // For 59 seconds after the match the question mark does not show; one second later it
        // scales.
        Assert.DoesNotContain("rtfQuestionMark", Do("wait 59"));
        Assert.Contains("rtfQuestionMark: scale", Do("wait 1"));

        // Using the last hint shows the count as "+"; the next click plays a video, and three
        // seconds later one hint is back.
        Assert.Equal("+", Field(Do("click btnHint"), "txtHintQuantity"));
        Assert.Contains("rewardedVideo", Do("click btnHint"));
        Assert.Equal("1", Field(Do("wait 3"), "txtHintQuantity"));
    }

    [Fact]
    public void VideosAddAtMostThreeHintsALevel()
    {
        NewGame();
        // Both starting hints are spent, so each loop pass starts at "+".
        var screen = Do("click btnHint", "click btnHint");
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("+", Field(screen, "txtHintQuantity"));
            // Clicking plays the video, and after three seconds one hint is granted.
            Assert.Equal("1", Field(Do("click btnHint", "wait 3"), "txtHintQuantity"));
            screen = Do("click btnHint");
        }
        // After the third video the count stays 0 instead of "+", and the button is disabled.
        Assert.Equal("0", Field(screen, "txtHintQuantity"));
        Assert.Contains("[btnHint] (off)", screen);
    }

    [Fact]
    public void AtTheEndOfTheCountdownTheGameIsLost()
    {
        FillTables(1000);
        // The easy countdown shows 0% at 598.5 seconds without losing. Two seconds more end the
        // game with score 0, which the filled tables keep off the high-score entry.
        var screen = Do("click btnNewGame", "click btnEasy", "wait 598.5");
        Assert.Equal("0%", Field(screen, "imgTimer"));
        Assert.DoesNotContain("You Lose", screen);
        screen = Do("wait 2");
        Assert.Contains("txtContent: You Lose!!! / Your score: 0", screen);
        Assert.Contains("[btnLeft: Menu]", screen);
        Assert.Contains("[btnRight: Restart]", screen);
        Assert.Contains("GameOver", screen);
        // Restart leads to the difficulty choice.
        Assert.Contains("[btnMedium]", Do("click btnRight"));
        // A lost game is not resumed: the next launch opens the menu.
        Assert.Contains("[btnNewGame]", Relaunch());
    }

    [Fact]
    public void AClearedBoardEndsTheLevelWithItsBonus()
    {
        NewGame();
        ArrangeLastPair();
        var screen = Do("cell 3 4", "cell 4 4");
        var content = Field(screen, "txtContent");
        Assert.StartsWith("Completed level: 1 / Bonus score: ", content);
        // The bonus is the number after the last ": ".
        int bonus = int.Parse(content.Split(": ").Last());
        Assert.InRange(bonus, 590, 600);
        Assert.Contains("[btnLeft: Next level]", screen);
        Assert.Contains("Finish", screen);

        screen = Do("click btnLeft");
        // The next level keeps the score plus bonus, gets 11 turns, two hints and a full timer,
        // and deals a full board.
        Assert.Equal((2 + bonus).ToString(), Field(screen, "txtScore"));
        Assert.Equal("11", Field(screen, "txtRemainTurn"));
        Assert.Equal("2", Field(screen, "txtHintQuantity"));
        Assert.Equal("100%", Field(screen, "imgTimer"));
        Assert.Equal(2, Game.Level);
        Assert.Equal(144, Board.CellItem.Count(cell => !cell.CellDeactived));
    }

    /// <summary>
    /// Level 7 is the last: clearing it shows You Win. On medium the coefficient is 2, so a pair is
    /// 4, the bonus is 590–600 times 2, and the ten turns left add 10 × 2 × 30 = 600, which gives
    /// 1784 to 1804.
    /// </summary>
    [Fact]
    public void AfterLevelSevenEachTurnLeftAddsThirtyTimesTheCoefficient()
    {
        FillTables(100000);
        Do("click btnNewGame", "click btnMedium");
        Game.Level = 7;
        ArrangeLastPair();
        var content = Field(Do("cell 3 4", "cell 4 4"), "txtContent");
        Assert.StartsWith("You Win!!! / Your score: ", content);
        Assert.InRange(int.Parse(content.Split(": ").Last()), 4 + 590 * 2 + 10 * 2 * 30, 4 + 600 * 2 + 10 * 2 * 30);
        Assert.Contains("[btnNewGame]", Relaunch());
    }
}
