using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The Google Play Games services of the game: sign-in, achievements, and the rating as a
/// leaderboard score.
/// </summary>
public class GPSController : ControllerBase
{
    [SerializeField] private string _leaderboardId = "rating";

    private int _bestRating;

    public static GPSController Instance { get; protected set; }

    public static event Action<int> OnPlayerUpPositionOnArena;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public static ILocalUser GetLocalUser()
    {
        return PlayGamesPlatform.Instance.localUser;
    }

    public static bool IsAuthenticated()
    {
        return GetLocalUser().authenticated;
    }

    public override void EnableController()
    {
        base.EnableController();
        if (!IsAuthenticated())
            PlayGamesPlatform.Instance.Authenticate(success => Debug.Log("GPS sign-in: " + success));
    }

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        MenuController.OnSelectAchievementsBoard += ShowAchievements;
        MenuController.OnSelectTopTable += ShowLeaderboard;
        LocalPlayerData.OnUpdateTotalScore += ReportRating;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        MenuController.OnSelectAchievementsBoard -= ShowAchievements;
        MenuController.OnSelectTopTable -= ShowLeaderboard;
        LocalPlayerData.OnUpdateTotalScore -= ReportRating;
    }

    /// <summary>
    /// Reports the achievement's progress, in percent, while signed in.
    /// </summary>
    public void TryOpenAchievement(string key, int progress)
    {
        if (!IsAuthenticated())
            return;
        PlayGamesPlatform.Instance.ReportProgress(key, progress, success => Debug.Log("achievement " + key + " reported: " + success));
    }

    private void ShowAchievements()
    {
        if (IsAuthenticated())
            PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    private void ShowLeaderboard()
    {
        if (IsAuthenticated())
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    /// <summary>
    /// The rating goes to the leaderboard; a new best raises the player's place on the arena to it.
    /// </summary>
    private void ReportRating(int total)
    {
        if (!IsAuthenticated())
            return;
        PlayGamesPlatform.Instance.ReportScore(total, _leaderboardId, success => Debug.Log("rating reported: " + success));
        if (total <= _bestRating)
            return;
        _bestRating = total;
        OnPlayerUpPositionOnArena?.Invoke(total);
    }
}
