/*
 * Keeps the local player's progress and settings in static fields and moves them between two
 * stores: PlayerPrefs keys, written by Save and read by Load, and a list of named string GameData
 * records, exported by GetPlayerDataList and imported by UpdatePlayerDataList. Campaign progress
 * objects come from CampaignController in LoadCampaignProgress or through SetCampaigns. The rating
 * total is derived from the campaign that reports itself as the rating campaign. Load needs the
 * TeamController instance, skips campaign loading without a CampaignController instance, and loads
 * campaigns before ratings because the rating campaign is looked up in the loaded list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class LocalPlayerData
{
    /// <summary>
    /// Raised at the end of Load and Save; a null check guards against having no subscribers.
    /// </summary>
    public static event Action OnDataLoaded;
    public static event Action OnDataSaved;
    /// <summary>
    /// Receives the new total, and only when UpdateTotalScore found a rating campaign.
    /// </summary>
    public static event Action<int> OnUpdateTotalScore;

    //local player data
    static int _rating = 0;
    static Team _selectedTeam = Team.Red;
    /// <summary>
    /// Load sets this to true when no "IsFirstGame" key is saved; Save writes that key, so after
    /// any Save the next Load reads false.
    /// </summary>
    static bool _isFirstGame;
    /// <summary>
    /// Starts true, and LoadShowAd also falls back to true when nothing is saved.
    /// </summary>
    static bool _showAd = true;
    static bool _ratedApp = false;

    /// <summary>
    /// Only UpdatePlayerDataList assigns this; no PlayerPrefs key is written for it.
    /// </summary>
    static int _gameCurrency = 0;

    /// <summary>
    /// The network statistics are set only by UpdatePlayerDataList and exported by
    /// GetPlayerDataList; Save and Load never touch them.
    /// </summary>
    static int _networkLevel = 0;
    static int _networkExperience = 0;
    static int _networkWins = 0;
    static int _networkDefeats = 0;
    static int _networkSkillPoints = 0;

    /// <summary>
    /// Record names shared by export and import; campaign records append a 1-based index, as in
    /// "levelProgress1", "levelProgress2".
    /// </summary>
    public const string levelProgress_name = "levelProgress";
    public const string rating_name = "campaignRating";
    public const string isFirstGame_name = "isFirstGame";
    public const string showAd_name = "showAd";
    public const string ratedApp_name = "ratedApp";
    public const string gameCurrency_name = "gameCurrency";

    public const string networkLevel_name = "networkLevel";
    public const string networkExperience_name = "networkExperience";
    public const string networkWins_name = "networkWins";
    public const string networkDefeats_name = "networkDefeats";
    public const string networkSkillPoints_name = "networkSkillPoints";


    /// <summary>
    /// Campaign GameData records in the order they were first imported, filled by
    /// UpdateCampaignProgressData.
    /// </summary>
    static List<GameData> _campaignProgressData = new List<GameData>();
    
    /// <summary>
    /// The GameData entries are built from the field defaults at class load; GetPlayerDataList
    /// copies the fields' current values into them.
    /// </summary>
    static GameData rating_data = new GameData(rating_name, _rating.ToString(), DataStorageType.Both, DataPrimaryStorage.Local);
    /// <summary>
    /// Booleans travel as the strings "1" and "0" and are read back with ReadBoolData.
    /// </summary>
    static GameData isFirstGame_data = new GameData(isFirstGame_name, _isFirstGame ? 1.ToString() : 0.ToString(), DataStorageType.Both, DataPrimaryStorage.Local);
    static GameData showAd_data = new GameData(showAd_name, _showAd ? 1.ToString() : 0.ToString(), DataStorageType.Both, DataPrimaryStorage.Cloud);
    static GameData ratedApp_data = new GameData(ratedApp_name, _ratedApp ? 1.ToString() : 0.ToString(), DataStorageType.Both, DataPrimaryStorage.Cloud);
    static GameData gameCurrency_data = new GameData(gameCurrency_name, _gameCurrency.ToString(), DataStorageType.Both, DataPrimaryStorage.Cloud);

    /// <summary>
    /// The network records use DataStorageType.Cloud, while the five records above use
    /// DataStorageType.Both.
    /// </summary>
    static GameData networkLevel_data = new GameData(networkLevel_name, _networkLevel.ToString(), DataStorageType.Cloud, DataPrimaryStorage.Cloud);
    static GameData networkExperience_data = new GameData(networkExperience_name, _networkExperience.ToString(), DataStorageType.Cloud, DataPrimaryStorage.Cloud);
    static GameData networkWins_data = new GameData(networkWins_name, _networkWins.ToString(), DataStorageType.Cloud, DataPrimaryStorage.Cloud);
    static GameData networkDefeats_data = new GameData(networkDefeats_name, _networkDefeats.ToString(), DataStorageType.Cloud, DataPrimaryStorage.Cloud);
    static GameData networkSkillPoints_data = new GameData(networkSkillPoints_name, _networkSkillPoints.ToString(), DataStorageType.Cloud, DataPrimaryStorage.Cloud);

    /// <summary>
    /// Filled lazily by GetPlayerDataList, and again after a new campaign entry is added.
    /// </summary>
    static List<GameData> _allDataList = new List<GameData>();

    #region Campaigns Progress

    public static List<GameData> GetCampaignProgressData()
    {
        return _campaignProgressData;
    }

    #endregion

    #region all player data

    /// <summary>
    /// Builds the combined list on the first call, and again once UpdateCampaignProgressData has
    /// added campaign entries. The records take the fields' current values on each call.
    /// </summary>
    public static List<GameData> GetPlayerDataList()
    {
        // The campaign records go first, in their stored order, followed by the ten fixed records,
        // so the list reads levelProgress1..N, rating, isFirstGame, showAd, ratedApp,
        // gameCurrency, then the five network records.
        if (_allDataList == null || _allDataList.Count == 0)
        {
            //campaign data
            foreach (GameData levelData in _campaignProgressData)
            {
                _allDataList.Add(levelData);
            }

            //rating
            _allDataList.Add(rating_data);

            //isFirstGame
            _allDataList.Add(isFirstGame_data);

            //ShowAD
            _allDataList.Add(showAd_data);

            //RatedApp
            _allDataList.Add(ratedApp_data);

            //GameCurrency
            _allDataList.Add(gameCurrency_data);

            //network data
            _allDataList.Add(networkLevel_data);
            _allDataList.Add(networkExperience_data);
            _allDataList.Add(networkWins_data);
            _allDataList.Add(networkDefeats_data);
            _allDataList.Add(networkSkillPoints_data);
        }

        // GetRating may first recompute _rating from the rating campaign, so the exported rating
        // follows the campaign totals rather than the last imported value.
        rating_data.UpdateData(GetRating().ToString());
        isFirstGame_data.UpdateData(_isFirstGame ? 1.ToString() : 0.ToString());
        // This overwrites any showAd value that UpdatePlayerDataList stored in showAd_data, since
        // _showAd itself is not changed by an import.
        showAd_data.UpdateData(_showAd ? 1.ToString() : 0.ToString());
        ratedApp_data.UpdateData(_ratedApp ? 1.ToString() : 0.ToString());
        gameCurrency_data.UpdateData(_gameCurrency.ToString());
        networkLevel_data.UpdateData(_networkLevel.ToString());
        networkExperience_data.UpdateData(_networkExperience.ToString());
        networkWins_data.UpdateData(_networkWins.ToString());
        networkDefeats_data.UpdateData(_networkDefeats.ToString());
        networkSkillPoints_data.UpdateData(_networkSkillPoints.ToString());

        return _allDataList;
    }

    public static GameData GetGameData(string dataName)
    {
        // Going through GetPlayerDataList refreshes every fixed record from its field before the
        // lookup, so the value returned is current.
        List<GameData> allData = GetPlayerDataList();
        if(allData == null)
        {
            return null;
        }

        return GameData.FindByName(allData, dataName);
    }

    public static void UpdatePlayerDataList(List<GameData> newData)
    {
        // Campaign records are merged first; a new one clears the combined list, and the next
        // GetPlayerDataList call rebuilds it.
        UpdateCampaignProgressData(newData);

        GameData rate_gameData = GameData.FindByName(newData, rating_name);
        GameData firstGame_gameData = GameData.FindByName(newData, isFirstGame_name);
        GameData ad_gameData = GameData.FindByName(newData, showAd_name);
        GameData ratedApp_gameData = GameData.FindByName(newData, ratedApp_name);
        GameData currency_gameData = GameData.FindByName(newData, gameCurrency_name);

        GameData networkLevel_gameData = GameData.FindByName(newData, networkLevel_name);
        GameData networkExperience_gameData = GameData.FindByName(newData, networkExperience_name);
        GameData networkWins_gameData = GameData.FindByName(newData, networkWins_name);
        GameData networkDefeats_gameData = GameData.FindByName(newData, networkDefeats_name);
        GameData networkSkillPoints_gameData = GameData.FindByName(newData, networkSkillPoints_name);

        // Each GameData entry and its static field (_rating, _ratedApp and others) take the new
        // value; _showAd, which the no-ads purchase sets, is left to LoadShowAd.
        if(rate_gameData != null)
        {
            // A record missing from newData leaves both the record and its field unchanged.
            rating_data.UpdateData(rate_gameData.ReadStringData());
            // GetRating later replaces this value when a rating campaign exists.
            _rating = rating_data.ReadIntData();
        }

        if (firstGame_gameData != null)
        {
            isFirstGame_data.UpdateData(firstGame_gameData.ReadStringData());
            _isFirstGame = isFirstGame_data.ReadBoolData();
        }

        if (ad_gameData != null)
        {
            showAd_data.UpdateData(ad_gameData.ReadStringData());
        }

        if (ratedApp_gameData != null)
        {
            ratedApp_data.UpdateData(ratedApp_gameData.ReadStringData());
            _ratedApp = ratedApp_data.ReadBoolData();
        }

        if (currency_gameData != null)
        {
            gameCurrency_data.UpdateData(currency_gameData.ReadStringData());
            _gameCurrency = gameCurrency_data.ReadIntData();
        }

        if (networkLevel_gameData != null)
        {
            networkLevel_data.UpdateData(networkLevel_gameData.ReadStringData());
            _networkLevel = networkLevel_data.ReadIntData();
        }

        if (networkExperience_gameData != null)
        {
            networkExperience_data.UpdateData(networkExperience_gameData.ReadStringData());
            _networkExperience = networkExperience_data.ReadIntData();
        }

        if (networkWins_gameData != null)
        {
            networkWins_data.UpdateData(networkWins_gameData.ReadStringData());
            _networkWins = networkWins_data.ReadIntData();
        }

        if (networkDefeats_gameData != null)
        {
            networkDefeats_data.UpdateData(networkDefeats_gameData.ReadStringData());
            _networkDefeats = networkDefeats_data.ReadIntData();
        }

        if (networkSkillPoints_gameData != null)
        {
            networkSkillPoints_data.UpdateData(networkSkillPoints_gameData.ReadStringData());
            _networkSkillPoints = networkSkillPoints_data.ReadIntData();
        }
    }

    public static void UpdateCampaignProgressData(List<GameData> newData)
    {
        //convert campaign data
        int i = 1;
        string name = levelProgress_name + i.ToString();
        GameData gameData = GameData.FindByName(newData, name);
        while (gameData != null)
        {
            GameData data = GameData.FindByName(_campaignProgressData, name);
            if (data != null)
            {
                // A known name keeps its existing object and takes only the incoming string value.
                data.UpdateData(gameData.ReadStringData());
            }
            else
            {
                // The incoming GameData object itself is stored, not a copy, so later changes to
                // it are visible here. The combined list is rebuilt to take it in.
                _campaignProgressData.Add(gameData);
                _allDataList.Clear();
            }

            ++i;
            name = levelProgress_name + i.ToString();
            gameData = GameData.FindByName(newData, name);
        }
    }

    #endregion

    #region Campaigns

    /// <summary>
    /// Returns the live list, so changes made by the caller alter the stored campaigns.
    /// </summary>
    public static List<CampaignProgressData> GetCampaigns()
    {
        return _campaigns;
    }

    static List<CampaignProgressData> _campaigns = new List<CampaignProgressData>();

    public static bool ShowAD
    {
        get
        {
            return _showAd;
        }
    }

    public static bool IsRatedApp
    {
        get
        {
            return _ratedApp;
        }
    }

    public static bool IsFirstGame()
    {
        return _isFirstGame;
    }

    /// <summary>
    /// Returns the first campaign that reports IsRatingCampaign, or null when the list has none.
    /// </summary>
    public static CampaignProgressData GetRatingCampaign()
    {
        List<CampaignProgressData> campaigns = GetCampaigns();

        foreach (CampaignProgressData campaignData in campaigns)
        {
            if (campaignData.IsRatingCampaign())
            {
                return campaignData;
            }
        }

        return null;
    }

    /// <summary>
    /// With a rating campaign the cached total is refreshed from it on every call; without one the
    /// last value set by SetTotalScore, an import or Load is returned.
    /// </summary>
    public static int GetRating()
    {
        CampaignProgressData campaignData = GetRatingCampaign();

        if(campaignData != null)
        {
            _rating = campaignData.GetTotalRating();
        }

        return _rating;
    }

    public static Team GetSelectedTeam()
    {
        return _selectedTeam;
    }

    public static void SetCampaigns(List<CampaignProgressData> campaigns)
    {
        _campaigns = campaigns;
    }

    /// <summary>
    /// Sets only the cache; GetRating replaces it whenever a rating campaign exists.
    /// </summary>
    public static void SetTotalScore(int total)
    {
        _rating = total;
    }

    public static void SetSelectedTeam(Team team)
    {
        _selectedTeam = team;
        // Stores the team's Id; Load selects that team again, the red team when none is saved.
        PlayerPrefs.SetInt("Team", GetSelectedTeam().Id);
    }

    /// <summary>
    /// Does nothing, and raises no event, when there is no rating campaign. With save set,
    /// TotalRating is written to PlayerPrefs but not flushed by PlayerPrefs.Save.
    /// </summary>
    public static void UpdateTotalScore(bool save = false)
    {
        int total = 0;
        CampaignProgressData ratingCampaign = GetRatingCampaign();
        if(ratingCampaign == null)
        {
            return;
        }

        total = ratingCampaign.GetTotalRating();

        SetTotalScore(total);
        if (save)
        {
            PlayerPrefs.SetInt("TotalRating", GetRating());
        }

        if(OnUpdateTotalScore == null)
        {
            return;
        }

        OnUpdateTotalScore(total);
    }

    public static void SetIsFirstGame(bool value)
    {
        _isFirstGame = value;
    }

    #endregion

    #region Save And Load Local Game Progress

    /// <summary>
    /// Writes each level's rating under "Campaign_&lt;id&gt;_&lt;level number&gt;_rating"; for
    /// campaign 2, level 5 that is "Campaign_2_5_rating". Flushing is left to the caller, as Save
    /// does.
    /// </summary>
    public static void SaveRatingProgress()
    {
        CampaignProgressData ratingCampaign = GetRatingCampaign();
        if(ratingCampaign == null)
        {
            return;
        }
        
        string campaign_name = "Campaign_" + ratingCampaign.GetId();
        List<LevelProgressData> levels = ratingCampaign.GetLevels();

        foreach(LevelProgressData levelData in levels)
        {
            int level_num = levelData.GetNumber();
            string levelRating_name = campaign_name + "_" + level_num + "_rating";

            int rating = levelData.GetRating();

            PlayerPrefs.SetInt(levelRating_name, rating);
        }
    }

    /// <summary>
    /// Levels without a saved key keep their current rating; afterwards UpdateTotalScore recomputes
    /// the total without writing it.
    /// </summary>
    public static void LoadRatingProgress()
    {
        Debug.Log("LoadUsedEnergyProgress...");
        CampaignProgressData ratingCampaign = GetRatingCampaign();
        if (ratingCampaign == null)
        {
            return;
        }

        Debug.Log("LoadUsedEnergyProgress...1");

        string campaign_name = "Campaign_" + ratingCampaign.GetId();
        List<LevelProgressData> levels = ratingCampaign.GetLevels();

        foreach (LevelProgressData levelData in levels)
        {
            int level_num = levelData.GetNumber();
            string levelRating_name = campaign_name + "_" + level_num + "_rating";

            if (PlayerPrefs.HasKey(levelRating_name))
            {
                int rating = PlayerPrefs.GetInt(levelRating_name);

                levelData.SetRating(rating);
            }
        }

        UpdateTotalScore();
    }

    /// <summary>
    /// Unlike SaveRatingProgress, this flushes PlayerPrefs at once.
    /// </summary>
    public static void SaveShowAd(bool show)
    {
        int value = show ? 1 : 0;
        PlayerPrefs.SetInt("ShowAD", value);
        PlayerPrefs.Save();
    }

    public static void SaveRatedApp(bool rated)
    {
        int value = rated ? 1 : 0;
        PlayerPrefs.SetInt("RatedApp", value);
        PlayerPrefs.Save();
    }

    public static void LoadShowAd()
    {
        if (PlayerPrefs.HasKey("ShowAD"))
        {
            // Any positive stored value means true, zero or less means false.
            _showAd = PlayerPrefs.GetInt("ShowAD") > 0;
        }
        else
        {
            _showAd = true;
        }
    }

    public static void LoadRatedApp()
    {
        if (PlayerPrefs.HasKey("RatedApp"))
        {
            _ratedApp = PlayerPrefs.GetInt("RatedApp") > 0;
        }
        else
        {
            _ratedApp = false;
        }
    }

    /// <summary>
    /// Each state is stored as its position in Enum.GetValues, which lists members sorted by value,
    /// not as the value itself; LoadCampaignProgress maps the position back with GetValue. The
    /// campaign state goes under "Campaign_&lt;id&gt;" and each level state under
    /// "Campaign_&lt;id&gt;_&lt;level number&gt;_progress".
    /// </summary>
    public static void SaveCampaignProgress()
    {
        foreach(CampaignProgressData campaignData in GetCampaigns())
        {
            Debug.Log("find campaign id: " + campaignData.GetId());
            int index = Array.IndexOf(Enum.GetValues(campaignData.GetState().GetType()), campaignData.GetState());
            string campaign_name = "Campaign_" + campaignData.GetId();

            PlayerPrefs.SetInt(campaign_name, index);

            List<LevelProgressData> levels = campaignData.GetLevels();

            foreach(LevelProgressData levelData in levels)
            {
                int level_index = Array.IndexOf(Enum.GetValues(levelData.GetState().GetType()), levelData.GetState());
                int level_num = levelData.GetNumber();
                string levelProgress_name = campaign_name + "_" + level_num + "_progress";

                PlayerPrefs.SetInt(levelProgress_name, level_index);
            }
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tries campaign ids 0 through GetLastCampaignId inclusive. A campaign counts only when its
    /// "Campaign_&lt;id&gt;" key exists and the controller knows that id; levels without a saved
    /// key keep their current state.
    /// </summary>
    public static void LoadCampaignProgress()
    {
        CampaignController campaignController = CampaignController.Instance;
        if(campaignController == null)
        {
            return;
        }

        List<CampaignProgressData> campaigns = new List<CampaignProgressData>();
        int lastCampaignId = CampaignController.Instance.GetLastCampaignId();
        for(int i = 0; i <= lastCampaignId; ++i)
        {
            string campaign_name = "Campaign_" + i;

            if (PlayerPrefs.HasKey(campaign_name))
            {
                int campaign_index = PlayerPrefs.GetInt(campaign_name);
                CampaignProgressData find_campaign = campaignController.GetCampaignProgressData(i);
                if(find_campaign == null)
                {
                    continue;
                }

                // The saved position must be below the number of ProgressState members, since
                // GetValue throws for an index outside the array.
                ProgressState campaignState = (ProgressState)Enum.GetValues(find_campaign.GetState().GetType()).GetValue(campaign_index);
                find_campaign.SetState(campaignState);
                campaigns.Add(find_campaign);

                List<LevelProgressData> levels = find_campaign.GetLevels();

                foreach (LevelProgressData levelData in levels)
                {
                    int level_num = levelData.GetNumber();
                    string levelProgress_name = campaign_name + "_" + level_num + "_progress";

                    if(!PlayerPrefs.HasKey(levelProgress_name))
                    {
                        continue;
                    }

                    int level_index = PlayerPrefs.GetInt(levelProgress_name);

                    ProgressState levelState = (ProgressState)Enum.GetValues(levelData.GetState().GetType()).GetValue(level_index);
                    levelData.SetState(levelState);
                }
            }
        }

        // When no saved campaign is found, _campaigns keeps its earlier value and is written out
        // as it stands, so the keys exist on the next Load.
        if(campaigns.Count == 0)
        {
            SaveCampaignProgress();
        }
        else
        {
            SetCampaigns(campaigns);
        }
    }

    /// <summary>
    /// Uses its own "MultiplayerWins" key, separate from the networkWins GameData record, and
    /// returns 0 when the key is missing.
    /// </summary>
    public static int LoadMultiplayerWins()
    {
        int wins = 0;

        if (PlayerPrefs.HasKey("MultiplayerWins"))
        {
            wins = PlayerPrefs.GetInt("MultiplayerWins");
        }

        return wins;
    }

    public static void SaveMultiplayerWins(int wins)
    {
        PlayerPrefs.SetInt("MultiplayerWins", wins);
        PlayerPrefs.Save();
    }

    #endregion

    #region Common Methods

    /// <summary>
    /// TotalRating is written from GetRating, so a rating campaign's total wins over the cached
    /// value.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.SetInt("TotalRating", GetRating());

        // The key is only created, never changed, and its presence alone marks the player as
        // having played before.
        if (!PlayerPrefs.HasKey("IsFirstGame"))
        {
            PlayerPrefs.SetInt("IsFirstGame", 1);
        }

        // Both save calls run after the TotalRating write; SaveRatingProgress itself does not call
        // PlayerPrefs.Save, so the keys are flushed after it.
        SaveCampaignProgress();

        SaveRatingProgress();
        PlayerPrefs.Save();

        if(OnDataSaved == null)
        {
            return;
        }
        OnDataSaved();
    }

    /// <summary>
    /// Order matters: campaigns are loaded before ratings so GetRatingCampaign can find the rating
    /// campaign, and LoadRatingProgress then recomputes the total, replacing the TotalRating read
    /// here when a rating campaign exists.
    /// </summary>
    public static void Load()
    {
        if (PlayerPrefs.HasKey("TotalRating"))
        {
            int total = PlayerPrefs.GetInt("TotalRating");
            SetTotalScore(total);
        }

        // TeamController.Instance is dereferenced without a check, so it has to exist before Load
        // runs.
        Team team = PlayerPrefs.HasKey("Team") ? TeamController.Instance.GetTeam(PlayerPrefs.GetInt("Team")) : TeamController.Instance.GetTeam(TeamClass.Red);
        _selectedTeam = team;
        _isFirstGame = !PlayerPrefs.HasKey("IsFirstGame");

        LoadCampaignProgress();
        LoadRatingProgress();
        LoadRatedApp();
        LoadShowAd();

        if (OnDataLoaded == null)
        {
            return;
        }

        OnDataLoaded();
    }

    #endregion
}
