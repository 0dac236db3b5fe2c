/*
 * Runs the main menu as a singleton: it wires the menu, difficulty and settings buttons, keeps the
 * sfx and music mute flags saved in PlayerPrefs, and hands control to MainGameController. Choosing
 * a difficulty copies the mute flags to MainGameController, hides every menu panel and starts the
 * game at that level; ResumeLastGame does the same handoff without starting a game, and BackToMenu
 * brings the menu back and restarts the menu music.
 */
using ZalbeVex.Audios;
using ZalbeVex.Scenes;
using UnityEngine;
using UnityEngine.UI;

namespace ZalbeVex.Games.Pikachu
{
	public class MenuController : SingletonBehaviour<MenuController>
	{
		[Header("Children Object")]
		[SerializeField]
		private GameObject chooseDifficultLevel;
		[SerializeField]
		private GameObject settingPanel;
		[SerializeField]
		private GameObject gObjectMenu;
		[SerializeField]
		private Text txtGameName;
		[Header("Button Menu Panel")]
		[SerializeField]
		private Button btnNewGame;
		[SerializeField]
		private Button btnSetting;
		[SerializeField]
		private Button btnRank;
		[SerializeField]
		private Button btnExit;
		[Header("Button Choose Difficult Level")]
		[SerializeField]
		private Button btnEasy;
		[SerializeField]
		private Button btnMedium;
		[SerializeField]
		private Button btnDifficult;
		[Header("Button Setting Panel")]
		[SerializeField]
		private Button btnConfirmSetting;
		[SerializeField]
		private Toggle toggleSfx;
		[SerializeField]
		private Toggle toggleSong;


		/// <summary>
		/// Each setter keeps four things in step: the field, the toggle, SoundManager's mute state
		/// and the saved PlayerPrefs value (1 for muted, 0 for not).
		/// </summary>
		public bool IsMuteSfx
		{
			get
			{
				return isMuteSfx;
			}
			set
			{
				isMuteSfx = value;
				// Unity's Toggle raises onValueChanged only when isOn actually changes, so writing
				// the same value back from the toggle's own listener does not loop.
				toggleSfx.isOn = isMuteSfx;
				SoundManager.Instance.ToggleMuteSfx(isMuteSfx);
				PlayerPrefs.SetInt(GameConfigs.KEY_SFX, isMuteSfx ? 1 : 0);
			}
		}

		public bool IsMuteSong
		{
			get
			{
				return isMuteSong;
			}
			set
			{
				isMuteSong = value;
				toggleSong.isOn = isMuteSong;
				SoundManager.Instance.ToggleMuteSong(isMuteSong);
				PlayerPrefs.SetInt(GameConfigs.KEY_SONG, isMuteSong ? 1 : 0);
			}
		}

		private bool isMuteSfx;
		private bool isMuteSong;

		public void ShowPanelStartNewGame()
		{
			chooseDifficultLevel.SetActive(true);
		}

   
		private void Awake()
		{
			txtGameName.text = "Onet Pikachu Classic";
			// GetInt returns 0 for a missing key, so a first run starts with both sound channels
			// unmuted. The toggle listeners are only added in Start, so the toggles set here do
			// not call back into these setters.
			IsMuteSfx = PlayerPrefs.GetInt(GameConfigs.KEY_SFX) == 1;
			IsMuteSong = PlayerPrefs.GetInt(GameConfigs.KEY_SONG) == 1;
			toggleSfx.isOn = IsMuteSfx;
			toggleSong.isOn = IsMuteSong;

			chooseDifficultLevel.SetActive(false);
			settingPanel.SetActive(false);
			gObjectMenu.SetActive(true);

			SoundManager.Instance.PlaySong(GameConfigs.SONG_BG_MENU);
		}

		private void Start()
		{
            btnNewGame.onClick.AddListener(HandleBtnNewGame_Clicked);
			btnSetting.onClick.AddListener(HandleBtnSetting_Clicked);
			btnRank.onClick.AddListener(HandleBtnRank_Clicked);
			btnExit.onClick.AddListener(HandleBtnExit_Clicked);
			btnEasy.onClick.AddListener(() => { StartGame(DifficultyLevel.Easy); });
			btnMedium.onClick.AddListener(() => { StartGame(DifficultyLevel.Medium); });
			btnDifficult.onClick.AddListener(() => { StartGame(DifficultyLevel.Difficult); });
			toggleSfx.onValueChanged.AddListener((isMute) => { IsMuteSfx = isMute; });
			toggleSong.onValueChanged.AddListener((isMute) => { IsMuteSong = isMute; });
			btnConfirmSetting.onClick.AddListener(HandleBtnConfirmSetting_Clicked);
		}

		private void HandleBtnConfirmSetting_Clicked()
		{
			settingPanel.SetActive(false);
		}

		private void HandleBtnExit_Clicked()
		{
			SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
			ShowPopupQuitGame();
		}

		private void HandleBtnRank_Clicked()
		{
			SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
            // The Rank button always opens the leaderboard with the fixed arguments false and
            // DifficultyLevel.Difficult.
            MainGameController.Instance.Leaderboard.ShowHighScorePanel(false, DifficultyLevel.Difficult);
		}

		private void HandleBtnSetting_Clicked()
		{
			SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);

			// Resyncs the toggles from the saved flags before the panel opens.
			toggleSfx.isOn = IsMuteSfx;
			toggleSong.isOn = IsMuteSong;
			settingPanel.SetActive(true);
		}

		private void HandleBtnNewGame_Clicked()
		{
			SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
			ShowPanelStartNewGame();
		}

		private void StartGame(DifficultyLevel level)
		{
			SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
			// The mute flags are copied before MainGameController.StartGame runs, so the game
			// starts with the menu's sound settings.
			MainGameController.Instance.IsMuteSfx = IsMuteSfx;
			MainGameController.Instance.IsMuteSong = IsMuteSong;


			chooseDifficultLevel.SetActive(false);
			settingPanel.SetActive(false);
			gObjectMenu.SetActive(false);

            MainGameController.Instance.StartGame(level);
		}

		public void ResumeLastGame()
		{
			MainGameController.Instance.IsMuteSfx = IsMuteSfx;
			MainGameController.Instance.IsMuteSong = IsMuteSong;

			chooseDifficultLevel.SetActive(false);
			settingPanel.SetActive(false);
			gObjectMenu.SetActive(false);
		}

		public void BackToMenu()
		{
			chooseDifficultLevel.SetActive(false);
			settingPanel.SetActive(false);
			gObjectMenu.SetActive(true);
			SoundManager.Instance.PlaySong(GameConfigs.SONG_BG_MENU);
		}

		private void ShowPopupQuitGame()
		{
			// QuitGame is passed as a callback and null as the other; Application.Quit has no
			// effect inside the Unity editor.
			PopupController.Instance.Initialize(GameConfigs.MSG_QUIT_GAME, GameConfigs.LABLE_YES, GameConfigs.LABLE_NO,
								   QuitGame, null);
		}


		public void QuitGame()
		{
			Application.Quit();
		}
    }
}
