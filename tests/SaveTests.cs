/*
 * Tests that a game is saved and restored when Relaunch reuses the same PlayerPrefs file.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class SaveTests
{
    /// <summary>
    /// Two medium pairs make 8 with one hint used. The game restores paused, with the board, icon
    /// pack and timer as they were, and the next pair brings the score to 12.
    /// </summary>
    [Fact]
    public void AGameInPlayIsResumedPausedAtTheNextStart()
    {
        NewGame("btnMedium");
        MatchHint();
        Do("click btnHint");
        MatchHint();
        var screen = Do("click btnChangeIconPack", "wait 20");
        var board = Board.CellItem.Select(cell => (cell.CellDeactived, cell.ItemIndex)).ToArray();
        var fill = Field(screen, "imgTimer");

        screen = Relaunch();
        Assert.Contains("txtContent: Paused...", screen);
        Assert.DoesNotContain("btnNewGame", screen);
        Assert.Equal("8", Field(screen, "txtScore"));
        Assert.Equal("10", Field(screen, "txtRemainTurn"));
        Assert.Equal("1", Field(screen, "txtHintQuantity"));
        Assert.Equal(DifficultyLevel.Medium, Game.DLevel);

        screen = Do("click btnLeft");
        Assert.Contains("board, icon pack 1:", screen);
        Assert.Equal(board, Board.CellItem.Select(cell => (cell.CellDeactived, cell.ItemIndex)));
        Assert.Equal(fill, Field(screen, "imgTimer"));
        Assert.Equal("12", Field(MatchHint(), "txtScore"));

        // Going home ends the saved game, so the next launch shows the menu.
        Do("click btnHome", "click btnLeft");
        Assert.Contains("[btnNewGame]", Relaunch());
    }

    /// <summary>
    /// A save made at the level-end dialog resumes into level 2 with 11 turns, the bonus added and
    /// a full board.
    /// </summary>
    [Fact]
    public void AGameSavedAtTheLevelEndResumesIntoTheNextLevel()
    {
        NewGame();
        ArrangeLastPair();
        Assert.Contains("Completed level: 1", Do("cell 3 4", "cell 4 4"));
        Relaunch();
        var screen = Do("click btnLeft");
        Assert.Equal(2, Game.Level);
        Assert.Equal("11", Field(screen, "txtRemainTurn"));
        Assert.True(int.Parse(Field(screen, "txtScore")) > 590);
        Assert.Equal(144, Board.CellItem.Count(cell => !cell.CellDeactived));
    }
}
