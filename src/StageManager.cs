using UnityEngine;

/// <summary>
/// The chapter and level being played (both 1-based), the grade, and the levels that clears open.
/// </summary>
public class StageManager : Singleton<StageManager>
{
	public int stageNum = 1;
	public int levelNum = 1;
	public string stageGrade;				// "" 보통 / "H" 어려움

	void Awake()
	{
		stageGrade = PlayerPrefs.GetString("SAVE_THE_GRADE", string.Empty);
	}

	/// <summary>
	/// On a clear: opens the next level and moves to it. ClearLevelNum is never lowered.
	/// </summary>
	public void StageLevelSet()
	{
		++levelNum;
		string key = string.Format("ClearLevelNum{0}", stageNum);
		if (PlayerPrefs.GetInt(key, 1) < levelNum)
		{
			PlayerPrefs.SetInt(key, levelNum);
		}
	}

	/// <summary>
	/// On a failure: true, and moves to the next level, when that level is already open.
	/// </summary>
	public bool ChangeCheck()
	{
		if (PlayerPrefs.GetInt(string.Format("ClearLevelNum{0}", stageNum), 1) <= levelNum)
		{
			return false;
		}
		++levelNum;
		return true;
	}
}
