/*
 * Tests the main menu and the in-game menu buttons, each starting from a fresh launch and checking
 * the screen text: "name: value" fields, "[button]" entries and the state of the sound sources.
 * They cover mute settings kept in PlayerPrefs across Relaunch, exit confirmation, the deal for
 * each difficulty, pause, restart, going home and icon packs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVex.Games.Pikachu;
using static Driver;

public class MenuTests
{
    [Fact]
    public void LaunchShowsTheMenuWithItsSongAndTheStoredMuteSettings()
    {
        var screen = Launch();
        Assert.Contains("txtGameName: Onet Pikachu Classic", screen);
        foreach (var button in new[] { "[btnNewGame]", "[btnSetting]", "[btnRank]", "[btnExit]" }) Assert.Contains(button, screen);
        // The newline right after "playing" shows there is no "(muted)" suffix.
        Assert.Contains("songSource: MenuSongBG playing\n", screen);

        // Storing 1 under KEY_SONG before the next launch makes the menu song start muted.
        PlayerPrefs.SetInt(GameConfigs.KEY_SONG, 1);
        Assert.Contains("songSource: MenuSongBG playing (muted)", Relaunch());
    }

    [Fact]
    public void SettingsMuteTheSoundAreKeptAndStayInStepWithTheGame()
    {
        Launch();
        // The toggle reading "on" means sound effects are muted, as the "(muted)" click shows
        // after confirming.
        Assert.Contains("[toggleSfx: on]", Do("click btnSetting", "click toggleSfx"));
        Assert.DoesNotContain("toggleSfx", Do("click btnConfirmSetting"));
        Assert.Contains("sfxSource played: Clicked (muted)", Do("click btnNewGame"));

        // Relaunch keeps the same PlayerPrefs file, so the sound-effect setting survives.
        Relaunch();
        Assert.Contains("[toggleSfx: on]", Do("click btnSetting"));
        var screen = Do("click btnConfirmSetting", "click btnNewGame", "click btnEasy");
        // The in-game toggles show the stored settings: effects muted, song not.
        Assert.Contains("[toggleSfx: on]", screen);
        Assert.Contains("[toggleSong: off]", screen);
        // Muting the song in game is stored too, and the menu settings then show it.
        Assert.Contains("songSource: BGMusic playing (muted)", Do("click toggleSong"));
        Assert.Contains("[toggleSong: on]", Do("click btnHome", "click btnLeft", "click btnSetting"));
    }

    [Fact]
    public void ExitAsksFirstNoClosesAndYesQuits()
    {
        Launch();
        var screen = Do("click btnExit");
        Assert.Contains("txtContent: Do you really want to quit game?", screen);
        Assert.Contains("[btnLeft: Yes]", screen);
        Assert.Contains("[btnRight: No]", screen);
        screen = Do("click btnRight");
        Assert.DoesNotContain("txtContent", screen);
        Assert.Contains("[btnNewGame]", screen);
        // On the exit dialog btnLeft is Yes, which quits; during a game the same dialog appears.
        Do("click btnExit", "click btnLeft");
        Assert.True(EngineLoop.HasQuit);

        NewGame();
        Assert.Contains("quit game?", Do("click btnExit"));
        Do("click btnLeft");
        Assert.True(EngineLoop.HasQuit);
    }

    [Theory]
    [InlineData("btnEasy", DifficultyLevel.Easy)]
    [InlineData("btnMedium", DifficultyLevel.Medium)]
    [InlineData("btnDifficult", DifficultyLevel.Difficult)]
    public void NewGameDealsLevelOneInPairs(string button, DifficultyLevel level)
    {
        NewGame(button);
        var screen = Do();
        Assert.Equal(level, Game.DLevel);
        Assert.Equal(1, Game.Level);
        Assert.Equal("0", Field(screen, "txtScore"));
        Assert.Equal("10", Field(screen, "txtRemainTurn"));
        Assert.Equal("2", Field(screen, "txtHintQuantity"));
        Assert.Equal("100%", Field(screen, "imgTimer"));
        Assert.Contains("songSource: BGMusic playing", screen);
        // The banner shows in the menu (see the home test) but not during play.
        Assert.DoesNotContain("banner1:", screen);
        Assert.DoesNotContain("btnNewGame", screen);
        Assert.All(Board.CellItem, cell => Assert.False(cell.CellDeactived));
        // Every icon appears an even number of times, so the 144-cell board is dealt in pairs with
        // none cleared.
        Assert.All(Board.CellItem.GroupBy(cell => cell.ItemIndex), icon => Assert.True(icon.Count() % 2 == 0));
    }

    [Fact]
    public void PauseHidesTheBoardAndStopsTheClockUntilResume()
    {
        NewGame();
        var screen = Do("click btnPause");
        Assert.Contains("txtContent: Paused...", screen);
        Assert.Contains("[btnLeft: Resume]", screen);
        // While paused, the board line is gone from the screen and the timer fill does not move
        // over 30 seconds.
        Assert.DoesNotContain("board,", screen);
        Assert.Contains("songSource: BGMusic paused", screen);
        var fill = Field(screen, "imgTimer");
        Assert.Equal(fill, Field(Do("wait 30"), "imgTimer"));

        screen = Do("click btnLeft");
        Assert.Contains("board,", screen);
        Assert.DoesNotContain("Paused", screen);
        Assert.Equal(fill, Field(screen, "imgTimer"));
        // After resuming, 60 seconds take 10% off the fill, which is a 600-second easy countdown.
        Assert.Equal("90%", Field(Do("wait 60"), "imgTimer"));
    }

    [Fact]
    public void RestartAsksThenDealsANewGameFromTheDifficultyChoice()
    {
        NewGame();
        // A scored pair first, so that the reset to 0 after restart can be seen.
        Assert.Equal("2", Field(MatchHint(), "txtScore"));
        var screen = Do("click btnRestart");
        Assert.Contains("txtContent: Do you really want to Restart?", screen);
        screen = Do("click btnLeft");
        Assert.Contains("[btnMedium]", screen);
        screen = Do("click btnMedium");
        Assert.Equal("0", Field(screen, "txtScore"));
        Assert.Equal(DifficultyLevel.Medium, Game.DLevel);
        Assert.All(Board.CellItem, cell => Assert.False(cell.CellDeactived));
    }

    [Fact]
    public void HomeAsksThenReturnsToTheMenu()
    {
        NewGame();
        Assert.Contains("txtContent: Do you really want to back to Menu?", Do("click btnHome"));
        var screen = Do("click btnLeft");
        Assert.Contains("[btnNewGame]", screen);
        Assert.DoesNotContain("board,", screen);
        Assert.Contains("songSource: MenuSongBG playing", screen);
        Assert.Contains("banner1:", screen);
    }

    [Fact]
    public void IconPackButtonCyclesThePacksOverTheSameLayout()
    {
        NewGame();
        // The layout of icon indices is kept to check that switching packs changes only the
        // sprites.
        var layout = Board.CellItem.Select(cell => cell.ItemIndex).ToArray();
        Assert.Contains("board, icon pack 1:", Do("click btnChangeIconPack"));
        Assert.All(Board.CellItem, cell => Assert.Equal("Animal " + cell.ItemIndex, cell.ImgItem.sprite.name));
        Assert.Equal(layout, Board.CellItem.Select(cell => cell.ItemIndex));
        // One click gives pack 1 and five give pack 0 again, so five packs cycle; each sprite is
        // named after its pack plus the cell's icon index.
        Assert.Contains("board, icon pack 0:", Do("click btnChangeIconPack", "click btnChangeIconPack", "click btnChangeIconPack", "click btnChangeIconPack"));
        Assert.All(Board.CellItem, cell => Assert.Equal("Pokemon " + cell.ItemIndex, cell.ImgItem.sprite.name));
    }
}
