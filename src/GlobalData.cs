using UnityEngine;

/// <summary>
/// The play state that the scenes hand on to each other, and the ad settings.
/// </summary>
public class GlobalData : Singleton<GlobalData>
{
	public int curGetItem;					// 이번 레벨에서 모은 유물 수
	public bool bossMode;
	public bool BossDrawCheck;
	public bool OnePlay;					// 한 번에 깨는 중인가
	public bool gameStart;
	public int stageLockIdx;
	public int curStageIdx;
	public float fxVolume = 1f;

	// 광고 설정
	public int videoCountMax = 3;			// level ends between two ads
	public int videoCount = 3;				// its countdown
	public string skipVideoId = "video";
	public string nonSkipVideoId = "rewardedVideo";
}
