/*
 * Reacts when the local player wins a standard-mode level by choosing an achievement name. The
 * choice depends on the enemy count, the level's AI level and, for two or three enemies, whether
 * the enemies' teams are friends of each other. The name is looked up in the serialized list, and
 * a progress step is derived from how many entries count as main achievements of it. Both values
 * then go to GPSController.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementController : ControllerBase {

    [SerializeField]
    private List<AchievementData> _achievementData = new List<AchievementData>();

    public static AchievementController Instance { get; protected set; }

    /// <summary>
    /// Searches linearly and returns the first entry with an equal name, or null when none matches.
    /// </summary>
    public AchievementData GetAchievementData(string name){
        foreach(AchievementData d in _achievementData)
            if (d.GetName() == name) return d;
        return null;
    }

    /// <summary>
    /// Counts the entries for which IsMainAchievement(data) holds and splits 100 between them with
    /// integer division: 3 gives 33, 7 gives 14, and none gives 100.
    /// </summary>
    public int GetAchievementProgressUp(AchievementData data){
        int achievementsCount = 0;
        foreach (AchievementData achD in _achievementData)
        {
            if (achD.IsMainAchievement(data))
                achievementsCount++;
        }
        if (achievementsCount > 0)
            return 100 / achievementsCount;
        return 100;
    }


	protected override void  Awake (){
		base.Awake ();
		Instance = this;
	}

	protected override void OnDestroy (){
		base.OnDestroy ();
		// Clears the static reference only if it still points to this object, so a newer instance
		// keeps it.
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// The win handler is added here and removed in DisconnectFromEvents, so it runs only while the
	/// controller is connected.
	/// </summary>
	protected override void ConnectToEvents(){
        GameControllerBase.OnLocalPlayerWin += CheckWinEvent;
		base.ConnectToEvents ();
	}
	protected override void DisconnectFromEvents(){
        GameControllerBase.OnLocalPlayerWin -= CheckWinEvent;
		base.DisconnectFromEvents ();
	}

    private void CheckWinEvent(){
        Player localPlayer = PlayerController.Instance.GetLocalPlayer();
        if (localPlayer == null)
            return;
        Debug.Log("Try to get Achievement");
        LevelData curLevel = LevelController.Instance.GetCurrentLevel();
        // Other game modes never grant these achievements.
        if (curLevel == null || !curLevel.IsStandartGameMode)
            return;

        List<Player> enemies = PlayerController.Instance.GetEnemiesList(localPlayer);
        if (enemies == null)
            return;

        AchievementData achievement = null;
        // Enemy counts other than 1, 2 or 3, or an AI level not listed, leave achievement null,
        // and nothing is reported.
        switch(enemies.Count){
            case 1:
                switch(curLevel.GetAILevel()){
                    case AILevel.Easy:
                        achievement = GetAchievementData("First Blood - BEGINNER");
                        break;
                    case AILevel.Normal:
                        achievement = GetAchievementData("First Blood - ADVANCED");
                        break;
                    case AILevel.Hard:
                        achievement = GetAchievementData("First Blood - MASTER");
                        break;
                }
                break;
            case 2:
                switch (curLevel.GetAILevel())
                {
                    case AILevel.Easy:
                        // Two enemies on friendly teams select the Rampage variant; otherwise the
                        // Double kill variant is chosen.
                        if(enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()))
                            achievement = GetAchievementData("Rampage - EASY!");
                        else
                            achievement = GetAchievementData("Double kill - BEGINNER");
                        break;
                    case AILevel.Normal:
                        if (enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()))
                            achievement = GetAchievementData("Rampage - ADVANCED!");
                        else
                            achievement = GetAchievementData("Double kill - ADVANCED");
                        break;
                    case AILevel.Hard:
                        if (enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()))
                            achievement = GetAchievementData("Rampage - HARD!");
                        else
                            achievement = GetAchievementData("Double kill - MASTER");
                        break;
                }
                break;
            case 3:
                switch (curLevel.GetAILevel())
                {
                    case AILevel.Easy:
                        // Enemy 0 is compared with enemies 1 and 2 only; enemies 1 and 2 are not
                        // compared with each other.
                        if (enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()) && enemies[0].GetTeam().IsFriend(enemies[2].GetTeam()))
                            achievement = GetAchievementData("GodLike - EASY!");
                        else
                            achievement = GetAchievementData("Triple kill - BEGINNER");
                        break;
                    case AILevel.Normal:
                        if (enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()) && enemies[0].GetTeam().IsFriend(enemies[2].GetTeam()))
                            achievement = GetAchievementData("GodLike - ADVANCED!");
                        else
                            achievement = GetAchievementData("Triple kill - ADVANCED");
                        break;
                    case AILevel.Hard:
                        if (enemies[0].GetTeam().IsFriend(enemies[1].GetTeam()) && enemies[0].GetTeam().IsFriend(enemies[2].GetTeam()))
                            achievement = GetAchievementData("GodLike - HARD!");
                        else
                            achievement = GetAchievementData("Triple kill - MASTER");
                        break;
                }
                break;
        }

        // Achievement is also null when the chosen name is missing from the serialized list.
        if(achievement != null){
            int progress = GetAchievementProgressUp(achievement);
            // The progress passed on is the per-achievement step, for example 33 when three
            // entries count as main achievements.
            GPSController.Instance.TryOpenAchievement(achievement.GetKey(), progress);
            Debug.Log("Get achievement: " + achievement.GetName() + " in progress: " + progress);
        }
    }

}
