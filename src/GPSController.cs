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
    private int _arenaPlace;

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
        _bestRating = LocalPlayerData.GetRating();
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
    /// Adds the progress of one award, in percent, to the achievement's progress while signed in.
    /// </summary>
    public void TryOpenAchievement(string key, int progress)
    {
        if (!IsAuthenticated())
            return;
        PlayGamesPlatform.Instance.IncrementAchievement(key, progress, success => Debug.Log("achievement " + key + " reported: " + success));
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
    /// The rating goes to the leaderboard; after a new best the player's place there is looked up.
    /// </summary>
    private void ReportRating(int total)
    {
        if (!IsAuthenticated())
            return;
        PlayGamesPlatform.Instance.ReportScore(total, _leaderboardId, success => Debug.Log("rating reported: " + success));
        if (total <= _bestRating)
            return;
        _bestRating = total;
        PlayGamesPlatform.Instance.LoadScores(_leaderboardId, UpdateArenaPlace);
    }

    /// <summary>
    /// The place is the player's rank on the leaderboard, raised when it is new or goes up.
    /// </summary>
    private void UpdateArenaPlace(IScore[] scores)
    {
        IScore own = Array.Find(scores, score => score.userID == GetLocalUser().id);
        if (own == null || (_arenaPlace > 0 && own.rank >= _arenaPlace))
            return;
        _arenaPlace = own.rank;
        OnPlayerUpPositionOnArena?.Invoke(_arenaPlace);
    }
}
