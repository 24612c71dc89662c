/*
 * Serializable achievement record holding a name, a key and a list of main achievements, with a
 * membership test by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class AchievementData  {
	[SerializeField] string _name;
	[SerializeField] string _key;
	[SerializeField] List<AchievementData> _mainAchievements = new List<AchievementData>();

	public AchievementData(){
	}

	public string GetName(){
		return _name;
	}

	public string GetKey(){
		return _key;
	}

	public List<AchievementData> GetMainAchievements(){
		return _mainAchievements;
	}

	/// <summary>
	/// Matches by key string value rather than by reference, so a separate copy with the same key
	/// counts; an empty list gives false.
	/// </summary>
	public bool IsMainAchievement(AchievementData data){
		foreach(AchievementData ach in _mainAchievements){
			if(ach.GetKey() == data.GetKey()) return true;
		}
		return false;
	}
}
