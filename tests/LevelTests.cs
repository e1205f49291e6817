/*
 * Drives the loading scene and single level scenes through scripted input, and checks what players
 * see and what gets saved. Input includes waits, clicks, keys and the relic, boss, clear and fail
 * events. State carries across steps in PlayerPrefs, the GlobalData, StageManager and LoadManager
 * singletons, Time.timeScale and Player.log. Prefs are written before Level or Load because the
 * scenes read them when they start. The 5.1 s waits after a retry or Next cover the trip through
 * the loading scene, whose timing the first test pins down.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
	[Fact]
	public void LoadingShowsOneBackgroundAndTipCountsToHundredThenGoesOn()
	{
		// The target is set before the loading scene starts, because that scene moves on to
		// whatever SceneName holds.
		LoadManager.Instance.SceneName = "MainScene";
		// After 2.52 s of play the label is expected to read 50%, with exactly one background and
		// one tip shown.
		Load("LoadingScene", 2.52f);
		Assert.Equal("Loading... 50%", GameObject.Find("LoadingFont").GetComponent<UILabel>().text);
		Assert.Single(GameObject.Find("Backgrounds").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
		Assert.Single(GameObject.Find("Tips").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
		// The total is now 5.02 s and the label reads 100%. The extra 0.1 s (5.12 s in all)
		// reaches MainScene, which is why 5.1 s waits elsewhere are enough for a scene change.
		Run("wait 2.5");
		Assert.Equal("Loading... 100%", GameObject.Find("LoadingFont").GetComponent<UILabel>().text);
		Run("wait 0.1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Load("LoadingScene");
		// On a fresh load, presetting loadingCnt to 0.3 is expected to reach MainScene within one
		// second instead of about five.
		GameObject.Find("Loading").GetComponent<LoadingController>().loadingCnt = 0.3f;
		Run("wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void LevelStartRestoresItemsFollowsTheCameraRecordsAndShowsTheFirstAdOnce()
	{
		// The saved relic count is written before the level starts and comes back as curGetItem =
		// 1.
		PlayerPrefs.SetInt("GET_ITEMS", 1);
		Level(1, 2);
		Assert.Equal(1, GlobalData.Instance.curGetItem);
		Assert.Equal("Main Camera", Obj("BackGround").transform.parent.name);
		Assert.Equal("Main Camera", Obj("WallParticle").transform.parent.name);
		Assert.Equal("UI_Num02_01", Sprite("RelicHud/Num01"));
		Assert.False(Active("RelicHud/Num02"));
		Assert.True(Everyplay.IsRecording());
		// The first entry into a level logs the default ad zone and writes a per-scene
		// FIRST_ENTERED_AD key, which the second entry below checks.
		Assert.True(Logged("Advertisement: defaultZone"));
		Assert.Equal(0, Pref("FIRST_ENTERED_AD Stage01_Level002"));
		// Clearing the log makes the next assertion see only what the second entry of the same
		// level logs.
		Player.log.Clear();
		Level(1, 2);
		Assert.False(Logged("Advertisement"));
		Assert.False(Active("0102BossMode"));
	}

	/// <summary>
	/// Rows are (stage, level, saved relics, first sprite, second sprite). Six relics at 1-9 split
	/// as a full first digit sprite (05_05) plus 02_01. Three at 3-10 give 05_03 and 05_00. Level
	/// 1-1 with none shows neither.
	/// </summary>
	[Theory]
	[InlineData(1, 1, 0, null, null)]
	[InlineData(1, 9, 6, "UI_Num05_05", "UI_Num02_01")]
	[InlineData(3, 10, 3, "UI_Num05_03", "UI_Num05_00")]
	public void HudRelicSpritesSplitAboveFive(int stage, int level, int items, string first, string rest)
	{
		PlayerPrefs.SetInt("GET_ITEMS", items);
		Level(stage, level);
		Assert.Equal(first, Sprite("RelicHud/Num01"));
		Assert.Equal(rest, Sprite("RelicHud/Num02"));
	}

	[Fact]
	public void BossModeResumesAtTheBossAndARetryKeepsTheItems()
	{
		Level(1, 5);
		// Two relics, then the boss, then a failure. Retry from the result panel reloads with the
		// boss mode and save block active and keeps both relics.
		Run("relic", "relic", "boss", "fail", "wait 0.1", "click RetryButton", "wait 5.1");
		Assert.Equal("Stage01_Level005", Application.loadedLevelName);
		Assert.True(Active("Stage01_Level005/0105BossMode"));
		Assert.True(Active("Stage01_Level005/SaveBlock"));
		Assert.Equal(2, GlobalData.Instance.curGetItem);
	}

	[Fact]
	public void PauseOnlyOnceStartedAndResume()
	{
		// The helper is skipped and a single Player.Step is taken, so the first pause click lands
		// before the level has started and is ignored. After 0.05 s the same click pauses.
		StageManager.Instance.levelNum = 2;
		Application.LoadLevel("Stage01_Level002");
		Player.Step();
		Player.Click("PauseBt");
		Assert.Null(Obj("PausePanel(Clone)"));
		Run("wait 0.05", "click PauseBt");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Active("PausePanel(Clone)"));
		Assert.False(Active("PauseBt"));
		Assert.True(GameObject.Find("Main Camera").GetComponent<MotionBlur>().extraBlur);
		Run("click ResumeButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Obj("PausePanel(Clone)"));
		Assert.True(Active("PauseBt"));
	}

	[Fact]
	public void EscapePausesThenAsksToQuitAndNoRestoresThePause()
	{
		Level(1, 2);
		Run("key escape");
		Assert.True(Active("PausePanel(Clone)"));
		// A second escape while paused swaps the pause panel for the quit prompt. Answering No
		// brings the pause panel back.
		Run("key escape");
		Assert.True(Active("BackButtonArlam(Clone)"));
		Assert.False(Active("PausePanel(Clone)"));
		Run("click BackButtonArlam(Clone)/NoButton");
		Assert.Null(Obj("BackButtonArlam(Clone)"));
		Assert.True(Active("PausePanel(Clone)"));
	}

	[Fact]
	public void PauseOptionsToggleTheSavedSoundsLockTheBottomAndLink()
	{
		// A flag value of 1 means effects are off, so the FX switch shows BarOff. One click stores
		// 0 and restores full effect volume.
		PlayerPrefs.SetInt("SE_ONOFF", 1);
		Level(1, 2);
		Run("click PauseBt", "click Buttons/OptionButton");
		Assert.Equal("UI_Option_BarOff", Sprite("SoundController/FX/FxOff"));
		// While options are open, Main and Retry stop taking clicks and Resume is hidden. Back
		// restores all three.
		Assert.False(Clickable("Buttons/MainButton"));
		Assert.False(Clickable("Buttons/RetryButton"));
		Assert.False(Active("ResumeButton"));
		Run("click SoundController/FX", "click SoundController/Music", "click RateButton");
		Assert.Equal(0, Pref("SE_ONOFF"));
		Assert.Equal(1, Pref("BGM_ONOFF"));
		Assert.Equal(1f, NGUITools.soundVolume);
		Assert.Equal(0f, SoundManager.Instance.GetBgmVolume);
		Assert.True(Logged("OpenURL http://itunes.apple.com/"));
		Run("click Buttons/BackButton");
		Assert.Null(Obj("Option(Clone)"));
		Assert.True(Clickable("Buttons/MainButton"));
		Assert.True(Active("ResumeButton"));
	}

	[Fact]
	public void PauseMainGoesToTheStageSelectThroughLoading()
	{
		Level(1, 2);
		// Main first asks through ExitPanel, and its Back only hides it. Exit goes through
		// LoadingScene with StageSelectScene as the target and resets timeScale to 1.
		Run("click PauseBt", "click Buttons/MainButton");
		Assert.True(Active("ExitPanel"));
		Run("click ExitPanel/BackButton");
		Assert.False(Active("ExitPanel"));
		Run("click Buttons/MainButton", "click ExitButton");
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Equal("StageSelectScene", LoadManager.Instance.SceneName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PauseRetryStartsTheLevelAgainFromNothing()
	{
		PlayerPrefs.SetInt("GET_ITEMS", 2);
		Level(1, 2);
		// No on the restart prompt just closes it. Yes reloads the level with curGetItem reset to
		// 0, even though two relics were saved.
		Run("click PauseBt", "click Buttons/RetryButton", "click RestartPanel/NoButton");
		Assert.False(Active("RestartPanel"));
		Run("click Buttons/RetryButton", "click RestartPanel/YesButton", "wait 5.1");
		Assert.Equal("Stage01_Level002", Application.loadedLevelName);
		Assert.Equal(0, GlobalData.Instance.curGetItem);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RelicFlashStaysOnlyOnceAllRelicsAreIn()
	{
		Level(1, 2);
		// One relic flashes the backing sprite for well under a second. After the second relic it
		// is still on a full second later.
		Run("relic", "wait 0.35");
		Assert.True(Active("RelicHud/SpriteBack"));
		Run("wait 0.5");
		Assert.False(Active("RelicHud/SpriteBack"));
		Run("relic", "wait 1");
		Assert.True(Active("RelicHud/SpriteBack"));
	}

	[Fact]
	public void ClearShowsTheResultSavesProgressAndIgnoresASecondEnd()
	{
		GlobalData.Instance.OnePlay = true;
		Level(1, 9);
		// Six relics and a clear, then a fail that must not open a second result panel.
		Run("relic", "relic", "relic", "relic", "relic", "relic", "clear", "fail", "wait 0.1");
		Assert.Single(Obj("Anchor").transform.Cast<Transform>(), t => t.name == "ResultPanel(Clone)");
		Assert.True(Active("ResultPanel(Clone)/Cleared"));
		Assert.False(Active("ResultPanel(Clone)/Failed"));
		Assert.False(Active("HUD"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("UI_Num05_05", Sprite("Relic/Num02"));
		Assert.Equal("UI_Num02_01", Sprite("Relic/Num01"));
		Assert.Equal("Ui_LevelClear_OneTry", Sprite("BadAss/BadAssIcon"));
		Assert.Equal(1, Pref("ONETRY_1_9"));
		// The level's best is stored as 6 relics, and clearing level 9 opens up to level 10.
		Assert.Equal(6, Pref("STAGE01_LEVEL009"));
		Assert.Equal(10, Pref("ClearLevelNum1"));
		Assert.True(Clickable("NextButton"));
	}

	[Fact]
	public void FailureEndsTheOneTryRunAndKeepsNextShutWhenTheNextLevelIsLocked()
	{
		// With OnePlay set, a failure writes -1 to the one-try key and Next stays shut because
		// level 3 is not open yet.
		GlobalData.Instance.OnePlay = true;
		Level(1, 2);
		Run("fail", "wait 0.1");
		Assert.True(Active("ResultPanel(Clone)/Failed"));
		Assert.False(Active("ResultPanel(Clone)/Relic"));
		Assert.False(Clickable("NextButton"));
		Assert.Equal(-1, Pref("ONETRY_1_2"));
		// A later clear keeps the -1 and shows the OneTryOff badge.
		Run("click RetryButton", "wait 5.1", "clear", "wait 0.1");
		Assert.Equal(-1, Pref("ONETRY_1_2"));
		Assert.Equal("Ui_LevelClear_OneTryOff", Sprite("BadAss/BadAssIcon"));
	}

	[Fact]
	public void FailureLeavesNextOpenWhenTheNextLevelIsAlreadyOpen()
	{
		// Levels up to 5 are already open, so Next works after a failure. Clearing level 3 first
		// time writes 1 to its one-try key.
		PlayerPrefs.SetInt("ClearLevelNum1", 5);
		Level(1, 2);
		Run("fail", "wait 0.1");
		Assert.True(Clickable("NextButton"));
		Run("click NextButton");
		Assert.Equal("Stage01_Level003", LoadManager.Instance.SceneName);
		Run("wait 5.1", "clear", "wait 0.1");
		Assert.Equal(1, Pref("ONETRY_1_3"));
		Assert.Equal("Ui_LevelClear_OneTry", Sprite("BadAss/BadAssIcon"));
	}

	[Fact]
	public void ClearNeverLowersTheOpenLevelsNorTheBestRelics()
	{
		// Saved values above what this clear earns (5 open levels, 2 best relics) stay as they
		// were, while levelNum still advances to 3.
		PlayerPrefs.SetInt("ClearLevelNum1", 5);
		PlayerPrefs.SetInt("STAGE01_LEVEL002", 2);
		Level(1, 2);
		Run("relic", "clear", "wait 0.1");
		Assert.Equal(5, Pref("ClearLevelNum1"));
		Assert.Equal(2, Pref("STAGE01_LEVEL002"));
		Assert.Equal(3, StageManager.Instance.levelNum);
	}

	[Fact]
	public void LevelTenClearsTheChapterAndNextPlaysTheCutScene()
	{
		// Clearing level 10 of stage 2 sets three stage-completion flags to 1, and Next goes to
		// the video cut scene.
		Level(2, 10);
		Run("clear", "wait 0.1");
		Assert.Equal(1, Pref("LevelAllClear2"));
		Assert.Equal(1, Pref("StageClear02"));
		Assert.Equal(1, Pref("StageClearNow02"));
		Run("click NextButton");
		Assert.Equal("VideoCutScene", Application.loadedLevelName);
	}

	/// <summary>
	/// Rows are (stage, level, CANCEL_REVIEW, prompt expected). The prompt follows 1-6 and 3-9 but
	/// not 1-5, and a stored cancel of 1 suppresses it at 2-8.
	/// </summary>
	[Theory]
	[InlineData(1, 6, 0, true)]
	[InlineData(1, 5, 0, false)]
	[InlineData(3, 9, 0, true)]
	[InlineData(2, 8, 1, false)]
	public void ReviewPromptAfterItsLevelsUnlessCancelled(int stage, int level, int cancelled, bool shown)
	{
		PlayerPrefs.SetInt("CANCEL_REVIEW", cancelled);
		Level(stage, level);
		Run("clear", "wait 0.1");
		Assert.Equal(shown, Active("ReviewRate(Clone)"));
	}

	[Fact]
	public void AnAdPlaysAfterEveryVideoCountMaxLevelEnds()
	{
		Level(1, 2);
		Player.log.Clear();
		// Each pass restarts from the pause menu and fails. With videoCountMax = 3, three failures
		// log no non-skip ad, the fourth one does, and videoCount then reads 3.
		for (int i = 0; i < GlobalData.Instance.videoCountMax; ++i)
			Run("click PauseBt", "click Buttons/RetryButton", "click RestartPanel/YesButton", "wait 5.1", "fail", "wait 0.1");
		Assert.False(Logged("Advertisement: " + GlobalData.Instance.nonSkipVideoId));
		Run("click RetryButton", "wait 5.1", "fail", "wait 0.1");
		Assert.True(Logged("Advertisement: " + GlobalData.Instance.nonSkipVideoId));
		Assert.Equal(GlobalData.Instance.videoCountMax, GlobalData.Instance.videoCount);
	}

	[Fact]
	public void ResultMainGoesToTheMainMenuAndStopsRecording()
	{
		PlayerPrefs.SetInt("GET_ITEMS", 2);
		Level(1, 2);
		// Recording continues while the result panel shows. Main stops it, clears GET_ITEMS to -1
		// and goes to MainScene.
		Run("fail", "wait 1.5");
		Assert.True(Everyplay.IsRecording());
		Run("click MainButton");
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(-1, Pref("GET_ITEMS"));
		Run("wait 5.1");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void ResultNextGoesToTheOpenedLevel()
	{
		Level(1, 2);
		Run("clear", "wait 0.1", "click NextButton");
		Assert.False(Everyplay.IsRecording());
		Run("wait 5.1");
		Assert.Equal("Stage01_Level003", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RecordingStopsAfterAClearAndTheWarningPlaysTheLastOne()
	{
		Level(1, 2);
		Run("clear", "wait 1.1");
		Assert.False(Everyplay.IsRecording());
		Run("click EveryPlay");
		Assert.True(Active("EveryPlay_Warning(Clone)"));
		Run("click EveryPlay_Warning(Clone)/CloseButton");
		Assert.Null(Obj("EveryPlay_Warning(Clone)"));
		// The replay log only appears when the device is not single-core, so the expectation
		// follows that check.
		Assert.Equal(!Everyplay.IsSingleCoreDevice(), Logged("Everyplay: playing the last recording (level 1 - 02"));
	}

	[Fact]
	public void SkipHidesTheCutScene()
	{
		Load("VideoCutScene");
		Run("click SkipButton");
		Assert.False(Active("CutScene/Video"));
	}
}
