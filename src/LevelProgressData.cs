/// <summary>
/// Progress for one level, with a link back to its campaign progress.
/// </summary>
public class LevelProgressData
{
    private int _number;
    private CampaignProgressData _campaignData;
    private bool _lastPlayed = false;
    private int _rating;
    private ProgressState _state = ProgressState.Closed;

    public LevelProgressData(int number, CampaignProgressData campaignData, ProgressState state)
    {
        _number = number;
        _campaignData = campaignData;
        _state = state;
        _lastPlayed = false;
    }

    public int GetNumber()
    {
        return _number;
    }

    public CampaignProgressData GetCampaign()
    {
        return _campaignData;
    }

    public ProgressState GetState()
    {
        return _state;
    }

    public int GetRating()
    {
        return _rating;
    }

    public bool IsLastPlayed()
    {
        return _lastPlayed;
    }

    public void SetLastPlayed(bool value)
    {
        _lastPlayed = value;
    }

    public void SetState(ProgressState state)
    {
        _state = state;
    }

    public void SetRating(int value)
    {
        _rating = value;
    }
}
