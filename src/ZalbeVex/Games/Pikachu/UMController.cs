/*
 * Runs the game's ads and its sign-in to the game services. Start hooks up the sign-in and ad
 * events, then requests a banner, an interstitial and a rewarded video, and signs in when
 * SignInWhenAwake is set. Two banners are created half a refresh period apart, and ShowAdsBanner
 * switches between them. Whether a banner should show follows MainGameController's IsPlaying flag.
 * Failed interstitial and rewarded loads are retried after timeToRefreshBanner. Rewarded videos
 * report back through callbacks that are stored until the reward or close event. Leaderboard
 * display waits for sign-in through a one-shot callback that runs when the player connects.
 */
using System.Collections;
using DG.Tweening;
using ZalbeVex.Games.Pikachu.Scripts;
using SA.Common.Pattern;
using UnityEngine;

namespace ZalbeVex.Games.Pikachu
{
    public class UMController : SingletonBehaviour<UMController>
    {
        #region Public

        [SerializeField]
        private bool isDisableAds;

        [HideInInspector]
        public bool IsRewardVideoLoaded;

        #endregion

        #region Private

        #region GoogleAdMobile

        [Header("GOOGLE MOBILE ADS")]
        [SerializeField]
        private TextAnchor anchorBanner = TextAnchor.LowerCenter;
        [SerializeField]
        private GADBannerSize sizeBanner = GADBannerSize.SMART_BANNER;
        /// <summary>
        /// In seconds, this one interval is used for several things: refreshing banners, retrying
        /// failed interstitial and rewarded loads, and half of it delays the second banner.
        /// </summary>
        [SerializeField]
        private float timeToRefreshBanner = 60;
        /// <summary>
        /// This is the number of ShowAdsAwake calls that leads to one full-screen ad; with the
        /// default 4, every fourth call shows one.
        /// </summary>
        [SerializeField]
        private int numberOfPlayToShowInterstitial = 4;

        private GoogleMobileAdBanner banner1;
        private GoogleMobileAdBanner banner2;

        /// <summary>
        /// Counts the banners actually shown; its parity picks which banner to show next.
        /// </summary>
        private int idBannerShow;
        

        /// <summary>
        /// Cleared when the first interstitial loads outside play, so the startup ad check runs at
        /// most once per instance.
        /// </summary>
        private bool awake = true;

        /// <summary>
        /// These start as no-op lambdas. ShowRewardedVideoAd replaces them, and they are set to
        /// null once used so that each runs at most once.
        /// </summary>
        private System.Action actionCallBackRewardVideo = () => { };
        private System.Action actionCallBackRewardFail = () => { };

        #endregion

        #region GooglePlay Serivce

        [Header("GOOGLE PLAY SERVICE")]
        [SerializeField]
        private string idLeaderBoard_Hard = "LeaderBoard_Hard";
        [SerializeField]
        private string idLeaderBoard_Medium = "LeaderBoard_Medium";
        [SerializeField]
        private string idLeaderBoard_Easy = "LeaderBoard_Easy";
        [SerializeField]
        private bool SignInWhenAwake = true;
   
        private bool isAddHint;
        private bool isLeaderBoard_Loaded;

        private string debugString = string.Empty;
        /// <summary>
        /// A one-shot action that OnPlayerConnected runs; ShowLeaderBoard sets it when it has to
        /// sign in first.
        /// </summary>
        private System.Action callBackSignIn;

        private GUIStyle style;
        #endregion

        private float connectedCount;

        #endregion

        /// <summary>
        /// The handlers are added before the three requests are made, so load and failure events
        /// from those requests reach them.
        /// </summary>
        private void RegisterActionGoogleAds()
        {
            //Admob
            GoogleMobileAd.Init();
            GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;
            GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;
            GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;
            GoogleMobileAd.OnInterstitialFailedLoading += OnInterstisialsFailedLoading;

            GoogleMobileAd.OnRewardedVideoAdOpened += HandleOnRewardVideoOpened;
            GoogleMobileAd.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
            GoogleMobileAd.OnRewardedVideoAdClosed += HandleOnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad += HandleOnRewardedVideoAdFailedToLoad;
            GoogleMobileAd.OnRewarded += HandleOnReward;

            RequestBanner();
            RequestInterstitial();
            RequestVideoReward();
        }

        #region Admob
        /// <summary>
        /// A loaded banner is shown only outside play. Starting the coroutine by its name lets
        /// RemoveAds stop it with StopCoroutine("RefreshBanner").
        /// </summary>
        private void OnLoadedAction(GoogleMobileAdBanner banner)
        {
            ShowAdsBanner(!MainGameController.Instance.IsPlaying);
            StartCoroutine("RefreshBanner", banner);
        }
        private void RequestBanner()
        {
            banner1 = GoogleMobileAd.CreateAdBanner(anchorBanner, sizeBanner);
            // ShowOnLoad is off, so a loaded banner only appears through ShowBanner.
            banner1.ShowOnLoad = false;
            banner1.OnFailedLoadingAction += OnFailedLoadingAction;
            banner1.OnLoadedAction += OnLoadedAction;
            // With the default 60 seconds, banner2 is created 30 seconds after banner1, so the two
            // refresh cycles are offset by half a period.
            DOVirtual.DelayedCall(timeToRefreshBanner / 2, () =>
            {
                banner2 = GoogleMobileAd.CreateAdBanner(anchorBanner, sizeBanner);
                banner2.ShowOnLoad = false;
                banner2.OnFailedLoadingAction += OnFailedLoadingAction;
                banner2.OnLoadedAction += OnLoadedAction;
            });
        }

        public void ShowAdsBanner(bool show)
        {
            if (show)
                ShowBanner();
            else
                HideBanner();
        }

        /// <summary>
        /// Alternates banners when both exist, one on screen at a time: even counts show banner1,
        /// odd show banner2. The count rises only when a banner is actually shown.
        /// </summary>
        private void ShowBanner()
        {
            var bannerShow = banner1;
            // Until banner2 exists, banner1 is always picked. For example, when both exist and
            // idBannerShow is 3, banner2 is shown and the count becomes 4.
            if (banner1 != null && banner2 != null)
            {
                if (idBannerShow % 2 == 0)
                {
                    bannerShow = banner1;
                }
                else
                {
                    bannerShow = banner2;
                }
            }
            else
            {
                bannerShow = banner1;
            }
            if (bannerShow == null) 
                return;

            // Hiding both banners before the show leaves exactly the chosen banner on screen.
            idBannerShow++;
            HideBanner();
            bannerShow.Show();
        }

        private void HideBanner()
        {
            // These null checks are needed because banner2 is created only after a delay.
            if (banner1 != null)
                banner1.Hide();

            if (banner2 != null)
                banner2.Hide();
        }

        /// <summary>
        /// A failed banner load retries through the same delayed refresh that a successful load
        /// starts.
        /// </summary>
        private void OnFailedLoadingAction(GoogleMobileAdBanner banner)
        {
            StartCoroutine("RefreshBanner", banner);
        }

        /// <summary>
        /// Waits one full refresh period and then refreshes the banner that triggered it.
        /// </summary>
        private IEnumerator RefreshBanner(GoogleMobileAdBanner banner)
        {
            yield return new WaitForSeconds(timeToRefreshBanner);
            banner.Refresh();
        }

        // Interstitials 
        private void RequestInterstitial()
        {
            GoogleMobileAd.LoadInterstitialAd();
        }

        /// <summary>
        /// The next interstitial is requested right after this one is shown, so one is loading for
        /// the next call.
        /// </summary>
        public void ShowInterstititalAd()
        {
            GoogleMobileAd.ShowInterstitialAd();
            GoogleMobileAd.LoadInterstitialAd();
        }

        private void OnInterstisialsLoaded()
        {
            // Later loads, during play or after awake is cleared, do not run the startup ad check.
            if(!MainGameController.Instance.IsPlaying && awake)
            {
                awake = false;
                ShowAdsAwake();
            }
        }

        private void OnInterstisialsOpen()
        {
          
        }

        private void OnInterstisialsClosed()
        {
        }

        private void OnInterstisialsFailedLoading(int arg)
        {
            StartCoroutine(RefreshInterstisials());
        }

        /// <summary>
        /// Each failed load schedules one retry after timeToRefreshBanner seconds; if that retry
        /// also fails, the failure event schedules another.
        /// </summary>
        private IEnumerator RefreshInterstisials()
        {
            yield return new WaitForSeconds(timeToRefreshBanner);
           RequestInterstitial();
        }

        void RequestVideoReward()
        {
            GoogleMobileAd.LoadRewardedVideo();
        }

        /// <summary>
        /// The success callback runs once and is then cleared. The fail callback is also cleared,
        /// so a close event that comes after this reward runs nothing.
        /// </summary>
        void HandleOnReward(string arg1, int arg2)
        {
            if(actionCallBackRewardVideo != null)
            {
                actionCallBackRewardVideo();
                actionCallBackRewardVideo = null;
            }
            actionCallBackRewardFail = null;
        }

        void HandleOnRewardVideoOpened()
        {
        }

        /// <summary>
        /// Every close reloads the next video. The fail callback runs only if no reward event has
        /// already cleared it.
        /// </summary>
        void HandleOnRewardedVideoAdClosed()
        {
            IsRewardVideoLoaded = false;
            GoogleMobileAd.LoadRewardedVideo();
            if(actionCallBackRewardFail != null)
            {
                actionCallBackRewardFail();
                actionCallBackRewardFail = null;
            }
        }

        void HandleOnRewardedVideoLoaded()
        {
            IsRewardVideoLoaded = true;
            // Once a video is ready, the hint count is refreshed through UIThreadInvoker rather
            // than by a direct call.
            UIThreadInvoker.SharedInstance.Invoke(() => { MainGameController.Instance.RefreshHintQuantity(); });
            Debug.Log("HandleRewardBasedVideoLoaded");
        }

        /// <summary>
        /// Each call replaces any callbacks still pending from an earlier call. With the null
        /// defaults, as ShowAdsAwake uses, nothing runs on reward or close.
        /// </summary>
        public void ShowRewardedVideoAd(System.Action onRewardSuccess = null, System.Action onRewardFail = null)
        {
            GoogleMobileAd.ShowRewardedVideo();
            actionCallBackRewardVideo = onRewardSuccess;
            actionCallBackRewardFail = onRewardFail;
        }

        void HandleOnRewardedVideoAdFailedToLoad(int obj)
        {
            StartCoroutine(RefreshRewardedVideoAd());
        }

        private IEnumerator RefreshRewardedVideoAd()
        {
            yield return new WaitForSeconds(timeToRefreshBanner);
            RequestVideoReward();
        }

        private void RemoveAds()
        {
            banner1.Hide();
            StopCoroutine("RefreshBanner");
        }

        #region ads awake
        public void ShowAdsAwake()
        {
            // The count is kept in PlayerPrefs under GAMEAWAKE_COUNT, so it carries over between
            // runs. With the default 4, stored values 0, 1 and 2 are raised and saved; at 3 the
            // call shows an ad and resets the count to 0.
            var playTime = PlayerPrefs.GetInt("GAMEAWAKE_COUNT", 0);
            playTime++;
            if (playTime >= numberOfPlayToShowInterstitial)
            {
                // Random.Range with int arguments excludes the upper bound, so this is a 50/50
                // choice between an interstitial and a rewarded video.
                if (Random.Range(0, 2) == 0)
                    ShowInterstititalAd();
                else
                    ShowRewardedVideoAd();
                PlayerPrefs.SetInt("GAMEAWAKE_COUNT", 0);
            }
            else
            {
                PlayerPrefs.SetInt("GAMEAWAKE_COUNT", playTime);
            }
            PlayerPrefs.Save();
        }
        #endregion

        public void Start()
        {
            // A white, 40-point, word-wrapped, top-left GUIStyle is stored in style.
            style = new GUIStyle();
            style.normal.textColor = Color.white;
            style.fontSize = 40;
            style.alignment = TextAnchor.UpperLeft;
            style.wordWrap = true;

            // The sign-in events are hooked up before SignIn calls Connect, so the connect event
            // is not missed.
            RegisterActionSignIn();
            RegisterActionGoogleAds();
            if (SignInWhenAwake)
            {
                SignIn();
            }
        }

        /// <summary>
        /// Leaving the scene drops the game-service connection if it is connected.
        /// </summary>
        public override void OnDestroy()
        {
            Disconnect();
        }
        #endregion

        #region GooglePlayService
        private void SignIn()
        {
            UM_GameServiceManager.Instance.Connect();
        }

        private void RegisterActionSignIn()
        {
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
            UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
            // If the service is already connected, the handler runs at once, so an existing
            // connection is treated like a new one.
            if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
            {
                OnPlayerConnected();
            }
        }

     
        /// <summary>
        /// Each connection raises connectedCount and runs the pending sign-in action, if any, once.
        /// </summary>
        void OnPlayerConnected()
        {
            connectedCount++;
            debugString = "Connected! " + connectedCount;
            if(callBackSignIn != null)
            {
                callBackSignIn.Invoke();
                callBackSignIn = null;
            }
        }

        void OnPlayerDisconnected()
        {
            Debug.Log("Player Disconnected");
            debugString = "Player Disconnected";
        }

        private void Disconnect()
        {
            if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
            {
                UM_GameServiceManager.Instance.Disconnect();
            }
        }

        /// <summary>
        /// On success, this logs every field of each loaded achievement; either way, it logs the
        /// last status text.
        /// </summary>
        void OnAchiviementsLoaded(GooglePlayResult result)
        {
            if (result.IsSucceeded)
            {
                foreach (GPAchievement achievement in GooglePlayManager.Instance.Achievements)
                {
                    Debug.Log(achievement.Id);
                    Debug.Log(achievement.Name);
                    Debug.Log(achievement.Description);
                    Debug.Log(achievement.Type);
                    Debug.Log(achievement.State);
                    Debug.Log(achievement.CurrentSteps);
                    Debug.Log(achievement.TotalSteps);
                }
            }
            else
            {
                
            }
            Debug.Log(debugString);
        }

        public void UnlockAchiviement()
        {
            GooglePlayManager.Instance.UnlockAchievementById("you_Achievement_id_here");
        }

        void HandleActionScoreSubmitted(UM_LeaderboardResult res)
        {
            if (res.IsSucceeded)
            {
                // The message reports the player's all-time global score, read from the
                // leaderboard returned with the result.
                var boardScore = res.Leaderboard.GetScoreByPlayerId(UM_GameServiceManager.Instance.Player.PlayerId, UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
                debugString = "Score submitted, new player high score: " + boardScore.LongScore;
            }
            else
            {
                debugString = "Score submission failed: " + res.Error.Code + " / " + res.Error.Description;
            }
        }

        public void UpdateLeaderBoard(int score, DifficultyLevel level)
        {
            // When the service is not connected, the score is dropped, with no queue or retry.
            if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
            {
                switch(level)
                {
                    case DifficultyLevel.Easy:
                        UM_GameServiceManager.Instance.SubmitScore(idLeaderBoard_Easy, score, 0);
                        break;
                    case DifficultyLevel.Medium:
                        UM_GameServiceManager.Instance.SubmitScore(idLeaderBoard_Medium, score, 0);
                        break;
                    // Difficult maps to the leaderboard named by idLeaderBoard_Hard.
                    case DifficultyLevel.Difficult:
                        UM_GameServiceManager.Instance.SubmitScore(idLeaderBoard_Hard, score, 0);
                        break;
                }
            }
            else
            {
            }
        }

        public void ShowLeaderBoard()
        {
            debugString = UM_GameServiceManager.Instance.ConnectionSate.ToString();
            // When signed out or failed, this starts a sign-in and leaves the leaderboard to
            // OnPlayerConnected. When connected, it shows the leaderboard at once. In any other
            // state, it shows nothing and leaves callBackSignIn unchanged.
            if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.DISCONNECTED
                || UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.FAILED)
            {
                SignIn();
                callBackSignIn = ShowCurrentLeaderBoard;
            }
            else if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
            {
                callBackSignIn = null;
                ShowCurrentLeaderBoard();
            }
        }

        private void ShowCurrentLeaderBoard()
        {
            UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
        }
      
        #endregion
    }
}
