using System;
using UnityEngine;
using ZalbeVex.Scenes;

/// <summary>
/// Loads the game's scene and runs the engine's loop on commands typed on standard input.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        GameScene.Load();
        EngineLoop.Run(Console.In, Console.Out);
    }
}
