using UnityEngine;

namespace UnityGameType
{
	/// <summary>
	/// The saved sound switches, 0 on and 1 muted, under the keys that the pause options use too.
	/// </summary>
	public class DataManager : Singleton<DataManager>
	{
		public int GetBgmMute()
		{
			return PlayerPrefs.GetInt("BGM_ONOFF", 0);
		}

		public int GetFxMute()
		{
			return PlayerPrefs.GetInt("SE_ONOFF", 0);
		}

		public void SetBgmMute(int mute)
		{
			PlayerPrefs.SetInt("BGM_ONOFF", mute);
			PlayerPrefs.Save();
		}

		public void SetFxMute(int mute)
		{
			PlayerPrefs.SetInt("SE_ONOFF", mute);
			PlayerPrefs.Save();
		}
	}
}
