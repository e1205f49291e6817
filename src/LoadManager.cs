using UnityEngine;

/// <summary>
/// Where the loading screen goes on to.
/// </summary>
public class LoadManager : Singleton<LoadManager>
{
	public string SceneName;

	/// <summary>
	/// Goes through the loading screen to the level that StageManager holds.
	/// </summary>
	public void PlaySceneChange()
	{
		StageManager stage = StageManager.Instance;
		SceneName = string.Format("{0}Stage{1:00}_Level{2:000}", stage.stageGrade, stage.stageNum, stage.levelNum);
		Application.LoadLevel("LoadingScene");
	}
}
