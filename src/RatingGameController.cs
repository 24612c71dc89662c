using System;
using UnityEngine;

/// <summary>
/// The rating game: the local player's rating is the level's base reward less the energy it has
/// used. A win that beats the level's saved rating is a new record. After a defeat the player is
/// asked whether to watch a rewarded video and continue.
/// </summary>
public class RatingGameController : GameControllerBase
{
    public static event Action OnUpdatePlayerUsedEnergy;
    public static event Action OnNewRatingRecord;

    private int _usedEnergy;

    public int GetUsedEnergy()
    {
        return _usedEnergy;
    }

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        if (EnergyController.Instance != null)
            EnergyController.Instance.OnDecreasePlayerEnergy += CountUsedEnergy;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        if (EnergyController.Instance != null)
            EnergyController.Instance.OnDecreasePlayerEnergy -= CountUsedEnergy;
    }

    public override void StartGame()
    {
        _usedEnergy = 0;
        base.StartGame();
    }

    public int CalculateRating()
    {
        LevelData level = LevelController.Instance.GetCurrentLevel();
        int rating = (level != null ? level.GetBaseScoreReward() : 0) - _usedEnergy;
        return rating > 0 ? rating : 0;
    }

    /// <summary>
    /// The local player is given a new star giant at its spawn point and the match goes on.
    /// </summary>
    public void ContinueGame()
    {
        Player local = PlayerController.Instance.GetLocalPlayer();
        SpawnPoint point = MapController.Instance.GetCurrentMap().GetSpawnPoint(local);
        if (point != null)
            point.CreateStartObject();
        local.SetState(PlayerState.WaitForPlay);
        State = GameState.Started;
        SetViewMode(GameViewMode.View2D);
        ReturnToGame();
    }

    /// <summary>
    /// The record is set before the game ends: CampaignController saves the progress then.
    /// </summary>
    protected override void Win(Player player)
    {
        if (player.IsLocal)
            UpdateRatingRecord();
        base.Win(player);
    }

    /// <summary>
    /// The question is only asked where AdsController fills it, with ads on.
    /// </summary>
    protected override void Defeat(Player player)
    {
        base.Defeat(player);
        if (player.IsLocal && ApplicationController.Instance.AdsIsEnable())
            ApplicationController.Instance.OpenQuestion();
    }

    protected override void EnableGameControllers()
    {
        base.EnableGameControllers();
        UIUsedEnergy.Instance?.EnableController();
    }

    protected override void DisableGameControllers()
    {
        base.DisableGameControllers();
        UIUsedEnergy.Instance?.DisableController();
    }

    private void UpdateRatingRecord()
    {
        LevelProgressData progress = CampaignController.Instance != null ? CampaignController.Instance.GetSelectedLevelProgressData() : null;
        int rating = CalculateRating();
        if (progress == null || rating <= progress.GetRating())
            return;
        progress.SetRating(rating);
        OnNewRatingRecord?.Invoke();
    }

    private void CountUsedEnergy(Player player, int energy)
    {
        if (!player.IsLocal)
            return;
        _usedEnergy += energy;
        OnUpdatePlayerUsedEnergy?.Invoke();
    }
}
