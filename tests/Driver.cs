using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalbeVex.Games.Pikachu;
using ZalbeVex.Scenes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start command does, on fresh PlayerPrefs, and drives it with the typed
/// commands. Every script error fails the test.
/// </summary>
public static class Driver
{
    /// <summary>A first launch, with a new PlayerPrefs file.</summary>
    public static string Launch()
    {
        if (!EngineLoop.HasQuit && Game != null) Do("quit");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
        return Relaunch();
    }

    /// <summary>Quits if still running, and starts the program again on the same PlayerPrefs file.</summary>
    public static string Relaunch()
    {
        if (!EngineLoop.HasQuit && Game != null) Do("quit");
        // The scripts' and the plug-in's static callbacks belong to the process, not to one launch.
        foreach (var type in new[] { typeof(ItemPanel), typeof(GoogleMobileAd) }.SelectMany(t => t.Assembly.GetTypes()))
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.Name.Contains('<') && !type.ContainsGenericParameters) field.SetValue(null, null);
        GoogleMobileAd.CloseNextVideoWithoutReward = false;
        GoogleMobileAd.FailNextBannerLoad = false;
        EngineLoop.Errors.Clear();
        GameScene.Load();
        EngineLoop.Wait(EngineLoop.Moment);
        Assert.Empty(EngineLoop.Errors);
        return EngineLoop.Screen();
    }

    /// <summary>Runs typed commands (none: lets a moment pass) and returns the screen after the last.</summary>
    public static string Do(params string[] commands)
    {
        foreach (var command in commands.DefaultIfEmpty("")) Assert.Null(EngineLoop.Execute(command));
        Assert.Empty(EngineLoop.Errors);
        return EngineLoop.HasQuit ? "" : EngineLoop.Screen();
    }

    /// <summary>What the screen shows after "NAME: ", or null.</summary>
    public static string Field(string screen, string name) =>
        screen.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.StartsWith(name + ": "))?.Substring(name.Length + 2);

    public static MainGameController Game => MainGameController.Instance;
    public static ItemPanel Board => ItemPanel.Instance;
    public static CellPanel Cell(int x, int y) => Board.CellItem[x + y * 16];

    /// <summary>
    /// Deals a board by hand: icon(x, y) gives each cell's icon, or null to clear it. The base pattern
    /// i % 36 leaves no pair that can be joined.
    /// </summary>
    public static void Arrange(Func<int, int, int?> icon)
    {
        for (int i = 0; i < 144; i++)
        {
            var cell = Board.CellItem[i];
            var id = icon(i % 16, i / 16);
            cell.CellDeactived = id == null;
            cell.UpdateSprite(id ?? 0);
        }
    }

    public static int Stuck(int x, int y) => (x + y * 16) % 36;

    /// <summary>The pattern i % 36 with (7,4) and (8,4) made a pair: once they are cleared nothing can be joined.</summary>
    public static void ArrangeStuck() => Arrange((x, y) => y == 4 && x == 8 ? 35 : Stuck(x, y));

    /// <summary>Only (3,4) and (4,4) are left, a pair.</summary>
    public static void ArrangeLastPair() => Arrange((x, y) => y == 4 && (x == 3 || x == 4) ? 5 : null);

    /// <summary>Taps the two cells of the hint pair; returns the screen after.</summary>
    public static string MatchHint()
    {
        var (a, b) = (Board.HintItems[0].Coordinates, Board.HintItems[1].Coordinates);
        return Do($"cell {a.x} {a.y}", $"cell {b.x} {b.y}");
    }

    /// <summary>Taps two cells; returns how many points the line drawn between them has (0 for none)
    /// and the screen once the match is done.</summary>
    public static (int points, string screen) Link(int ax, int ay, int bx, int by)
    {
        var line = UnityEngine.Object.FindObjectOfType<LineRenderer>();
        EngineLoop.Click(Cell(ax, ay).GetComponent<Button>());
        EngineLoop.Click(Cell(bx, by).GetComponent<Button>());
        return (line.enabled ? line.positionCount : 0, Do());
    }

    /// <summary>A launch that finds the three score tables filled with ten entries each, from top down
    /// by tens.</summary>
    public static void FillTables(int top)
    {
        Launch();
        var table = Enumerable.Range(0, 10).Select(i => new UserData { Username = "P" + i, Score = top - 10 * i }).ToList();
        var tables = new ListUserData { Data = table, DataMedium = table, DataEasy = table };
        PlayerPrefs.SetString("HighScore", JsonUtility.ToJson(tables).ToBase64());
        Relaunch();
    }

    public static void NewGame(string difficulty = "btnEasy")
    {
        Launch();
        Do("click btnNewGame", "click " + difficulty);
    }
}
