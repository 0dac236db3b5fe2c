// Stand-in for the ad and game-service plug-in (GoogleMobileAd, UM_GameServiceManager, GooglePlayManager
// and their types), written from the game's calls. No ad network or sign-in service is behind it: every
// request is answered by this file on a later frame, never inside the call. Banners, ads and the
// leaderboard UI are objects with a Text, so they show on the engine's screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace SA.Common.Pattern
{
    /// <summary>A plug-in service that lives on a hidden object of its own, made on first use.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        /// <summary>Runs the answer on a later frame.</summary>
        internal void Later(Action answer, float seconds = 0) => StartCoroutine(After(answer, seconds));

        static IEnumerator After(Action answer, float seconds)
        {
            yield return null;
            if (seconds > 0) yield return new WaitForSeconds(seconds);
            answer();
        }

        /// <summary>A visible object with a text, shown for a while or until hidden.</summary>
        internal static GameObject Panel(string name, string text)
        {
            var panel = new GameObject(name);
            panel.AddComponent<Text>().text = text;
            panel.SetActive(false);
            return panel;
        }
    }
}

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
    internal readonly GameObject view;
    public bool ShowOnLoad = true;
    public event Action<GoogleMobileAdBanner> OnLoadedAction = delegate { };
    public event Action<GoogleMobileAdBanner> OnFailedLoadingAction = delegate { };

    readonly string place;
    int ads;

    internal GoogleMobileAdBanner(int id, TextAnchor anchor, GADBannerSize size)
    {
        place = $"({anchor}, {size})";
        view = AdNetwork.Panel("banner" + id, "");
        Refresh();
    }

    public void Show() => view.SetActive(true);
    public void Hide() => view.SetActive(false);

    /// <summary>Loads a new ad into the banner; the screen counts the ads it has had.</summary>
    public void Refresh() => AdNetwork.Instance.Later(() =>
    {
        if (GoogleMobileAd.FailNextBannerLoad)
        {
            GoogleMobileAd.FailNextBannerLoad = false;
            OnFailedLoadingAction(this);
            return;
        }
        view.GetComponent<Text>().text = $"ad {++ads} {place}";
        if (ShowOnLoad) Show();
        OnLoadedAction(this);
    });
}

/// <summary>Keeps what the ad network would: the banners, and whether an interstitial and a rewarded video
/// are loaded or on screen.</summary>
internal class AdNetwork : Singleton<AdNetwork>
{
    public const float AdSeconds = 2;
    internal int banners;
    internal bool interstitialLoaded, videoLoaded;
    internal GameObject interstitial, video;

    private void Awake()
    {
        interstitial = Panel("interstitial", "interstitial ad");
        video = Panel("rewardedVideo", "rewarded video");
    }
}

public static class GoogleMobileAd
{
    public static event Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed;
    public static event Action<int> OnInterstitialFailedLoading, OnRewardedVideoAdFailedToLoad;
    public static event Action OnRewardedVideoAdOpened, OnRewardedVideoLoaded, OnRewardedVideoAdClosed;
    public static event Action<string, int> OnRewarded;

    /// <summary>Set by a test's own call: the next rewarded video closes without a reward.</summary>
    public static bool CloseNextVideoWithoutReward;

    /// <summary>Set by a test's own call: the next banner load fails.</summary>
    public static bool FailNextBannerLoad;

    static AdNetwork Network => AdNetwork.Instance;

    public static void Init() { }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) =>
        new GoogleMobileAdBanner(++Network.banners, anchor, size);

    public static void LoadInterstitialAd() => Load(() => Network.interstitialLoaded = true, () => OnInterstitialLoaded?.Invoke());

    /// <summary>Shows the loaded interstitial for a while, then closes it; without one nothing shows.</summary>
    public static void ShowInterstitialAd()
    {
        if (!Network.interstitialLoaded) return;
        Network.interstitialLoaded = false;
        Play(Network.interstitial, () => OnInterstitialOpened?.Invoke(), () => OnInterstitialClosed?.Invoke());
    }

    public static void LoadRewardedVideo() => Load(() => Network.videoLoaded = true, () => OnRewardedVideoLoaded?.Invoke());

    /// <summary>Plays the loaded video to its end, rewards, then closes; without one nothing shows.</summary>
    public static void ShowRewardedVideo()
    {
        if (!Network.videoLoaded) return;
        Network.videoLoaded = false;
        bool reward = !CloseNextVideoWithoutReward;
        CloseNextVideoWithoutReward = false;
        Play(Network.video, () => OnRewardedVideoAdOpened?.Invoke(), () =>
        {
            if (reward) OnRewarded?.Invoke("reward", 1);
            OnRewardedVideoAdClosed?.Invoke();
        });
    }

    /// <summary>The ad loads on the next frame and the game hears of it on the frame after, so ads
    /// requested together are all loaded before the first is announced.</summary>
    static void Load(Action loaded, Action announced) => Network.Later(() =>
    {
        loaded();
        Network.Later(announced);
    });

    /// <summary>Opens the ad on the next frame and closes it AdSeconds later.</summary>
    static void Play(GameObject view, Action opened, Action closed) => Network.Later(() =>
    {
        view.SetActive(true);
        opened();
        Network.Later(() =>
        {
            view.SetActive(false);
            closed();
        }, AdNetwork.AdSeconds);
    });
}

public enum UM_ConnectionState { DISCONNECTED, CONNECTING, CONNECTED, FAILED }
public enum UM_TimeSpan { ALL_TIME }
public enum UM_CollectionType { GLOBAL }

public class UM_Player
{
    public string PlayerId;
}

public class UM_Score
{
    public long LongScore;
}

public class UM_Error
{
    public int Code;
    public string Description;
}

public class UM_Leaderboard
{
    internal readonly Dictionary<string, long> best = new Dictionary<string, long>();

    public UM_Score GetScoreByPlayerId(string playerId, UM_TimeSpan span, UM_CollectionType collection) =>
        new UM_Score { LongScore = best.TryGetValue(playerId, out var score) ? score : 0 };
}

public class UM_LeaderboardResult
{
    public bool IsSucceeded;
    public UM_Leaderboard Leaderboard;
    public UM_Error Error;
}

/// <summary>Signs in a local player and keeps the best score of each leaderboard id.</summary>
public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected, OnPlayerDisconnected;
    public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

    public readonly Dictionary<string, UM_Leaderboard> Leaderboards = new Dictionary<string, UM_Leaderboard>();
    public UM_ConnectionState ConnectionSate { get; private set; }
    public UM_Player Player { get; private set; }
    GameObject leaderboardsUI;

    public void Connect()
    {
        if (ConnectionSate == UM_ConnectionState.CONNECTING || ConnectionSate == UM_ConnectionState.CONNECTED) return;
        ConnectionSate = UM_ConnectionState.CONNECTING;
        Later(() =>
        {
            ConnectionSate = UM_ConnectionState.CONNECTED;
            Player = new UM_Player { PlayerId = "local-player" };
            OnPlayerConnected?.Invoke();
        });
    }

    public void Disconnect()
    {
        ConnectionSate = UM_ConnectionState.DISCONNECTED;
        Player = null;
        Later(() => OnPlayerDisconnected?.Invoke());
    }

    public void SubmitScore(string leaderboardId, long score, int context)
    {
        var player = Player;
        Later(() =>
        {
            var result = new UM_LeaderboardResult { IsSucceeded = player != null };
            if (player == null)
                result.Error = new UM_Error { Code = 1, Description = "not signed in" };
            else
            {
                if (!Leaderboards.TryGetValue(leaderboardId, out result.Leaderboard))
                    Leaderboards[leaderboardId] = result.Leaderboard = new UM_Leaderboard();
                result.Leaderboard.best.TryGetValue(player.PlayerId, out var best);
                result.Leaderboard.best[player.PlayerId] = Math.Max(best, score);
            }
            ActionScoreSubmitted?.Invoke(result);
        });
    }

    /// <summary>Shows every leaderboard with its best score for a while.</summary>
    public void ShowLeaderBoardsUI() => Later(() =>
    {
        if (leaderboardsUI == null) leaderboardsUI = Panel("leaderboardsUI", "");
        var lines = Leaderboards.Select(b => b.Key + " " + string.Join(", ", b.Value.best.Select(s => s.Key + " " + s.Value)));
        leaderboardsUI.GetComponent<Text>().text = "leaderboards: " + (Leaderboards.Count == 0 ? "no scores" : string.Join("; ", lines));
        leaderboardsUI.SetActive(true);
        Later(() => leaderboardsUI.SetActive(false), AdNetwork.AdSeconds);
    });
}

public class GooglePlayResult
{
    public bool IsSucceeded;
}

public class GPAchievement
{
    public string Id, Name, Description, Type, State;
    public int CurrentSteps, TotalSteps;
}

/// <summary>Keeps the achievements the player has unlocked.</summary>
public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public readonly List<GPAchievement> Achievements = new List<GPAchievement>();

    public void UnlockAchievementById(string achievementId) => Later(() =>
    {
        if (Achievements.All(a => a.Id != achievementId))
            Achievements.Add(new GPAchievement { Id = achievementId, Name = achievementId, Type = "STANDARD", State = "UNLOCKED", CurrentSteps = 1, TotalSteps = 1 });
    });
}
