using System;

/// <summary>
/// The rating game: the local player's rating for the match, a new record, and going on after a
/// rewarded video.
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

    public int CalculateRating()
    {
        throw new NotImplementedException("the rating game lands with #6");
    }

    public void ContinueGame()
    {
        throw new NotImplementedException("the rating game lands with #6");
    }
}
