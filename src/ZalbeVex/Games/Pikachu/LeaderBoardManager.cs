/*
 * Keeps three local high-score tables, one per difficulty, and drives the UI that shows and
 * extends them. Start hides the panels, wires the buttons, then loads the tables from PlayerPrefs.
 * After a round, CheckNewScore reports the score to UMController and, if the score would fit in
 * the capped table, opens the name-entry panel. Confirming inserts the entry through
 * UpdateLeaderBoard, saves the tables and the name, and reopens the high-score panel on that
 * difficulty's page. Paging through CurrentPage rebuilds the list rows from that page's table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZalbeVex.Games.Pikachu
{
    public class LeaderBoardManager : MonoBehaviour
    {
        /// <summary>
        /// There is one page per difficulty: page 0 shows Easy, page 1 Medium and page 2 Difficult.
        /// CurrentPage wraps within this range.
        /// </summary>
        private const int TOTAL_PAGE = 3;

        #region Class fiels in Inspector
        
        [Header("Leader Board Values")]
        public string KeyPlayerPrefs = "HighScore";
        /// <summary>
        /// This PlayerPrefs key holds the last confirmed name, which CheckNewScore prefills into
        /// the input.
        /// </summary>
        public string KeyPlayerPrefsUsername = "Username_Pikachu_HightScore";
        /// <summary>
        /// Caps the rows per table. Longer lists are trimmed before display and before saving.
        /// </summary>
        public byte MaxUserCount = 10;
        /// <summary>
        /// Serves both as the InputField characterLimit and as the upper bound checked in
        /// CheckInputField.
        /// </summary>
        public byte MaxUsernameCharacter = 20;

        [Header("Child Object")]
        public GameObject ImgCurtain;
        public GameObject HighScorePanel;
        public GameObject NewScorePanel;

        [Header("Object In High Score Panel")]
        public Button BtnClose;
        public Button BtnGoogleRanking;
        public Button BtnNext;
        public Button BtnBack;
        public Text TxtTitle;
        public GameObject PrefabEntry;
        public GameObject TxtNodata;
        public RectTransform RectTFList;

        [Header("Object In New Score Panel")]
        public Text TxtScore;
        public Text TxtWarning;
        public InputField InputUsername;
        public Button BtnConfirmNewScore;
        #endregion

        #region Callback event
        /// <summary>
        /// These are handed to the popup shown when closing after a new score. They start as empty
        /// lambdas, so invoking them before anything else is assigned does nothing.
        /// </summary>
        public static Action OnBtnRestart_Clicked = () => { };
        public static Action OnBtnMenu_Clicked = () => { };
        #endregion

        #region private variable
        /// <summary>
        /// Holds DataEasy, DataMedium and Data, the last being the Difficult table.
        /// GetHighScoreData replaces the whole object.
        /// </summary>
        private ListUserData listHighScoreData = new ListUserData();
        private int currentPage = 0;
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // Adding TOTAL_PAGE before the modulo lets Back wrap: from 0, value -1 gives
                // (-1+3)%3 = 2, and Next from 2 gives 3%3 = 0. Every set rebuilds the rows, even
                // when the page does not change.
                currentPage = ((value + TOTAL_PAGE) % TOTAL_PAGE);
                switch (currentPage)
                {
                    case 0:
                        ChangeContentLeaderBoard(DifficultyLevel.Easy);
                        TxtTitle.text = "EASY";
                        break;

                    case 1:
                        ChangeContentLeaderBoard(DifficultyLevel.Medium);
                        TxtTitle.text = "MEDIUM";
                        break;

                    case 2:
                        ChangeContentLeaderBoard(DifficultyLevel.Difficult);
                        TxtTitle.text = "HARD";
                        break;
                    default:
                        break;
                }
            }
        }

        private int currentScore = 0;
        public int CurrentScore
        {
            get
            {
                return currentScore;
            }

            set
            {
                currentScore = value;
                // HandleBtnConfirmNewScore reads CurrentScore back as the score to save.
                TxtScore.text = currentScore.ToString();
            }
        }
        /// <summary>
        /// This is set once any list has been built. While it is set, ShowHighScorePanel skips
        /// rebuilding unless a new score was added.
        /// </summary>
        private bool isInitedLeaderBoard = false;
        /// <summary>
        /// This is true when the panel opened after adding a score. Closing the panel then opens
        /// the menu/restart popup.
        /// </summary>
        private bool isAddNew = false;
        /// <summary>
        /// Holds the difficulty of the score last passed to CheckNewScore. The confirm handler
        /// saves under it, so CheckNewScore must run first.
        /// </summary>
        private DifficultyLevel levelDifficulty;
        #endregion

        void Start()
        {
            isAddNew = false;
            isInitedLeaderBoard = false;
            ImgCurtain.SetActive(false);
            HighScorePanel.SetActive(false);
            NewScorePanel.SetActive(false);
            TxtNodata.SetActive(false);
            // Confirm stays disabled until CheckNewScore or a valid edit of the name enables it.
            BtnConfirmNewScore.interactable = false;

            // Next and Back go through the CurrentPage setter, which wraps the page and rebuilds
            // the rows.
            BtnNext.onClick.AddListener(() => { CurrentPage += 1; });
            BtnBack.onClick.AddListener(() => { CurrentPage -= 1; });
            BtnConfirmNewScore.onClick.AddListener(HandleBtnConfirmNewScore_Clicked);
            BtnClose.onClick.AddListener(HandleBtnClose_Clicked);
            BtnGoogleRanking.onClick.AddListener(HandleBtnGoogleRanking_Clicked);
            InputUsername.onValueChanged.AddListener(CheckInputField);
            InputUsername.characterLimit = MaxUsernameCharacter;
            TxtWarning.text = String.Format("Maximum {0} characters.", MaxUsernameCharacter);

            // Builds page 0 before GetHighScoreData runs, using the tables the field starts with.
            // The rows show the loaded data once a page is set again, for example by
            // ShowHighScorePanel.
            CurrentPage = 0;

            GetHighScoreData();
        }

        #region Support Methods
        /// <summary>
        /// Opens the high-score panel on the page for level and rebuilds its rows when needed. For
        /// the three levels, setting CurrentPage already rebuilds the rows and sets
        /// isInitedLeaderBoard. So with isAddNew false the method stops after showing the panels,
        /// and with isAddNew true it rebuilds again from the same list.
        /// </summary>
        [ContextMenu("Show High Score Panel")]
        public void ShowHighScorePanel(bool isAddNew, DifficultyLevel level = DifficultyLevel.Difficult)
        {
            List<UserData> listData = new List<UserData>();
            switch (level)
            {
                case DifficultyLevel.Easy:
                    CurrentPage = 0;
                    listData = listHighScoreData.DataEasy;
                    break;
                case DifficultyLevel.Medium:
                    CurrentPage = 1;
                    listData = listHighScoreData.DataMedium;
                    break;
                case DifficultyLevel.Difficult:
                    CurrentPage = 2;
                    listData = listHighScoreData.Data;
                    break;
                default:
                    break;
            }

            UMController.Instance.ShowAdsBanner(true);
            this.isAddNew = isAddNew;
            ImgCurtain.SetActive(true);
            HighScorePanel.SetActive(true);
            if (isInitedLeaderBoard && !isAddNew) return;

            DestroyChildren();

            if (listData == null) listData = new List<UserData>();

            // Trims to the cap: with 12 entries and a cap of 10, indexes 10 and 11 are removed.
            if (listData.Count > MaxUserCount)
                listData.RemoveRange(MaxUserCount, listData.Count - MaxUserCount);

            TxtNodata.SetActive(listData.Count == 0);

            // The list order is taken as the ranking, and the rank shown is the 1-based position.
            for (byte index = 0; index < listData.Count; index++)
            {
                GameObject newEntry = Instantiate(PrefabEntry);
                // SetParent keeps world position and scale by default, which can change the local
                // scale under a scaled canvas. Resetting localScale to one undoes that.
                newEntry.transform.SetParent(RectTFList);
                newEntry.transform.localScale = Vector3.one;

                PlayerScoreEntry playerEntry = newEntry.GetComponent<PlayerScoreEntry>();
                playerEntry.Rank = (byte)(index + 1);
                playerEntry.Username = listData[index].Username;
                playerEntry.Score = listData[index].Score;
            }

            isInitedLeaderBoard = true;
        }

        public void ShowNewScorePanel(int score)
        {
            UMController.Instance.ShowAdsBanner(true);
            ImgCurtain.SetActive(true);
            NewScorePanel.SetActive(true);
            CurrentScore = score;
        }

        /// <summary>
        /// Returns whether score earns a place in the table for level, and opens the name-entry
        /// panel when it does. The score goes to UMController.UpdateLeaderBoard whatever the
        /// result. With a cap of 10, a table of 7 entries accepts any score. A full table whose
        /// lowest score is 50 accepts 60 but rejects 50, because the score must strictly beat some
        /// entry.
        /// </summary>
        public bool CheckNewScore(int score, DifficultyLevel level = DifficultyLevel.Difficult)
        {
            levelDifficulty = level;
            List<UserData> listData = new List<UserData>();
            switch (level)
            {
                case DifficultyLevel.Easy:
                    listData = listHighScoreData.DataEasy;
                    break;
                case DifficultyLevel.Medium:
                    listData = listHighScoreData.DataMedium;
                    break;
                case DifficultyLevel.Difficult:
                    listData = listHighScoreData.Data;
                    break;
                default:
                    break;
            }

            UMController.Instance.UpdateLeaderBoard(score, level);

            // Prefills the name. A saved name takes priority; otherwise the input keeps its
            // current text, and falls back to PikaPika only when both are empty.
            if (String.IsNullOrEmpty(InputUsername.text) && String.IsNullOrEmpty(PlayerPrefs.GetString(KeyPlayerPrefsUsername)))
                InputUsername.text = "PikaPika";
            else if (!String.IsNullOrEmpty(PlayerPrefs.GetString(KeyPlayerPrefsUsername)))
                InputUsername.text = PlayerPrefs.GetString(KeyPlayerPrefsUsername);
            // This enables the button directly, without CheckInputField. Later edits can let that
            // handler disable it again.
            BtnConfirmNewScore.interactable = true;

            if (listData == null) listData = new List<UserData>();

            if (listData.Count < MaxUserCount)
            {
                ShowNewScorePanel(score);
                return true;
            }

            // Beating any single entry is enough, so the loop does not depend on the table's
            // order.
            for (byte index = 0; index < listData.Count; index++)
            {
                if (score > listData[index].Score)
                {
                    ShowNewScorePanel(score);
                    return true;
                }
            }
            return false;
        }

        private void HandleBtnConfirmNewScore_Clicked()
        {
            UMController.Instance.ShowRewardedVideoAd(null, null);
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED, false);
            ImgCurtain.SetActive(false);
            NewScorePanel.SetActive(false);
            // Reads InputUsername.text and CurrentScore before the input is cleared below.
            // levelDifficulty comes from the preceding CheckNewScore.
            UpdateLeaderBoard(InputUsername.text, CurrentScore, levelDifficulty);
            PlayerPrefs.SetString(KeyPlayerPrefsUsername, InputUsername.text);
            // Passing isAddNew as true forces the rows to rebuild so the new entry appears. It
            // also makes closing open the popup.
            ShowHighScorePanel(true, levelDifficulty);
            // Cleared last because the two steps above read it. The next CheckNewScore prefills it
            // from the saved name.
            InputUsername.text = string.Empty;
        }

        private void HandleBtnClose_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED, false);
            ImgCurtain.SetActive(false);
            HighScorePanel.SetActive(false);

            // The banner is hidden here only while a game is in progress; otherwise it stays
            // shown.
            if (MainGameController.Instance.IsPlaying)
                UMController.Instance.ShowAdsBanner(false);

            if (isAddNew)
            {
                // Offers menu and restart, wired to the static callbacks.
                PopupController.Instance.Initialize(GameConfigs.MSG_BACK_LEADER_BOARD, GameConfigs.LABLE_MENU, GameConfigs.LABLE_RESTART, OnBtnMenu_Clicked, OnBtnRestart_Clicked);
            }
        }

        private void HandleBtnGoogleRanking_Clicked()
        {
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED, false);
            UMController.Instance.ShowLeaderBoard();
        }

        /// <summary>
        /// Clears the rows and rebuilds them from the table for level, capped at MaxUserCount,
        /// showing TxtNodata when the table is empty. The CurrentPage setter calls this, so every
        /// page change runs it.
        /// </summary>
        private void ChangeContentLeaderBoard(DifficultyLevel level)
        {
            List<UserData> listData = new List<UserData>();
            switch (level)
            {
                case DifficultyLevel.Easy:
                    listData = listHighScoreData.DataEasy;
                    break;
                case DifficultyLevel.Medium:
                    listData = listHighScoreData.DataMedium;
                    break;
                case DifficultyLevel.Difficult:
                    listData = listHighScoreData.Data;
                    break;
                default:
                    break;
            }

            DestroyChildren();

            if (listData == null) listData = new List<UserData>();

            if (listData.Count > MaxUserCount)
                listData.RemoveRange(MaxUserCount, listData.Count - MaxUserCount);

            TxtNodata.SetActive(listData.Count == 0);
            for (byte index = 0; index < listData.Count; index++)
            {
                GameObject newEntry = Instantiate(PrefabEntry);
                newEntry.transform.SetParent(RectTFList);
                newEntry.transform.localScale = Vector3.one;

                PlayerScoreEntry playerEntry = newEntry.GetComponent<PlayerScoreEntry>();
                playerEntry.Rank = (byte)(index + 1);
                playerEntry.Username = listData[index].Username;
                playerEntry.Score = listData[index].Score;
            }

            isInitedLeaderBoard = true;
        }

        /// <summary>
        /// Enables confirm for 1 to MaxUsernameCharacter characters. An empty name disables it.
        /// </summary>
        private void CheckInputField(string input)
        {
            if (input.Length <= MaxUsernameCharacter && input.Length > 0)
            {
                BtnConfirmNewScore.interactable = true;
            }
            else
            {
                BtnConfirmNewScore.interactable = false;
            }
        }

        /// <summary>
        /// Inserts a score into the table for level and saves all three tables. Setting CurrentPage
        /// first rebuilds the rows from the list as it stands before the insert.
        /// </summary>
        private void UpdateLeaderBoard(string username, int score, DifficultyLevel level = DifficultyLevel.Difficult)
        {
            List<UserData> listData = new List<UserData>();
            switch (level)
            {
                case DifficultyLevel.Easy:
                    CurrentPage = 0;
                    listData = listHighScoreData.DataEasy;
                    break;
                case DifficultyLevel.Medium:
                    CurrentPage = 1;
                    listData = listHighScoreData.DataMedium;
                    break;
                case DifficultyLevel.Difficult:
                    CurrentPage = 2;
                    listData = listHighScoreData.Data;
                    break;
                default:
                    break;
            }

            // priority counts the entries the new score does not beat. For a table sorted high to
            // low, that count is the insert index. With scores 90, 70, 50 and a new score of 60,
            // the entries 90 and 70 count and 50 is skipped. priority becomes 2 and the list
            // becomes 90, 70, 60, 50. Equal scores count, so a tie goes after the older entry.
            byte priority = 0;
            UserData newScoreData = new UserData
            {
                Username = username,
                Score = score
            };

            if (listData == null) listData = new List<UserData>();
            for (byte index = 0; index < listData.Count; index++)
            {
                if (score > listData[index].Score) continue;

                // If an entry past index MaxUserCount is not beaten by the score, the method ends
                // without changing or saving anything.
                if (index <= MaxUserCount)
                    priority++;
                else return;
            }

            // For an empty table, the new score becomes the only entry.
            if (listData == null || listData.Count == 0)
                listData.Add(newScoreData);
            else if (priority < MaxUserCount)
                listData.Insert(priority, newScoreData);
            else if (priority == MaxUserCount)
            {
                listData.RemoveAt(priority);
                listData.Insert(priority, newScoreData);
            }
            // Trimming after the insert drops the lowest row: with 11 entries and a cap of 10,
            // index 10 goes.
            if (listData.Count > MaxUserCount)
                listData.RemoveRange(MaxUserCount, listData.Count - MaxUserCount);

            // The list is written back into its slot so that the serialized tables hold it.
            switch (level)
            {
                case DifficultyLevel.Easy:
                    listHighScoreData.DataEasy = listData;
                    break;
                case DifficultyLevel.Medium:
                    listHighScoreData.DataMedium = listData;
                    break;
                case DifficultyLevel.Difficult:
                    listHighScoreData.Data = listData;
                    break;
                default:
                    break;
            }

            // All three tables are serialized together, passed through ToBase64, logged and stored
            // under KeyPlayerPrefs.
            string jsonString = JsonUtility.ToJson(listHighScoreData);
            string playerPrefsString = jsonString.ToBase64();
            Debug.Log("playerPrefsString: " + playerPrefsString);
            PlayerPrefs.SetString(KeyPlayerPrefs, playerPrefsString);

        }

        [ContextMenu("Destroy children")]
        private void DestroyChildren()
        {
            // Runs from the last child down, so a child removed at once shifts none still to visit.
            for (int index = RectTFList.childCount - 1; index >= 0; index--)
            {
                // In play mode, Destroy removes objects at the end of the frame. Outside play
                // mode, as when run from the context menu, Unity does not allow Destroy, so
                // DestroyImmediate is used.
                if (Application.isPlaying)
                    Destroy(RectTFList.GetChild(index).gameObject);
                else if (Application.isEditor)
                    DestroyImmediate(RectTFList.GetChild(index).gameObject);
            }
        }

        /// <summary>
        /// Loads the tables. With no stored string it creates new empty tables; otherwise it passes
        /// the string through FromBase64 and parses the result with JsonUtility.
        /// </summary>
        private void GetHighScoreData()
        {
            string storedJson = PlayerPrefs.GetString(KeyPlayerPrefs);
            if (String.IsNullOrEmpty(storedJson))
            {
                listHighScoreData = new ListUserData();
            }
            else
            {
                string jsonString = storedJson.FromBase64();
                listHighScoreData = JsonUtility.FromJson<ListUserData>(jsonString);
            }
        }
        #endregion
    }
}
