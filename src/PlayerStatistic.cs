/*
 * Holds one player's match counters, which other code fills in directly, plus an optional rating
 * and new-record flag reached through paired getters and setters. The player is fixed at
 * construction.
 */
using UnityEngine;

public class PlayerStatistic
{
    // на основе игрока
    public readonly Player player;

    public int dwarfsCreated;
    public int giantsCreated;
    public int holesCreated;

    public int dwarfsDestroyed;
    public int giantsDestroyed;

    public int totalTakeDamage;
    public int totalTakeAbsorb;

    public int totalUsedEnergy;

    public int totalTime;
    public int totalScore;

    public int startTime;
    public int endTime;

    // опциональное
    private int _rating;
    /// <summary>
    /// Stays false until SetIsNewRecord is called. IsNewRecord only reports what was stored.
    /// </summary>
    private bool _newRatingRecord;

    public PlayerStatistic(Player player)
    {
        this.player = player;
    }

    public bool IsNewRecord()
    { return _newRatingRecord; }

    public int GetRating()
    {
        return _rating;
    }

    public void SetRating(int val)
    {
        _rating = val;
    }

    public void SetIsNewRecord(bool value)
    {
        _newRatingRecord = value;
    }
}
