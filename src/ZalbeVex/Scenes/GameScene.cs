using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZalbeVex.Games.Pikachu;
using ZalbeVex.Games.Pikachu.Scripts;

namespace ZalbeVex.Scenes
{
    /// <summary>
    /// The game's single scene, built in code as the engine would load it. Every object is named after
    /// the field it fills, and the scripts' fields are set as the scene file would set them. The art and
    /// the clips are blank placeholders.
    /// </summary>
    public static class GameScene
    {
        private static readonly string[] Clips =
        {
            GameConfigs.SONG_BG_MUSIC, GameConfigs.SONG_BG_MENU, GameConfigs.SFX_CLIKCED, GameConfigs.SFX_END_LEVEL,
            GameConfigs.SFX_RANDOM, GameConfigs.SFX_INCORRECT, GameConfigs.SFX_CORRECT, GameConfigs.SFX_GAME_OVER
        };

        private static ItemPanel board;

        public static void Load()
        {
            EngineLoop.Load(Build, Command, View);
        }

        /// <summary>
        /// Makes a UI object under the parent; when an owner is given, the owner's field of the same name
        /// is set to it (or to its component of the field's type).
        /// </summary>
        private static GameObject Add(GameObject parent, string name, object owner = null, params Type[] components)
        {
            var go = new GameObject(name, components.Append(typeof(RectTransform)).ToArray());
            go.transform.SetParent(parent?.transform);
            if (owner != null)
            {
                EngineLoop.Assign(owner, name, go);
            }
            return go;
        }

        private static void AddAll(GameObject parent, object owner, params string[] names)
        {
            foreach (var name in names)
            {
                Add(parent, name, owner);
            }
        }

        private static Sprite[] Sprites(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new Sprite { name = name + " " + i }).ToArray();
        }

        private static void Build()
        {
            var sound = Add(null, "SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
            EngineLoop.Assign(sound, "clips", Clips.Select(clip => new AudioClip { name = clip }).ToArray());
            Add(sound.gameObject, "songSource", sound);
            Add(sound.gameObject, "sfxSource", sound);
            Add(null, "UMController", null, typeof(UMController));
            Add(null, "UIThreadInvoker", null, typeof(UIThreadInvoker));

            var game = BuildGame();

            var menu = Add(null, "Menu", null, typeof(MenuController)).GetComponent<MenuController>();
            AddAll(Add(menu.gameObject, "gObjectMenu", menu), menu, "txtGameName", "btnNewGame", "btnSetting", "btnRank", "btnExit");
            AddAll(Add(menu.gameObject, "chooseDifficultLevel", menu), menu, "btnEasy", "btnMedium", "btnDifficult");
            AddAll(Add(menu.gameObject, "settingPanel", menu), menu, "toggleSfx", "toggleSong", "btnConfirmSetting");

            var popup = Add(null, "Popup", null, typeof(PopupController)).GetComponent<PopupController>();
            var content = Add(popup.gameObject, "objContent", popup);
            Add(content, "txtContent", popup);
            Add(Add(content, "btnLeft", popup), "label", null, typeof(Text));
            Add(Add(content, "btnRight", popup), "label", null, typeof(Text));

            BuildLeaderboard(game);
        }

        private static MainGameController BuildGame()
        {
            var game = Add(null, "Game", null, typeof(MainGameController)).GetComponent<MainGameController>();
            var root = Add(game.gameObject, "objectRootMainGame", game);
            AddAll(root, game, "txtScore", "txtRemainTurn", "txtHintQuantity", "btnHome", "btnExit", "btnRestart",
                "btnPause", "toggleSfx", "toggleSong", "btnRank", "btnHint", "btnChangeIconPack", "rtfQuestionMark");
            Add(root, "imgTimer", game).GetComponent<Image>().type = Image.Type.Filled;

            board = Add(root, "board", null, typeof(ItemPanel)).GetComponent<ItemPanel>();
            EngineLoop.Assign(game, "objectsHideWhenPausing", new[] { board.gameObject });
            Add(board.gameObject, "lineController", board, typeof(LineRenderer), typeof(SetSortingLayer))
                .GetComponent<SetSortingLayer>().MySortingLayer = "Line";

            var packs = new[] { "Pokemon", "Animal", "Fruit", "Car", "Monster" }.Select(pack => Sprites(pack, 36)).ToArray();
            var backgrounds = Sprites("Background", 6);
            var white = new Sprite { name = "White" };
            var colors = Enumerable.Range(0, 6).Select(i => new Color(1 - i * 0.1f, 0.8f, 0.6f + i * 0.05f)).ToArray();
            var curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            board.CellItem = new CellPanel[GameConfigs.WIDTH * GameConfigs.HEIGHT];
            for (int i = 0; i < board.CellItem.Length; i++)
            {
                var go = Add(board.gameObject, "CellItem[" + i + "]", null, typeof(Button));
                go.transform.localPosition = new Vector3(GameConfigs.LEFT_X + i % GameConfigs.WIDTH * GameConfigs.LENGTH_X,
                    GameConfigs.TOP_Y - i / GameConfigs.WIDTH * GameConfigs.LENGTH_Y, 0);
                var cell = board.CellItem[i] = go.AddComponent<CellPanel>();
                AddAll(go, cell, "ImgBG", "ImgItem", "ImgFrame");
                EngineLoop.Assign(cell, "curveHint", curve);
                EngineLoop.Assign(cell, "colorHover", new Color(1, 1, 0.5f));
                cell.SprsBG = backgrounds;
                cell.SprBGWhite = white;
                cell.colorBG = colors;
                cell.SprsItemPokemon = packs[0];
                cell.SprsItemAnimal = packs[1];
                cell.SprsItemFruit = packs[2];
                cell.SprsItemCar = packs[3];
                cell.SprsItemMonster = packs[4];
            }
            return game;
        }

        private static void BuildLeaderboard(MainGameController game)
        {
            var leaderboard = Add(null, "LeaderBoard", null, typeof(LeaderBoardManager)).GetComponent<LeaderBoardManager>();
            game.Leaderboard = leaderboard;
            Add(leaderboard.gameObject, "ImgCurtain", leaderboard, typeof(Image));
            var highScore = Add(leaderboard.gameObject, "HighScorePanel", leaderboard);
            AddAll(highScore, leaderboard, "TxtTitle", "BtnBack", "BtnNext", "BtnClose", "BtnGoogleRanking", "RectTFList");
            Add(highScore, "TxtNodata", leaderboard, typeof(Text)).GetComponent<Text>().text = "No data";
            AddAll(Add(leaderboard.gameObject, "NewScorePanel", leaderboard), leaderboard,
                "TxtScore", "TxtWarning", "InputUsername", "BtnConfirmNewScore");

            var prefabs = Add(null, "prefabs");
            prefabs.SetActive(false);
            var entry = Add(prefabs, "PrefabEntry", leaderboard, typeof(PlayerScoreEntry));
            AddAll(entry, entry.GetComponent<PlayerScoreEntry>(), "TxtRank", "TxtUsername", "TxtScore");
        }

        /// <summary>
        /// The scene's own typed command: "cell X Y" taps the board cell at column X, row Y.
        /// </summary>
        private static string Command(string[] words)
        {
            if (words[0] == "cell" && words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y)
                && x >= 0 && x < GameConfigs.WIDTH && y >= 0 && y < GameConfigs.HEIGHT)
            {
                var cell = board.CellItem[x + y * GameConfigs.WIDTH];
                return EngineLoop.Click(cell.GetComponent<Button>()) ? null : "no cell to tap at " + x + " " + y;
            }
            return "unknown command: " + string.Join(" ", words);
        }

        /// <summary>
        /// Shows the board as 9 rows of 16 cells with each icon id; cleared cells are blank, a selected
        /// cell is marked *, a hinted one ?.
        /// </summary>
        private static string View(GameObject go)
        {
            if (go != board.gameObject)
            {
                return null;
            }
            var view = new StringBuilder("board, icon pack " + board.CellItem[0].IDCurrentSpritePack + ":\n   ");
            for (int x = 0; x < GameConfigs.WIDTH; x++)
            {
                view.Append($"{x,3}");
            }
            for (int i = 0; i < board.CellItem.Length; i++)
            {
                var cell = board.CellItem[i];
                if (i % GameConfigs.WIDTH == 0)
                {
                    view.Append($"\n{i / GameConfigs.WIDTH,3}");
                }
                var mark = cell.CellSelected ? "*" : cell.ImgFrame.enabled ? "?" : " ";
                view.Append(cell.gameObject.activeSelf ? $"{mark}{cell.ItemIndex,2}" : "   ");
            }
            return view.Append('\n').ToString();
        }
    }
}
