using UnityEngine;

/// <summary>
/// The language the game's text starts in: the choice made in the language panel, saved so that
/// it holds after the main scene reloads and on the next start.
/// </summary>
public class LocalizationMgr : MonoBehaviour
{
	public static LocalizationMgr instance;

	public string startingLanguage
	{
		get { return PlayerPrefs.GetString("LANGUAGE", "English"); }
		set { PlayerPrefs.SetString("LANGUAGE", value); }
	}

	void Awake()
	{
		instance = this;
		Localization.instance.currentLanguage = startingLanguage;
	}
}
