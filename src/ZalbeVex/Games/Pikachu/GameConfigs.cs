/*
 * Holds the game's shared constants: board size, audio clip names passed to SoundManager,
 * PlayerPrefs keys, popup text and button labels, hint and turn limits, and scene names.
 */
namespace ZalbeVex.Games.Pikachu
{
	public class GameConfigs
	{
		//GAME FIELD
		public const int WIDTH = 16;
		/// <summary>
		/// Together with WIDTH this gives a 16 x 9 board; CellPanel.CoordinatesCell takes column =
		/// index % WIDTH and row = index / WIDTH, so indices run from 0 to 143.
		/// </summary>
		public const int HEIGHT = 9;

		//PIKACHU
		public const float TIME_SHOW_LINE = 0.25f;
		public const float TOP_Y = 4.688024f;
		public const float BTM_Y = -2.649083f;
		public const float LEFT_X = -5.226965f;
		public const float RIGHT_X = 5.186466f;
		public const float LENGTH_X = 0.624611f;
		public const float LENGTH_Y = 0.786605f;

		//AUDIO
		public const string SONG_BG_MUSIC = "BGMusic";
		public const string SONG_BG_MENU = "MenuSongBG";
		public const string SFX_CLIKCED = "Clicked";
		public const string SFX_END_LEVEL = "Finish";
		public const string SFX_RANDOM = "Random";
		public const string SFX_INCORRECT = "Incorrect";
		public const string SFX_CORRECT = "Correct";
		public const string SFX_GAME_OVER = "GameOver";

		//GAME
		public const int MAX_TIME = 600;
		public const int COEFFICIENT_EASY = 1;
		public const int COEFFICIENT_MEDIUM = 2;
		public const int COEFFICIENT_DIFFICULT = 4;
		public const int MAX_LEVEL = 7;

		//SFX
		public const string KEY_SFX = "PLAYERPREFS_SFX";
		/// <summary>
		/// Like KEY_SFX above, MenuController stores 1 under this key when muted and 0 otherwise,
		/// and a missing key reads as 0, which means not muted.
		/// </summary>
		public const string KEY_SONG = "PLAYERPREFS_SONG";
		public const string KEY_SAVE_GAME = "storeData";

		//POPUP
		public const string MSG_QUIT_GAME = "Do you really want to quit game?";
		public const string MSG_END_LEVEL = "Completed level: ";
		public const string MSG_BONUS = "Bonus score: ";
		public const string MSG_RESTART = "Do you really want to Restart?";
		public const string MSG_BACK_TO_MENU = "Do you really want to back to Menu?";
		public const string MSG_BACK_LEADER_BOARD = "Back to Menu or Restart?";
		public const string MSG_PAUSE_GAME = "Paused...";
		public const string MSG_WIN_GAME = "You Win!!!";
		public const string MSG_WIN_SCORE = "Your score: ";
		public const string MSG_MORE_GAME = "Watch video to get one more turn?";


		public const string MSG_LOSE_GAME = "You Lose!!!";


		//BUTTON LABLE
		public const string LABLE_NEXT_LEVEL = "Next level";
		public const string LABLE_RESTART = "Restart";
		public const string LABLE_BACK = "Back";
		public const string LABLE_MENU = "Menu";
		public const string LABLE_RESUME = "Resume";
        /// <summary>
        /// Unlike the surrounding labels these are static fields rather than const, so they can be
        /// reassigned at run time.
        /// </summary>
        public static string LABLE_YES = "Yes";
		public static string LABLE_NO = "No";

		//MAINGAME
		public const byte MAX_HINT = 2;
		public const byte MAX_HINT_BONUS = 3;
		public const byte MAX_TURN_BONUS = 1;
		/// <summary>
		/// Matches the five icon packs that CellPanel.CurrentSprsItemPack selects with IDs 0 to 4.
		/// </summary>
		public const byte MAX_ICON_PACK = 5;

		//SCENE
		public const string SCENE_MAIN_GAME = "MainScene_Single";
		public const string SCENE_MENU = "MenuScene";
	}
}
