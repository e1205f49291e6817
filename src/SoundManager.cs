using UnityEngine;

/// <summary>
/// Turns the music and the effects on and off; the change is heard at once.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private float bgmVolume = 1f;

	public float GetBgmVolume
	{
		get { return bgmVolume; }
	}

	public void SetBgmVolume(bool on)
	{
		bgmVolume = on ? 1f : 0f;
		// 지금 나오는 음악에 바로 적용
		GameObject root = GameObject.Find("UI Root (2D)");
		if (root != null && root.audio != null)
		{
			root.audio.volume = bgmVolume;
		}
	}

	/// <summary>
	/// On gives back the effects volume that the slider set.
	/// </summary>
	public void SetSeVolume(bool on)
	{
		NGUITools.soundVolume = on ? GlobalData.Instance.fxVolume : 0f;
	}
}
