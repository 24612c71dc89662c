/*
 * Tracks a player's progress through one campaign. It holds one LevelProgressData per campaign
 * level, and each starts Closed and links back to this object. Level lookups are linear searches
 * by level number. The "last" queries pick the highest number meeting a condition. The rating
 * total sums only completed levels. The campaign's own state is stored apart and is never derived
 * from its levels.
 */
using System.Collections.Generic;

public class CampaignProgressData
{
    private int _id;
    private TeamClass _teamClass;
    private List<LevelProgressData> _levels;
    private bool _lastPlayed = false;
    private ProgressState _state = ProgressState.Closed;

    /// <summary>
    /// Both constructors build the same Closed level list, one from a Campaign and one from raw
    /// values.
    /// </summary>
    public CampaignProgressData(Campaign campaign)
    {
        _id = campaign.GetId();
        _teamClass = campaign.GetTeamClass();
        _levels = new List<LevelProgressData>();
        _lastPlayed = false;
        foreach (var level in campaign.GetLevels())
        {
            LevelProgressData progress = new LevelProgressData(level.GetNumber(), this, ProgressState.Closed);
            _levels.Add(progress);
        }
    }

    public CampaignProgressData(int id, TeamClass teamClass, List<LevelData> levels)
    {
        _id = id;
        _teamClass = teamClass;
        _levels = new List<LevelProgressData>();
        _lastPlayed = false;
        foreach (var level in levels)
        {
            LevelProgressData progress = new LevelProgressData(level.GetNumber(), this, ProgressState.Closed);
            _levels.Add(progress);
        }
    }

    public int GetId()
    {
        return _id;
    }

    public TeamClass GetTeamClass()
    {
        return _teamClass;
    }

    public List<LevelProgressData> GetLevels()
    {
        return _levels;
    }

    public bool IsLastPlayed()
    {
        return _lastPlayed;
    }

    /// <summary>
    /// A campaign with no team class selected counts as a rating campaign; subclasses may override
    /// this.
    /// </summary>
    public virtual bool IsRatingCampaign()
    {
        return _teamClass == TeamClass.NoSelect;
    }

    public void SetLastPlayed(bool value)
    {
        _lastPlayed = value;
    }

    public ProgressState GetState()
    {
        return _state;
    }

    public void SetState(ProgressState state)
    {
        _state = state;
    }

    /// <summary>
    /// Returns 0 when no level is Opened, and levels numbered 0 or below are never counted.
    /// Example: Opened levels 2 and 5 plus Completed level 6 give 5.
    /// </summary>
    public int GetLastOpenedLevelNum()
    {
        int lastNumLevel = 0;
        foreach (var level in _levels)
            if (level.GetState() == ProgressState.Opened && level.GetNumber() > lastNumLevel)
                lastNumLevel = level.GetNumber();

        return lastNumLevel;
    }

    /// <summary>
    /// Returns the highest-numbered level in the given state, or null when none match; with equal
    /// numbers the earlier entry is kept because the comparison is strict.
    /// </summary>
    public LevelProgressData GetLastLevel(ProgressState state)
    {
        LevelProgressData result = null;
        int lastLevelNum = 0;
        foreach (var level in _levels)
        {
            if (level.GetState() == state && level.GetNumber() > lastLevelNum)
            {
                lastLevelNum = level.GetNumber();
                result = level;
            }
        }

        return result;
    }

    public LevelProgressData GetLevel(int num)
    {
        foreach (var level in _levels)
            if (level.GetNumber() == num)
                return level;

        return null;
    }

    /// <summary>
    /// Returns the first flagged level; UpdateLastPlayedLevel is what keeps the flag on one level
    /// number.
    /// </summary>
    public LevelProgressData GetLastPlayedLevel()
    {
        foreach (var level in _levels)
            if (level.IsLastPlayed())
                return level;

        return null;
    }

    public bool IsOpenedLevel(int number)
    {
        foreach (var level in _levels)
            if (level.GetNumber() == number && level.GetState() == ProgressState.Opened)
                return true;

        return false;
    }

    public ProgressState GetLevelProgressState(int number)
    {
        foreach (var level in _levels)
            if (level.GetNumber() == number)
                return level.GetState();

        // Numbers not in this campaign report UnknownState instead of a real progress state.
        return ProgressState.UnknownState;
    }

    /// <summary>
    /// Only Completed levels count. Example: Completed ratings 3 and 2 plus an Opened level rated 1
    /// give 5.
    /// </summary>
    public int GetTotalRating()
    {
        int sum = 0;
        foreach (var level in _levels)
        {
            if (level.GetState() == ProgressState.Completed)
                sum += level.GetRating();
        }

        return sum;
    }

    public void SetLevelStatus(LevelData level, ProgressState progressState)
    {
        var localLevel = GetLevel(level.GetNumber());
        if (localLevel == null)
            return;

        localLevel.SetState(progressState);
    }

    /// <summary>
    /// An unknown number leaves all flags unchanged. Otherwise the flag is set on the matching
    /// number and cleared on every other level.
    /// </summary>
    public void UpdateLastPlayedLevel(int num)
    {
        var level = GetLevel(num);
        if (level == null)
            return;

        foreach (var l in _levels)
        {
            if (l.GetNumber() == num)
                l.SetLastPlayed(true);
            else
                l.SetLastPlayed(false);
        }
    }

    public void UpdateLastPlayedLevel(LevelData level)
    {
        var localLevel = GetLevel(level.GetNumber());
        if (localLevel == null)
            return;

        foreach (var l in _levels)
        {
            if (l.GetNumber() == level.GetNumber())
                l.SetLastPlayed(true);
            else
                l.SetLastPlayed(false);
        }
    }
}
