/*
 * Checks the title flow and main menu: the boot path to MainScene, sound and language settings
 * restored from PlayerPrefs, and the options popup with its sound, language, credits and reset
 * pages. It also covers escape handling, link buttons and Play. For both sound flags, 1 means off.
 * A pref reading -1 is the value an unsaved or erased key is expected to give here. The 1.6 s
 * waits let popups finish closing or opening before the next check.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests : Play
{
	/// <summary>
	/// The highlight colour for the selected language label. Unselected labels are compared against
	/// gray.
	/// </summary>
	private static readonly Color Orange = new Color(1f, 142 / 255f, 0f);

	private static Color LabelColor(int i) { return Obj("LocalPanel/Local" + i).GetComponent<UILabel>().color; }

	[Fact]
	public void BootGoesThroughLogoAndPrologueToTheMainMenu()
	{
		// A 0.1 s run from the logo scene is expected to already reach MainScene.
		Load("LogoScene", 0.1f);
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void StartSetsSoundAndLanguageFromSavedChoices()
	{
		// BGM_ONOFF = 1 keeps the music source playing at volume 0. With SE_ONOFF unset, effects
		// stay at full volume. LOCAL_IDX = 3 highlights label 3.
		PlayerPrefs.SetInt("BGM_ONOFF", 1);
		PlayerPrefs.SetInt("LOCAL_IDX", 3);
		Load("MainScene");
		AudioSource music = GameObject.Find("UI Root (2D)").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal(0f, music.volume);
		Assert.Equal("UI_Option_BarOff", Sprite("Music/BgmOn"));
		Assert.Equal("UI_Option_BarOn", Sprite("FX/FxOff"));
		Assert.Equal(1f, NGUITools.soundVolume);
		Assert.Equal(Orange, LabelColor(3));
		Assert.Equal(Color.gray, LabelColor(0));
	}

	[Fact]
	public void OptionsOpenAndCloseByButtonAndByEscape()
	{
		Load("MainScene");
		Run("click OptionButton");
		Assert.True(Active("Popup_Windows/Panel"));
		Assert.False(Active("PanelMain"));
		Run("click Panel/CloseButton", "wait 1.6");
		Assert.False(Active("Popup_Windows/Panel"));
		Assert.True(Clickable("PlayButton"));
		Run("click OptionButton", "key escape", "wait 1.6");
		Assert.False(Active("Popup_Windows/Panel"));
		Assert.True(Active("PanelMain"));
	}

	[Fact]
	public void SoundTogglesAreHeardAtOnceAndSaved()
	{
		Load("MainScene");
		// Turning both switches off stores 1 in each flag and silences effects and music at once.
		Run("click OptionButton", "click FX", "click Music");
		Assert.Equal(0f, NGUITools.soundVolume);
		Assert.Equal(0f, GameObject.Find("UI Root (2D)").GetComponent<AudioSource>().volume);
		Assert.Equal(1, Pref("SE_ONOFF"));
		Assert.Equal(1, Pref("BGM_ONOFF"));
		Run("click FX");
		Assert.Equal("UI_Option_BarOn", Sprite("FX/FxOff"));
		Assert.Equal(0, Pref("SE_ONOFF"));
	}

	[Fact]
	public void EffectsSliderSetsTheVolumeWhichTheFxSwitchGivesBack()
	{
		Load("MainScene");
		// The slider value becomes both the NGUI sound volume and GlobalData.fxVolume. Switching
		// FX off and on returns to 0.3, not 1.
		Run("click OptionButton", "slide Slider 0.3");
		Assert.Equal(0.3f, NGUITools.soundVolume, 3);
		Assert.Equal(0.3f, GlobalData.Instance.fxVolume, 3);
		Run("click FX", "click FX");
		Assert.Equal(0.3f, NGUITools.soundVolume, 3);
	}

	[Fact]
	public void LanguageYesSavesAndReloadsWithTheNewHighlight()
	{
		Load("MainScene");
		// Picking label 4 and confirming stores index 4, switches to Japan and reloads with label
		// 4 highlighted.
		Run("click OptionButton", "click LocalButton", "wait 1.6", "click Local4", "click Confirm/YesButton", "wait 0.1");
		Assert.Equal(4, Pref("LOCAL_IDX"));
		Assert.Equal("Japan", Localization.instance.currentLanguage);
		Assert.False(Active("LocalPanel"));
		Assert.Equal(Orange, LabelColor(4));
		Scenes.Register(null);
		// A saved LANGUAGE string is applied on the next load of MainScene.
		PlayerPrefs.SetString("LANGUAGE", "Spain");
		Load("MainScene");
		Assert.Equal("Spain", Localization.instance.currentLanguage);
	}

	[Fact]
	public void LanguageNoKeepsTheChoiceAndFreesTheCloseButton()
	{
		Load("MainScene");
		// While the confirm box is up, the panel's Close button takes no clicks. No frees it and
		// leaves LOCAL_IDX unsaved.
		Run("click OptionButton", "click LocalButton", "wait 1.6", "click Local2");
		Assert.False(Clickable("LocalPanel/Close"));
		Run("click Confirm/NoButton");
		Assert.False(Active("Confirm"));
		Assert.True(Clickable("LocalPanel/Close"));
		Assert.Equal(-1, Pref("LOCAL_IDX"));
		Run("click LocalPanel/Close", "wait 1.6");
		Assert.False(Active("LocalPanel"));
		Assert.True(Active("PanelMain"));
	}

	[Fact]
	public void CreditsSwipeBetweenTwoPagesAndCloseBackToTheFirst()
	{
		Load("MainScene");
		// There are two pages: the overlay camera moves to y = -1000 for the second, a further
		// swipe up does nothing, and a swipe down returns to 0. Closing from page two also resets
		// it to 0.
		Run("click OptionButton", "click CreditButton", "wait 1.6", "swipe up", "wait 3");
		Assert.Equal(-1000f, CameraY("OverlayCamera"));
		Run("swipe up", "wait 3");
		Assert.Equal(-1000f, CameraY("OverlayCamera"));
		Run("swipe down", "wait 3");
		Assert.Equal(0f, CameraY("OverlayCamera"));
		Run("swipe up", "wait 3", "key escape", "wait 1.6");
		Assert.Equal(0f, CameraY("OverlayCamera"));
		Assert.False(Active("CreditPanel"));
		Assert.True(Active("PanelMain"));
	}

	[Theory]
	[InlineData("YesButton", -1)]
	[InlineData("NoButton", 3)]
	public void ResetEraseAllSavedDataOnYesOnly(string answer, int left)
	{
		PlayerPrefs.SetInt("ClearLevelNum1", 3);
		Load("MainScene");
		Run("click OptionButton", "click ResetButton", "click Reset/" + answer, "wait 1.6");
		Assert.Equal(left, Pref("ClearLevelNum1"));
		Assert.False(Active("Popup_Windows/Panel"));
	}

	[Fact]
	public void EscapeClosesTheTopLayerFirstAndOnlyThenAsksToQuit()
	{
		Load("MainScene");
		// The first escape closes the language panel, and only a second one opens the quit prompt.
		Run("click OptionButton", "click LocalButton", "wait 1.6", "key escape", "wait 1.6");
		Assert.False(Active("LocalPanel"));
		Assert.False(Active("QuitPanel"));
		Run("key escape");
		Assert.True(Active("QuitPanel"));
		Run("click QuitPanel/NoButton");
		Assert.False(Active("QuitPanel"));
	}

	[Fact]
	public void LinksOpenTheirUrls()
	{
		Load("MainScene");
		Run("click FaceBookButton", "click TwitterButton", "click CutSceneButton");
		Assert.True(Logged("OpenURL https://m.facebook.com/ExampleGamePage"));
		Assert.True(Logged("OpenURL https://twitter.com/ExampleGamePage"));
		Assert.True(Logged("OpenURL https://www.youtube.com/watch?v=EXAMPLE_VIDEO"));
	}

	[Fact]
	public void StartGoesToTheStageSelect()
	{
		Load("MainScene");
		Run("click PlayButton");
		Assert.Equal("StageSelectScene", Application.loadedLevelName);
	}
}
