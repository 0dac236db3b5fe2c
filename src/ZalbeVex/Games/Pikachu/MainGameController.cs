/*
 * Runs one tile-matching game session: score, remaining turns, hints, level and a countdown are
 * shown in UI text and a timer fill image, and the session is saved to PlayerPrefs as
 * Base64-encoded JSON of a StoreData so it can be resumed. ItemPanel drives play through callbacks
 * wired in Start (matches, board changes, level end, board snapshots), and this class answers by
 * updating counters, moving between levels or ending the game. A DOTween countdown writes the
 * remaining time back on every update and calls GameOver when it reaches zero, while a separate
 * delayed tween pulses a question mark to prompt for a hint. PopupController popups route the
 * player between pause, resume, next level, restart, menu and rewarded-video offers for extra
 * turns or hints.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZalbeVex.Games.Pikachu
{
    public class MainGameController : SingletonBehaviour<MainGameController>
    {
        /// <summary>
        /// Root of the in-game UI; hidden in Start and BackToMenu, shown by StartGame and by a
        /// resumed load.
        /// </summary>
        [SerializeField]
        private GameObject objectRootMainGame;

        /// <summary>
        /// Fill is time / MAX_TIME, so with 30 of 120 seconds left the bar is a quarter full.
        /// </summary>
        [SerializeField]
        private Image imgTimer;

        [SerializeField]
        private Image imgBG;

        #region Variables
        /// <summary>
        /// Backing fields for the properties below. Writing through a property also copies the
        /// value into currentStoreData and refreshes the UI; writing the field directly does
        /// neither.
        /// </summary>
        private int score;
        private int remainTurn;
        private int hintQuantity;
        /// <summary>
        /// Serialized so the inspector value is the starting state; the property setters persist
        /// changes to PlayerPrefs.
        /// </summary>
        [SerializeField]
        private bool isMuteSfx;
        [SerializeField]
        private bool isMuteSong;
        private bool isPlaying;
        #endregion

        #region Properties
        /// <summary>
        /// The setter updates currentStoreData and the label but does not write PlayerPrefs; the
        /// value reaches disk on the next SetStoreData or explicit save.
        /// </summary>
        public int Score
        {
            get => score;
            set
            {
                score = value;
                currentStoreData.Score = value;
                txtScore.text = score.ToString();
            }
        }

        /// <summary>
        /// A count of 0 is still shown and playable; only dropping below zero ends the turn budget.
        /// Example: at 0 turns HandleChangeItems sets -1, the label is blanked, and either the
        /// more-turn video offer or GameOver follows.
        /// </summary>
        public int RemainTurn
        {
            get => remainTurn;
            set
            {
                remainTurn = value;
                currentStoreData.RemainTurn = value;
                if (remainTurn < 0)
                {
                    txtRemainTurn.text = string.Empty;
                    currentStoreData.NeedResume = false;
                    // Saved with NeedResume false before any popup, so quitting while the offer or
                    // game-over popup is open does not resume the lost game on the next launch.
                    PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
                    // Both the bonus cap and video availability must hold; otherwise the game ends
                    // at once.
                    if (turnBonus < GameConfigs.MAX_TURN_BONUS && UMController.Instance.IsRewardVideoLoaded)
                    {
                        SoundManager.Instance.PlaySfx(GameConfigs.SFX_GAME_OVER);
                        ShowPopupMoreTurn();
                    }
                    else
                    {
                        GameOver();
                    }
                }
                else
                {
                    txtRemainTurn.text = remainTurn.ToString();
                }
            }
        }

        /// <summary>
        /// Three display states: the count with the button enabled, "+" with the button enabled
        /// meaning a click plays a rewarded video, or the count with the button disabled. Video
        /// availability is read only when the setter runs, so RefreshHintQuantity and ResumeGame
        /// re-assign the same value to refresh the button.
        /// </summary>
        public int HintQuantity
        {
            get => hintQuantity;
            set
            {
                hintQuantity = value;
                currentStoreData.HintQuantity = value;

                // Hints can be topped up by video at most three times per level, so a video is
                // offered at zero hints only while hintBonus is below 3.
                if (HintQuantity > 0 && hintBonus <= GameConfigs.MAX_HINT_BONUS)
                {
                    txtHintQuantity.text = hintQuantity.ToString();
                    btnHint.interactable = true;
                }
                else if (HintQuantity == 0 && hintBonus < GameConfigs.MAX_HINT_BONUS && UMController.Instance.IsRewardVideoLoaded)
                {
                    txtHintQuantity.text = "+";
                    btnHint.interactable = true;
                }
                else 
                {
                    txtHintQuantity.text = hintQuantity.ToString();
                    btnHint.interactable = false;
                }
            }
        }

        /// <summary>
        /// Pushes the flag to SoundManager, stores it as 1 or 0 in PlayerPrefs and mirrors it into
        /// MenuController. The sfx toggle's listener calls this setter.
        /// </summary>
        public bool IsMuteSfx
        {
            get => isMuteSfx;
            set
            {
                isMuteSfx = value;
                SoundManager.Instance.ToggleMuteSfx(isMuteSfx);
                PlayerPrefs.SetInt(GameConfigs.KEY_SFX, isMuteSfx ? 1 : 0);
                MenuController.Instance.IsMuteSfx = isMuteSfx;
            }
        }

        public bool IsMuteSong
        {
            get => isMuteSong;
            set
            {
                isMuteSong = value;
                SoundManager.Instance.ToggleMuteSong(isMuteSong);
                PlayerPrefs.SetInt(GameConfigs.KEY_SONG, isMuteSong ? 1 : 0);
                MenuController.Instance.IsMuteSong = isMuteSong;
            }
        }

        public DifficultyLevel DLevel = DifficultyLevel.Easy;

        /// <summary>
        /// Score multiplier: each match adds 2 * Coefficient and the end-of-level bonus is time *
        /// Coefficient. Any DLevel other than Difficult or Medium uses the easy value.
        /// </summary>
        public int Coefficient => DLevel == DifficultyLevel.Difficult ? GameConfigs.COEFFICIENT_DIFFICULT : DLevel == DifficultyLevel.Medium ? GameConfigs.COEFFICIENT_MEDIUM : GameConfigs.COEFFICIENT_EASY;

        /// <summary>
        /// One-based; StartGame resets it to 1, LevelUp increments it, and reaching MAX_LEVEL in
        /// HandleEndLevel leads to Victory instead of another level.
        /// </summary>
        public int Level = 1;

        /// <summary>
        /// The early return skips repeated banner calls when the state does not change; the banner
        /// is hidden while playing and shown otherwise.
        /// </summary>
        public bool IsPlaying
        {
            get => isPlaying;
            set
            {
                if (isPlaying == value)
                {
                    return;
                }

                isPlaying = value;
                if (isPlaying)
                {
                    UMController.Instance.ShowAdsBanner(false);
                }
                else
                {
                    UMController.Instance.ShowAdsBanner(true);
                }
                
            }
        }
        #endregion

        #region References
        public LeaderBoardManager Leaderboard;
        [SerializeField]
        private Text txtScore;

        [SerializeField]
        private Text txtRemainTurn;

        [SerializeField]
        private Text txtHintQuantity;

        [SerializeField]
        private Sprite[] sprBackgrounds;

        [Header("Button Object")]
        #region Buttons
        [SerializeField]
        private Button btnHome;

        [SerializeField]
        private Button btnExit;

        [SerializeField]
        private Button btnRestart;

        [SerializeField]
        private Button btnPause;

        [SerializeField]
        private Toggle toggleSfx;

        [SerializeField]
        private Toggle toggleSong;

        [SerializeField]
        private Button btnRank;

        [SerializeField]
        private Button btnHint;

        [SerializeField]
        private Button btnChangeIconPack;

        public enum STATE_BTN_PAUSE
        {
            Pause,
            Resume
        }

        private STATE_BTN_PAUSE currentStateBtnPause;
        #endregion
        
        /// <summary>
        /// Scaled by the hint-prompt tween; each reset kills its tweens and restores scale 1 so a
        /// stopped pulse never leaves it enlarged.
        /// </summary>
        [SerializeField]
        private RectTransform rtfQuestionMark;

        /// <summary>
        /// Hidden by PauseGame and shown again by ResumeGame.
        /// </summary>
        [SerializeField]
        private GameObject[] objectsHideWhenPausing;

        #endregion

        /// <summary>
        /// Board snapshot from ItemPanel or from the save, handed back to ItemPanel.ResumeLevel on
        /// resume. Arrays are references, so currentStoreData shares these same arrays after
        /// SetStoreData.
        /// </summary>
        public bool[] ArrCurrentState;

        public int[] ArrCellItem;

        /// <summary>
        /// Seconds left on the countdown, updated on each tween step. It stays frozen when the
        /// tween is killed, so pause, the more-turn offer and the end-of-level bonus all read the
        /// last value.
        /// </summary>
        private float time;

        /// <summary>
        /// Computed in HandleEndLevel, shown in the end-level popup, and added to Score in LevelUp,
        /// or straight away on the final level.
        /// </summary>
        private int bonusScore;

        /// <summary>
        /// Hints granted by video on the current level; LoadNewLevel resets it and AddMoreHint caps
        /// it at MAX_HINT_BONUS.
        /// </summary>
        private int hintBonus;

        /// <summary>
        /// Extra turns granted by video on the current level; compared with MAX_TURN_BONUS before
        /// offering another.
        /// </summary>
        private int turnBonus;

        /// <summary>
        /// Guards PauseGame and ResumeGame so each acts only once per pause.
        /// </summary>
        private bool isPausing;

        /// <summary>
        /// Set when a level is cleared and saved; a game resumed in that state finishes the
        /// transition through LevelUp inside ResumeGame.
        /// </summary>
        private bool isEndLevel;

        private int idCurrentIconPack;

        /// <summary>
        /// The single save record; property setters mutate it and every save serializes it whole.
        /// </summary>
        private StoreData currentStoreData;

        // Private methods
        private void Awake()
        {
        }

        /// <summary>
        /// currentStoreData must exist before anything else because every property setter writes
        /// into it. ItemPanel callbacks are wired before GetStoreData, which may restore a saved
        /// board through ItemPanel.
        /// </summary>
        private void Start()
        {
            currentStoreData = new StoreData();

            InitializeButton();
            ItemPanel.Instance.OnChangeItems = HandleChangeItems;
            ItemPanel.Instance.OnEndLevel = HandleEndLevel;
            ItemPanel.Instance.OnMatchItemsCorrected = HandleMatchItemCorrect;
            ItemPanel.Instance.OnGetMatchInfo = SetMatchInfo;
            objectRootMainGame.SetActive(false);
            IsPlaying = false;
            GetStoreData();
        }

        /// <summary>
        /// Called by ItemPanel with the board state; storing it and then calling SetStoreData makes
        /// the latest board part of the save.
        /// </summary>
        private void SetMatchInfo(bool[] arrCurrentState, int[] arrCellItem)
        {
            this.ArrCurrentState = arrCurrentState;

            this.ArrCellItem = arrCellItem;

            SetStoreData();
        }

        /// <summary>
        /// Killing the tweens stops both the countdown from calling GameOver and the per-step saves
        /// after the object is disabled; a DOTween Kill without completing does not run OnComplete.
        /// </summary>
        private void OnDisable()
        {
            KillTweenTimer();

            if (tweenTimerHint != null)
            {
                tweenTimerHint.Kill();
                tweenTimerHint = null;
            }

            rtfQuestionMark.DOKill();
            rtfQuestionMark.localScale = Vector3.one;
            IsPlaying = false;
            CancelInvoke();
            StopAllCoroutines();
        }

        /// <summary>
        /// Three outcomes: no save writes a blank one and stops; a save with NeedResume false is
        /// discarded for a fresh StoreData; otherwise the session is restored and left paused.
        /// </summary>
        private void GetStoreData()
        {
            var data = PlayerPrefs.GetString(GameConfigs.KEY_SAVE_GAME);

            if (!string.IsNullOrEmpty(data))
            {
                Debug.Log(data.FromBase64());
                currentStoreData = JsonUtility.FromJson<StoreData>(data.FromBase64());
            }
            else
            {
                currentStoreData = new StoreData();
                PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
                return;

            }

            if (!currentStoreData.NeedResume)
            {
                currentStoreData = new StoreData();
                return;
            }

            MenuController.Instance.ResumeLastGame();
            
            // Load sounds
            SoundManager.Instance.PlaySong(GameConfigs.SONG_BG_MUSIC);

            // Load data
            Score = currentStoreData.Score;
            // HintQuantity is assigned below while hintBonus still holds its old value, so the
            // button state may be stale until ResumeGame re-runs the setter with the restored
            // hintBonus.
            RemainTurn = currentStoreData.RemainTurn;
            HintQuantity = currentStoreData.HintQuantity;
            DLevel = currentStoreData.DLevel;
            Level = currentStoreData.Level;
            time = currentStoreData.Time;
            idCurrentIconPack = currentStoreData.IDIconPack;
            hintBonus = currentStoreData.HintBonus;
            turnBonus = currentStoreData.TurnBonus;

            // Restored before ResumeLevel so ItemPanel rebuilds the exact saved board.
            ArrCellItem = currentStoreData.ArrCellItem;
            ArrCurrentState = currentStoreData.ArrCurrentState;

            isEndLevel = currentStoreData.IsEndLevel;

            // Load panel game
            objectRootMainGame.SetActive(true);

            toggleSfx.isOn = IsMuteSfx;
            toggleSong.isOn = IsMuteSong;

            LeaderBoardManager.OnBtnRestart_Clicked = Restart;
            LeaderBoardManager.OnBtnMenu_Clicked = BackToMenu;

            ItemPanel.Instance.HandleChangeIconPack(idCurrentIconPack);
            ItemPanel.Instance.ResumeLevel(ArrCurrentState, ArrCellItem);

            // A resumed game opens on the pause popup; the countdown restarts from the restored
            // time only when the player taps resume.
            PauseGame();
        }

        /// <summary>
        /// Score above zero is the test for a resumable save: a positive score copies all session
        /// state and sets NeedResume, anything else clears the data and marks it not resumable.
        /// Runs on every countdown step as well as on board snapshots.
        /// </summary>
        private void SetStoreData()
        {
            if (score > 0)
            {
                currentStoreData.NeedResume = true;
                currentStoreData.Score = score;
                currentStoreData.RemainTurn = remainTurn;
                currentStoreData.HintQuantity = hintQuantity;
                currentStoreData.DLevel = DLevel;
                currentStoreData.Level = Level;
                currentStoreData.Time = time;
                currentStoreData.HintBonus = hintBonus;
                currentStoreData.TurnBonus = turnBonus;
                currentStoreData.ArrCellItem = ArrCellItem;
                currentStoreData.ArrCurrentState = ArrCurrentState;
                currentStoreData.IDIconPack = idCurrentIconPack;
                currentStoreData.IsEndLevel = isEndLevel;
            }
            else
            {
                currentStoreData.ClearData();
                currentStoreData.NeedResume = false;
            }

            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
        }

        /// <summary>
        /// The old save is cleared first so a launch before the first scoring match does not resume
        /// a previous session. Level and DLevel are set before LoadNewLevel, which tells ItemPanel
        /// whether this is level 1.
        /// </summary>
        public void StartGame(DifficultyLevel level)
        {
            SoundManager.Instance.PlaySong(GameConfigs.SONG_BG_MUSIC);

            currentStoreData.ClearData();
            currentStoreData.NeedResume = false;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());

            RemainTurn = 10;
            Score = 0;

            Level = 1;

            DLevel = level;

            objectRootMainGame.SetActive(true);
            LoadNewLevel();

            toggleSfx.isOn = IsMuteSfx;
            toggleSong.isOn = IsMuteSong;

            LeaderBoardManager.OnBtnRestart_Clicked = Restart;
            LeaderBoardManager.OnBtnMenu_Clicked = BackToMenu;
        }

        /// <summary>
        /// Must run once, as AddListener adds a handler each call; Start is the only caller here.
        /// </summary>
        private void InitializeButton()
        {
            btnHome.onClick.AddListener(HandleBtnHome_Clicked);
            btnExit.onClick.AddListener(HandleBtnExit_Clicked);
            btnRestart.onClick.AddListener(HandleBtnRestart_Clicked);
            btnPause.onClick.AddListener(HandleBtnPause_Clicked);
            toggleSfx.onValueChanged.AddListener((isMute) => IsMuteSfx = isMute);
            toggleSong.onValueChanged.AddListener((isMute) => IsMuteSong = isMute);
            btnRank.onClick.AddListener(HandleBtnRank_Clicked);
            btnHint.onClick.AddListener(HandleBtnHint_Clicked);
            btnChangeIconPack.onClick.AddListener(HandleBtnChangeIconPack_Clicked);
        }

        /// <summary>
        /// The modulo wraps the pack index, e.g. with 3 packs it goes 0, 1, 2, 0. The save is
        /// written at once, with other fields as last copied into currentStoreData.
        /// </summary>
        private void HandleBtnChangeIconPack_Clicked()
        {
            // Save
            idCurrentIconPack = (idCurrentIconPack + 1) % GameConfigs.MAX_ICON_PACK;
            ItemPanel.Instance.HandleChangeIconPack(idCurrentIconPack);
            currentStoreData.IDIconPack = idCurrentIconPack;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());

        }

        private Tween tweenTimerHint;

        /// <summary>
        /// Any running prompt pulse is stopped first. With hints left one is spent; at zero the
        /// button is only clickable in the "+" state, and the click requests a rewarded video.
        /// </summary>
        private void HandleBtnHint_Clicked()
        {
            if (tweenTimerHint != null)
            {
                tweenTimerHint.Kill();
                tweenTimerHint = null;
            }

            rtfQuestionMark.DOKill();
            rtfQuestionMark.localScale = Vector3.one;

            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
            if (HintQuantity > 0)
            {
                HintQuantity--;
                ItemPanel.Instance.ShowHint();
            }
            else
            {
                // The hint is added only when the video finishes.
                UMController.Instance.ShowRewardedVideoAd(() => 
                {
                    AddMoreHint();
                }, null);
            }
        }

        private void HandleBtnRank_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
            Leaderboard.ShowHighScorePanel(false, DifficultyLevel.Difficult);
        }

        private void HandleBtnPause_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);

            PauseGame();


        }

        private void HandleBtnRestart_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);

            ShowPopupRestart();
        }

        private void HandleBtnExit_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);

            ShowPopupQuitGame();
        }

        private void HandleBtnHome_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);

            ShowPopupBackToMenu();
        }

        /// <summary>
        /// Example: with Coefficient 3 each match adds 6 points. The hint prompt is restarted so
        /// its 60-second delay counts from the latest match.
        /// </summary>
        private void HandleMatchItemCorrect()
        {
            Score += 2 * Coefficient;

            SetActiveTweenHint();
        }

        /// <summary>
        /// Both paths cost one turn; only the path where isOutOfTurn is false plays the shuffle
        /// sound.
        /// </summary>
        private void HandleChangeItems(bool isOutOfTurn)
        {
            if (isOutOfTurn)
            {
                RemainTurn--;
            }
            else
            {
 
                RemainTurn--;
                SoundManager.Instance.PlaySfx(GameConfigs.SFX_RANDOM);
            }
        }

        /// <summary>
        /// IsEndLevel is saved before any popup so a relaunch mid-transition resumes into LevelUp.
        /// The timer is killed so it cannot fire GameOver while the popup is open, freezing time
        /// for the bonus.
        /// </summary>
        private void HandleEndLevel()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_END_LEVEL);
            IsPlaying = false;

            isEndLevel = true;
            currentStoreData.IsEndLevel = isEndLevel;

            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());

            KillTweenTimer();

            // Example: 40.7 s left at Coefficient 2 gives (int)81.4 = 81.
            bonusScore = (int)(time * Coefficient);
            if (Level == GameConfigs.MAX_LEVEL)
            {
                // Final level adds 30 points per remaining turn per coefficient: 3 turns at
                // Coefficient 2 add 180, for a bonus of 261.
                bonusScore += remainTurn * Coefficient * 30;

                Score += bonusScore;

                Victory();
            }
            else
            {
                // An ad is shown after clearing level 2 and level 4 only.
                if (Level == 2 || Level == 4)
                {
                    ShowAds();
                }
                ShowPopupEndLevel();
            }

        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so this picks 0 or 1 with
        /// equal odds between an interstitial and a rewarded video with no callbacks.
        /// </summary>
        public void ShowAds()
        {
            if (Random.Range(0, 2) == 0)
            {
                UMController.Instance.ShowInterstititalAd();
            }
            else
            {
                UMController.Instance.ShowRewardedVideoAd(null, null);
            }
        }

        /// <summary>
        /// The popup's single button advances through LevelUp, which is where bonusScore is added.
        /// </summary>
        private void ShowPopupEndLevel()
        {
            PopupController.Instance.Initialize(string.Format(GameConfigs.MSG_END_LEVEL + "{0}" +
                                                                "\n" + GameConfigs.MSG_BONUS + "{1}",
                                                                Level,
                                                                bonusScore.ToString()), GameConfigs.LABLE_NEXT_LEVEL, string.Empty,
                () =>
                {
                    LevelUp();
                },
                null);
        }

        private void ShowPopupBackToMenu()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_BACK_TO_MENU,
                GameConfigs.LABLE_YES, GameConfigs.LABLE_NO,
                BackToMenu, null);
        }

        private void ShowPopupRestart()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_RESTART,
                GameConfigs.LABLE_YES, GameConfigs.LABLE_NO,
                Restart, null);
        }

        private void ShowPopupQuitGame()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_QUIT_GAME, GameConfigs.LABLE_YES, GameConfigs.LABLE_NO, MenuController.Instance.QuitGame, null);
        }

        /// <summary>
        /// Timer and hint pulse stop while the offer is open. Yes plays the video; No goes to
        /// GameOver.
        /// </summary>
        private void ShowPopupMoreTurn()
        {
            KillTweenTimer();
            SetActiveTweenHint(false);

            currentStoreData.NeedResume = false;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
            PopupController.Instance.Initialize(GameConfigs.MSG_MORE_GAME, GameConfigs.LABLE_YES, GameConfigs.LABLE_NO, WatchVideoToMoreTurn, GameOver);
        }

        private void ShowPopupLoseGame()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_LOSE_GAME + "\n" + GameConfigs.MSG_WIN_SCORE + Score.ToString(),
                GameConfigs.LABLE_MENU,
                GameConfigs.LABLE_RESTART,
                BackToMenu,
                Restart);
        }

        private void ShowPopupWinGame()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_WIN_GAME + "\n" + GameConfigs.MSG_WIN_SCORE + Score.ToString(),
                GameConfigs.LABLE_MENU,
                GameConfigs.LABLE_RESTART,
                BackToMenu,
                Restart);
        }

        /// <summary>
        /// The only button resumes; there is no second action.
        /// </summary>
        private void ShowPopupPauseGame()
        {
            PopupController.Instance.Initialize(GameConfigs.MSG_PAUSE_GAME, GameConfigs.LABLE_RESUME, string.Empty,
                ResumeGame, null);
        }

        /// <summary>
        /// Clears the save so the menu exit cannot be resumed.
        /// </summary>
        private void BackToMenu()
        {
            KillTweenTimer();
            IsPlaying = false;
            currentStoreData.ClearData();
            currentStoreData.NeedResume = false;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
            objectRootMainGame.SetActive(false);
            MenuController.Instance.BackToMenu();
        }

        /// <summary>
        /// The save is cleared before the leaderboard check; the win popup appears only when
        /// CheckNewScore returns false.
        /// </summary>
        private void Victory()
        {
            currentStoreData.ClearData();
            currentStoreData.NeedResume = false;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());

            if (!Leaderboard.CheckNewScore(score, DLevel))
            {
                ShowPopupWinGame();
            }

        }

        /// <summary>
        /// Success grants a turn through AddMoreTurn; the failure callback ends the game.
        /// </summary>
        private void WatchVideoToMoreTurn()
        {
            UMController.Instance.ShowRewardedVideoAd(AddMoreTurn, GameOver);
        }

        /// <summary>
        /// Reached from the countdown finishing, a declined or failed more-turn video, or turns
        /// running out with no offer available. The save is cleared so the ended session cannot be
        /// resumed.
        /// </summary>
        private void GameOver()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_GAME_OVER);
            IsPlaying = false;
            KillTweenTimer();

            currentStoreData.ClearData();
            currentStoreData.NeedResume = false;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
            if (!Leaderboard.CheckNewScore(score, DLevel))
            {
                ShowPopupLoseGame();
            }
        }

        /// <summary>
        /// The countdown restarts from the frozen time, and the turn count goes from -1 to 1.
        /// NeedResume is set back to true because ShowPopupMoreTurn cleared it.
        /// </summary>
        private void AddMoreTurn()
        {
            SetActiveTweenHint();
            StartCountDown(time);
            RemainTurn = 1;
            turnBonus++;
            currentStoreData.NeedResume = true;
            currentStoreData.TurnBonus = turnBonus;
            PlayerPrefs.SetString(GameConfigs.KEY_SAVE_GAME, JsonUtility.ToJson(currentStoreData).ToBase64());
            ItemPanel.Instance.CheckCellsRemain();
        }

        /// <summary>
        /// Each cleared level gives one extra turn. Level is incremented before LoadNewLevel, so
        /// ItemPanel sees Level == 1 as false.
        /// </summary>
        private void LevelUp()
        {
            Score += bonusScore;
            RemainTurn++;
            Level++;
            
            LoadNewLevel();
        }

        /// <summary>
        /// Per-level counters are reset before HintQuantity is assigned, so the hint button is
        /// evaluated with hintBonus 0. The countdown restarts at full MAX_TIME.
        /// </summary>
        private void LoadNewLevel()
        {

            isPausing = false;
            isEndLevel = false;
            hintBonus = 0;
            turnBonus = 0;
            HintQuantity = GameConfigs.MAX_HINT;
            StartCountDown(GameConfigs.MAX_TIME);
            SetActiveTweenHint();

            ItemPanel.Instance.LoadNewLevel(Level == 1);
        }

        /// <summary>
        /// Killing the timer leaves time at its last value, which ResumeGame passes back to
        /// StartCountDown.
        /// </summary>
        public void PauseGame()
        {
            if (isPausing)
            {
                return;
            }

            SoundManager.Instance.PauseSong();
            IsPlaying = false;
            isPausing = true;
            for (int i = 0; i < objectsHideWhenPausing.Length; i++)
            {
                objectsHideWhenPausing[i].SetActive(false);
            }

            KillTweenTimer();
            SetActiveTweenHint(false);
            ShowPopupPauseGame();
        }

        /// <summary>
        /// Reads the label, so "+" counts as available and only "0" blocks the question-mark pulse.
        /// </summary>
        public bool CanGetHint => !txtHintQuantity.text.Equals("0");

        /// <summary>
        /// Once hintBonus reaches MAX_HINT_BONUS further video rewards add nothing.
        /// </summary>
        public void AddMoreHint()
        {
            if (hintBonus >= GameConfigs.MAX_HINT_BONUS)
            {
                return;
            }

            hintBonus++;
            HintQuantity++;
        }

        public void RefreshHintQuantity()
        {
            HintQuantity = hintQuantity;
        }

        /// <summary>
        /// Re-assigning HintQuantity refreshes the hint button. When resuming into a cleared level,
        /// the countdown started here is replaced by the full-time one from LevelUp and
        /// LoadNewLevel.
        /// </summary>
        public void ResumeGame()
        {
            if (!isPausing)
            {
                return;
            }

            PopupController.Instance.Close();
            SoundManager.Instance.ResumeSong();
            HintQuantity = hintQuantity;
            IsPlaying = true;
            isPausing = false;
            for (int i = 0; i < objectsHideWhenPausing.Length; i++)
            {
                objectsHideWhenPausing[i].SetActive(true);
            }
            SetActiveTweenHint();
            StartCountDown(time);
            if (isEndLevel)
            {
                LevelUp();
            }
        }

        #region Count down timer
        private Tween tweenTimer;

        /// <summary>
        /// After a 60-second delay the question mark pulses from scale 1 to 1.2 and back every 0.5
        /// s, looping forever until reset. CanGetHint is checked when the delay fires, not when it
        /// is scheduled.
        /// </summary>
        public void SetActiveTweenHint(bool isActive = true)
        {
            if (tweenTimerHint != null)
            {
                tweenTimerHint.Kill();
                tweenTimerHint = null;
            }

            rtfQuestionMark.DOKill();
            rtfQuestionMark.localScale = Vector3.one;

            if (isActive)
            {

                this.tweenTimerHint = DOVirtual.DelayedCall(60f, () => 
                {
                    if (CanGetHint)
                    {
                        rtfQuestionMark.DOScale(1.2f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                    }
                });
            }

        }

        /// <summary>
        /// The tween runs linearly from timeCountDown to 0 over timeCountDown seconds, so its value
        /// is the seconds remaining; starting at 30, it reads 15 after 15 s. Each step saves
        /// through SetStoreData, and reaching zero calls GameOver.
        /// </summary>
        private void StartCountDown(float timeCountDown = GameConfigs.MAX_TIME)
        {
            IsPlaying = true;
            time = timeCountDown;
            imgTimer.fillAmount = time / GameConfigs.MAX_TIME;

            KillTweenTimer();
            tweenTimer = DOVirtual.Float(timeCountDown, 0, timeCountDown, (timeLeft) =>
            {
                time = timeLeft;
                currentStoreData.Time = time;
                imgTimer.fillAmount = time / GameConfigs.MAX_TIME;
                SetStoreData();
            }).OnComplete(() => GameOver()).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Nulling the reference makes repeated calls harmless.
        /// </summary>
        private void KillTweenTimer()
        {
            if (tweenTimer != null)
            {
                tweenTimer.Kill();
                tweenTimer = null;
            }
        }

        /// <summary>
        /// Restart goes through the menu's new-game panel rather than resetting state here;
        /// StartGame then clears the old session.
        /// </summary>
        private void Restart()
        {
            MenuController.Instance.ShowPanelStartNewGame();
        }
        #endregion
    }
}
