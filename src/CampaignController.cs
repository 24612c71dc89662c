/*
 * Keeps the serialized campaign list, a parallel list of progress entries matched to campaigns by
 * id, and the currently selected campaign and level. Enabling selects the first campaign, rebuilds
 * base progress and subscribes to the game-end event. Navigation steps campaign ids and level
 * numbers by one, so a gap in the numbering ends the sequence there. When a game on a Rating level
 * ends, the level's progress is updated and on a win the next level is opened and selected. The
 * result is then written to LocalPlayerData and saved. Listeners are told of new selections,
 * opened levels and progress updates through events.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignController : ControllerBase
{
	//************ static 
	static public CampaignController Instance { get; protected set; }

	//************editor
	private Campaign _selectedCampaign;
	private LevelData _selectedLevel;

	[SerializeField]
	List<Campaign> _campaigns = new List<Campaign>();
	[SerializeField]
	List<CampaignProgressData> _progressDataList = new List<CampaignProgressData>();

	public List<Campaign> GetCampaigns()
    {
        return _campaigns;
    }

    /// <summary>
    /// Linear scan that returns the first match, or null when no campaign has this team class.
    /// </summary>
    public Campaign GetCampaign (TeamClass teamClass)
    {
        foreach (Campaign item in _campaigns)
        {
            if (item.GetTeamClass () == teamClass)
            {
                return item;
            }
        }

        return null;
    }

    public Campaign GetCampaign(int id)
    {
        foreach (Campaign item in _campaigns)
        {
            if(item.GetId()==id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the largest id, or 0 when the list is empty or every id is at most 0; ids 1, 3, 2
    /// give 3.
    /// </summary>
    public int GetLastCampaignId()
    {
        int max = 0;
        foreach (Campaign item in _campaigns)
        {
            if(item.GetId()>max)
            {
                max = item.GetId();
            }
        }

        return max;
    }

    /// <summary>
    /// With the default flag, a getter can change state: it selects the first campaign, which also
    /// selects that campaign's last played level and raises OnSelectNewCampaign. With an empty list
    /// it still returns null.
    /// </summary>
    public Campaign GetSelectedCampaign(bool firstInsteadOfNull=true)
    {
        if(_selectedCampaign==null && firstInsteadOfNull)
        {
            SelectCampaign(GetFirstCampaign());
        }

        return _selectedCampaign;
    }

    public LevelData GetSelectedLevel(bool nearestOpenedInsteadOfNull=true)
    {
        if (GetSelectedCampaign() == null){
            return null;
        }

        // Fills an empty selection without raising OnSelectNewLevel. It takes the level that
        // progress reports as the last one in the Opened state, or the campaign's first level when
        // none is opened.
        if (nearestOpenedInsteadOfNull && _selectedLevel == null)
        {
            //get opened last
            LevelProgressData last = GetSelectedCampaignProgressData().GetLastLevel(ProgressState.Opened);
            if (last != null)
            {
                _selectedLevel = GetSelectedCampaign().GetLevel(last.GetNumber());
            }
            else
            {
                _selectedLevel = GetSelectedCampaign().GetFirstLevel();
            }
        }

        return _selectedLevel;
    }

    public List<CampaignProgressData> GetCampaignsProgress()
    {
        // Lazily builds fresh base progress, which discards nothing because the list is empty at
        // that point.
        if(_progressDataList == null || _progressDataList.Count==0)
        {
            SetupCampaignsBaseProgressData();
        }

        return _progressDataList;
    }

    public CampaignProgressData GetCampaignProgressData(int id)
    {
        foreach(CampaignProgressData item in _progressDataList)
        {
            if(item.GetId()==id)
            {
                return item;
            }
        }

        return null;
    }

    public CampaignProgressData GetCampaignProgressData(TeamClass teamClass)
    {
        foreach (CampaignProgressData item in _progressDataList)
        {
            if (item.GetTeamClass() == teamClass)
            {
                return item;
            }
        }

        return null;
    }

    public CampaignProgressData GetCampaignProgressData(Campaign campaign)
    {
        foreach (CampaignProgressData item in _progressDataList)
        {
            if (campaign.GetId()==item.GetId())
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Goes through GetSelectedCampaign, so this can select the first campaign as a side effect.
    /// </summary>
    public CampaignProgressData GetSelectedCampaignProgressData()
    {
        return GetCampaignProgressData(GetSelectedCampaign());
    }

    public LevelProgressData GetSelectedLevelProgressData()
    {
        CampaignProgressData campProgress = GetSelectedCampaignProgressData();
        // GetSelectedLevel fills an empty selection before it is tested, so _selectedLevel is set
        // by the time its number is read below.
        if(campProgress ==null || !GetSelectedLevel())
        {
            return null;
        }

        return campProgress.GetLevel(_selectedLevel.GetNumber());
    }

    public bool IsLastLevelSelected()
    {
        // With no level selected this checks whether the campaign has any first level, so an empty
        // campaign reports as both first and last selected.
        return GetNextLevel() == null;
    }

    public bool IsFirstLevelSelected()
    {
        return GetPrevLevel() == null;
    }

    public bool IsLastCampaignSelected()
    {
        // True as soon as no campaign has the selected id plus one.
        return GetNextCampaign() == null;
    }

    public bool IsFirstCampaignSelected()
    {
        return GetPrevCampaign() == null;
    }

    public bool IsSelectedCampaign (Campaign campaign)
    {
        return campaign == GetSelectedCampaign();
    }


    public event System.Action <Campaign> OnSelectNewCampaign;
    public event System.Action <LevelData> OnSelectNewLevel;
    public event System.Action OnUpdateProgress;
	/// <summary>
	/// Static, unlike the other events, so listeners can subscribe without an instance.
	/// </summary>
	static public event System.Action OnOpenNewLevel;
    public event System.Action<LevelProgressData, int> OnNewEnergyUsedRecord;

    protected override void Awake ()
    {
        base.Awake ();
		
        Instance = this;
    }
			
    protected override void OnDestroy ()
    {
        base.OnDestroy ();
		Instance = null;
    }

    public override void EnableController()
    {
        // The first campaign is selected before the progress list is rebuilt. Its last played
        // level is therefore looked up in whatever progress list exists at that moment.
        SelectCampaign(GetFirstCampaign());
        SetupCampaignsBaseProgressData();

        // Unsubscribed in DisableController; base.EnableController then sets the enabled flag and
        // raises OnControllerEnabled.
        GameControllerBase.OnGameEnded += CheckEndGameToUpdateProgress;

        base.EnableController();
    }

    public override void DisableController()
    {
        GameControllerBase.OnGameEnded -= CheckEndGameToUpdateProgress;

        base.DisableController();
    }

    #region campaigns

    public Campaign SelectCampaign (int id, bool selectLastPlayedLevel=true)
    {
        Campaign campaign = GetCampaign(id);
        // Null is returned both for an unknown id and for the campaign that is already selected,
        // so null does not only mean failure.
        if (campaign == null || campaign == _selectedCampaign){
            return null;
        }

        // The selection changes before the event fires, so handlers see the new campaign. When
        // selectLastPlayedLevel is false, the previous campaign's level stays selected.
        _selectedCampaign = campaign;
        if(selectLastPlayedLevel){
            SelectLastPlayedLevel();
        }

        if (OnSelectNewCampaign != null)
            OnSelectNewCampaign(campaign);

        return campaign;
    }

    public Campaign SelectCampaign (Campaign campaign, bool selectLastPlayedLevel = true)
    {
        if (campaign == null || campaign == _selectedCampaign){
            return null;
        }

        _selectedCampaign = campaign;
        if (selectLastPlayedLevel){
            SelectLastPlayedLevel();
        }

        if (OnSelectNewCampaign != null)
            OnSelectNewCampaign(campaign);

        return campaign;
    }

    public Campaign GetFirstCampaign ()
    {
        return _campaigns.Count > 0 ? _campaigns [0] : null;
    }

    public Campaign GetLastCampaign ()
    {
        int last = _campaigns.Count - 1;
        return _campaigns.Count > 0 ? _campaigns [last] : null;
    }

    public Campaign GetNextCampaign()
    {
        // Ids must be consecutive: with id 2 selected this looks up id 3, and a missing 3 makes id
        // 2 count as the last campaign. With nothing selected it starts from the first entry in
        // the list.
        Campaign next=null;
        if(_selectedCampaign ==null){
            next = GetFirstCampaign();
        }else{
            int idToSelect = _selectedCampaign.GetId() + 1;
            next = GetCampaign(idToSelect);
        }

        return next;
    }

    public Campaign GetPrevCampaign()
    {
        Campaign prev=null;
        if(_selectedCampaign ==null){
            // With nothing selected, stepping backwards starts from the last campaign in the list.
            prev = GetLastCampaign();
        }else{
            int idToSelect = _selectedCampaign.GetId()-1;
            prev = GetCampaign(idToSelect);
        }

        return prev;
    }

    public Campaign GetLastPlayedCampaign()
    {
        CampaignProgressData lastPlayedProgressData = null;
        // The first progress entry flagged as last played wins. The fallback is the first campaign
        // in the list.
        foreach (CampaignProgressData data in _progressDataList)
        {
            if(data.IsLastPlayed()){
                lastPlayedProgressData = data;
                break;
            }
        }

        Campaign lastPlayedCampaign = lastPlayedProgressData != null ? GetCampaign(lastPlayedProgressData.GetId()) : null;
        if(lastPlayedCampaign==null){
            lastPlayedCampaign = GetFirstCampaign();
        }

        return lastPlayedCampaign;
    }

    public Campaign SelectLastPlayedCampaign(bool selectLastPlayedLevel = false)
    {
        Campaign lastPlayed = GetLastPlayedCampaign();
        if(lastPlayed!=null){
            // SelectCampaign already selects the last played level by default, so the flag only
            // repeats that step. If this campaign is already selected, SelectCampaign returns null
            // but lastPlayed is still returned.
            SelectCampaign(lastPlayed);
            if (selectLastPlayedLevel){
                SelectLastPlayedLevel();
            }
        }

        return lastPlayed;
    }

    public Campaign SelectNextCampaign()
    {
        Campaign next = GetNextCampaign();
        return next!=null ? SelectCampaign(next) : null;
    }

    public Campaign SelectPrevCampaign()
    {
        Campaign prev = GetPrevCampaign();
        return prev != null ? SelectCampaign(prev) : null;
    }

    #endregion

    #region levels

    public LevelData SelectLevel (LevelData level)
    {
        // Only levels in the selected campaign's own list are accepted. The call may first select
        // the first campaign lazily.
        if (GetSelectedCampaign() == null || !_selectedCampaign.GetLevels().Contains(level)) {
            return null;
        }

        _selectedLevel = level;

        if (OnSelectNewLevel != null)
            OnSelectNewLevel(level);

        return level;
    }

    public LevelData SelectLevel(int number)
    {
        if (_selectedCampaign == null){
            return null;
        }

        // Unlike the LevelData overload, this neither checks membership nor raises
        // OnSelectNewLevel. It sets the selection to null when the number does not exist.
        _selectedLevel = GetSelectedCampaign().GetLevel (number);

        return _selectedLevel;
    }

    public LevelData GetNextLevel()
    {
        if (_selectedCampaign == null){
            return null;
        }

        LevelData next = null;
        if (_selectedLevel == null)
        {
            // With no level selected, the next level is the first one; otherwise it is the level
            // numbered one higher, or null when that number is missing.
            next = _selectedCampaign.GetFirstLevel();
        }
        else
        {
            int idToSelect = _selectedLevel.GetNumber() + 1;
            next = _selectedCampaign.GetLevel(idToSelect);
        }

        return next;
    }

    public LevelData GetPrevLevel()
    {
        if (_selectedCampaign == null){
            return null;
        }

        LevelData prev = null;
        if (_selectedLevel == null)
        {
            prev = _selectedCampaign.GetLastLevel();
        }
        else
        {
            int idToSelect = _selectedLevel.GetNumber() - 1;
            prev = _selectedCampaign.GetLevel(idToSelect);
        }

        return prev;
    }

	public LevelData GetLastPlayedLevel(Campaign campaign)
	{
		// Null when the campaign has no progress entry. A campaign with progress but no last
		// played record falls back to its first level.
		CampaignProgressData campProgress = GetCampaignProgressData(campaign);
		if(campProgress == null){
			return null;
		}
		LevelProgressData recentData = campProgress.GetLastPlayedLevel();
		LevelData recentLevel = recentData==null ? campaign.GetFirstLevel() : campaign.GetLevel(recentData.GetNumber());
		return recentLevel;
	}

    public LevelData GetLastPlayedLevel()
    {
		Campaign campaign = GetSelectedCampaign();
		if(campaign==null){
			return null;
		}

		CampaignProgressData campProgress = GetCampaignProgressData(campaign);
		if(campProgress == null){
			return null;
		}
		LevelProgressData recentData = campProgress.GetLastPlayedLevel();
		LevelData recentLevel = recentData==null ? _selectedCampaign.GetFirstLevel() : _selectedCampaign.GetLevel(recentData.GetNumber());
		return recentLevel;
    }

    public LevelData SelectLastPlayedLevel()
    {
        LevelData last = GetLastPlayedLevel();
        // A level that is not in the selected campaign's list is rejected by SelectLevel, which
        // then returns null.
        return last != null ? SelectLevel(last) : null;
    }

    public LevelData SelectNextLevel()
    {
		LevelData next = GetNextLevel();
        return next != null ? SelectLevel(next) : null;
    }

    public LevelData SelectPrevLevel()
    {
		LevelData prev = GetPrevLevel();
        return prev != null ? SelectLevel(prev) : null;
    }

    #endregion

    /// <summary>
    /// Checks the end game to update progress.
    /// </summary>
    private void CheckEndGameToUpdateProgress()
    {
        Debug.Log("CheckEndGameToUpdateProgress...");
		LevelData currentLevel = LevelController.Instance.GetCurrentLevel();
		if(currentLevel==null || currentLevel.GetLevelType() != LevelType.Rating){
			return;
		}
        Debug.Log("CheckEndGameToUpdateProgress...1");

        LevelProgressData levelProgress = GetSelectedLevelProgressData();
        if(levelProgress == null){
            return;
        }
        Debug.Log("CheckEndGameToUpdateProgress...2");

        //try to update last played
        GetSelectedCampaignProgressData().UpdateLastPlayedLevel(currentLevel);

        //***process only outcoming
        Player localPlayer = PlayerController.Instance.GetLocalPlayer();
        if (localPlayer.GetState() == PlayerState.Win)
        {
            Debug.Log("CheckEndGameToUpdateProgress...3");
            // On a win, winning level 3 marks it Completed and looks up progress for level 4.
            // Level 4 is opened only if it was Closed. It is selected and OnOpenNewLevel fires
            // whenever its LevelData exists, even if it was already opened or completed.
            levelProgress.SetState(ProgressState.Completed);

            //*** open new level 
            int nextLevelNumber = currentLevel.GetNumber() + 1;
            LevelProgressData nextLevelProgress = GetSelectedCampaignProgressData().GetLevel(nextLevelNumber);
            if (nextLevelProgress != null)
            {
                Debug.Log("CheckEndGameToUpdateProgress...4");
                if (nextLevelProgress.GetState() == ProgressState.Closed)
                {
                    nextLevelProgress.SetState(ProgressState.Opened);
                }
                LevelData nextLevel = GetSelectedCampaign().GetLevel(nextLevelProgress.GetNumber());
                if (nextLevel != null)
                {
                    Debug.Log("select new level");
                    SelectLevel(nextLevel);
                    if (OnOpenNewLevel != null)
                        OnOpenNewLevel();
                }
            }
        }

        // Runs for every outcome of a Rating game, so the progress is saved after losses too.
        UpdateLocalPlayerCampaignsProgress();

        if (OnUpdateProgress != null){
            OnUpdateProgress();
        }
    }

    public void SetCampaignProgressData(CampaignProgressData newData)
    {
        // Every entry with a matching id is replaced. Nothing is added when no id matches.
        for (int i = 0; i < _progressDataList.Count; i++)
        {
            CampaignProgressData data = _progressDataList[i];
            if(data.GetId()== newData.GetId())
            {
                _progressDataList[i]=newData;
            }
        }
    }

    //*** setup base data without records
    public List<CampaignProgressData> SetupCampaignsBaseProgressData()
    {
        List<Campaign> campaignDataList = GetCampaigns();
        List<CampaignProgressData> progressDataList = new List<CampaignProgressData>();
        foreach (Campaign data in campaignDataList)
        {
            CampaignProgressData campProgress = new CampaignProgressData(data);
            progressDataList.Add(campProgress);
        }

        _progressDataList = progressDataList;

        //***open first campaign and its level 1
        Campaign firstCampaign = GetFirstCampaign();
        CampaignProgressData firstCampProgress = GetCampaignProgressData(firstCampaign.GetId());
        firstCampProgress.SetState(ProgressState.Opened);
        firstCampProgress.GetLevels()[0].SetState(ProgressState.Opened);

        return progressDataList;
    }

    public void UpdateLocalPlayerCampaignsProgress(bool saveData = true)
    {
        // GetCampaignsProgress rebuilds base progress first if the list is empty. The save step
        // can be skipped so callers can batch several changes.
        LocalPlayerData.SetCampaigns(GetCampaignsProgress());
        LocalPlayerData.UpdateTotalScore(false);
        if(saveData){
            LocalPlayerData.Save();
        }
    }

    public void LoadCampaignsProgress(List<CampaignProgressData> dataList)
    {
        // Keeps the caller's list itself as the progress store.
        _progressDataList = dataList;
        foreach (CampaignProgressData campProgress in dataList)
        {
            LevelProgressData lastLevelProgress = campProgress.GetLastLevel(ProgressState.Completed);
            // Reopens the level after the highest completed one, or level 1 when none is
            // completed. With levels 1 to 3 completed, level 4 is opened. If level 4 does not
            // exist, nothing changes for that campaign.
            LevelProgressData nextLevel = lastLevelProgress != null ? campProgress.GetLevel(lastLevelProgress.GetNumber() + 1) : campProgress.GetLevel(1);
            if(nextLevel !=null)
            {
                nextLevel.SetState(ProgressState.Opened);
            }
        }
        // The loaded data is written back and saved straight away, including the levels just
        // opened.
        UpdateLocalPlayerCampaignsProgress(true);
    }

}
