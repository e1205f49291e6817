/*
 * Drives the stage select scene through host commands and checks what it shows against saved
 * progress. Each test that seeds PlayerPrefs or the StageManager and GlobalData singletons does so
 * before loading the scene. It then runs clicks, swipes, key presses and waits, and reads back
 * active objects, sprite names, camera height and prefs. Confirm is the shared route to a level's
 * play-confirm panel.
 */
using UnityEngine;
using Xunit;

public class StageSelectTests : Play
{
	/// <summary>
	/// Opens chapter one and taps the level's button. A level above the saved clear count is not
	/// clickable, so callers that need later levels raise ClearLevelNum1 first.
	/// </summary>
	private static void Confirm(int level)
	{
		Chapters();
		Run("click StageButton01/StartButton", "click Button" + level);
	}

	[Fact]
	public void StartShowsChaptersFromSavedProgressAndOpensTheFirst()
	{
		// Chapter three is marked cleared. The scene still opens on chapter one, keeps chapter
		// four behind its lock background, and writes the purchase pref as it starts.
		PlayerPrefs.SetInt("StageClear03", 1);
		Load("StageSelectScene", 5.5f);
		Assert.False(Active("StageButton04/StageLock/Clear_Script"));
		Assert.True(Active("StageButton04/StageLock_BG/Title_Script"));
		Assert.True(Active("StageButton01/StageLock/Clear_Script"));
		Assert.False(Active("StageButton01/StageLock_BG"));
		Assert.True(Active("StageButton01/StartButton"));
		Assert.True(Active("SwipeTutorial1"));
		Assert.False(Active("StageButton02/StageLock"));
		Assert.True(Active("StageButton03/StageLock_BG/Title_Script"));
		Assert.True(Active("Hard"));
		Assert.False(Active("Normal"));
		Assert.Equal(1, Pref("InappPerchase1"));
	}

	[Fact]
	public void SwipeTutorialTakesUpThenDownThenBoth()
	{
		Load("StageSelectScene", 5.5f);
		// While the tutorial runs, the start button's collider is off.
		Assert.False(Clickable("StageButton01/StartButton"));
		// An up swipe at the top is ignored and the camera stays at 0. The first down swipe moves
		// it 800 and brings up the second tutorial step without saving a phase yet.
		Run("swipe up", "wait 6");
		Assert.Equal(0f, CameraY("Camera"));
		Run("swipe down", "wait 6");
		Assert.Equal(800f, CameraY("Camera"));
		Assert.True(Active("SwipeTutorial2"));
		Assert.Equal(-1, Pref("TUTORIAL_PHASE"));
		// In the second step a further down swipe is held at 800. Only the swipe back up to 0
		// completes it, saving phase 2 and enabling the start button.
		Run("swipe down", "wait 6");
		Assert.Equal(800f, CameraY("Camera"));
		Run("swipe up", "wait 6");
		Assert.Equal(0f, CameraY("Camera"));
		Assert.Equal(2, Pref("TUTORIAL_PHASE"));
		Assert.True(Clickable("StageButton01/StartButton"));
		// Four down swipes from 0 end at 2400, so the camera stops after three 800 steps.
		Run("swipe down", "wait 6", "swipe down", "wait 6", "swipe down", "wait 6", "swipe down", "wait 6");
		Assert.Equal(2400f, CameraY("Camera"));
	}

	[Fact]
	public void ChapterTapShowsItsLevelsOpenUpToTheSavedClear()
	{
		// With three levels cleared, Button3 is the last clickable button and Button4 carries the
		// deactivated overlay.
		PlayerPrefs.SetInt("ClearLevelNum1", 3);
		Chapters();
		Run("click StageButton01/StartButton");
		Assert.False(Active("StagePanel"));
		Assert.True(Active("CutScene0Button"));
		Assert.True(Clickable("Button3"));
		Assert.False(Active("Button3/Sprite/LevelDeActiveButton"));
		Assert.False(Clickable("Button4"));
		Assert.True(Active("Button4/Sprite/LevelDeActiveButton"));
		Assert.True(Active("MainBG/MainBG01"));
		Assert.False(Active("MainBG/MainBG02"));
	}

	[Theory]
	[InlineData(0, false, false)]
	[InlineData(1, true, false)]
	[InlineData(0, false, true)]
	[InlineData(1, true, true)]
	public void LaterChapterNeedsThePreviousOneCleared(int cleared, bool opens, bool resumed)
	{
		PlayerPrefs.SetInt("LevelAllClear1", cleared);
		// Resumed starts the camera on chapter two at 800, as the non-resumed path reaches with
		// one down swipe.
		GlobalData.Instance.curStageIdx = resumed ? 1 : 0;
		Chapters();
		if (!resumed) Run("swipe down", "wait 8");
		Run("click StageButton02/StartButton");
		Assert.Equal(opens, Active("LevelPanel"));
		Assert.Equal(opens ? 2 : 1, StageManager.Instance.stageNum);
		// If chapter two opens, the swipe leaves the level panel camera at 0. If it is locked,
		// stageNum stays 1 and the select camera moves from 800 to 1600.
		Run("swipe down", "wait 6");
		Assert.Equal(opens ? 0f : 1600f, CameraY("Camera"));
	}

	[Theory]
	[InlineData(1, 0, "Ui_LevelClear_RelicOff", null, null, "Ui_LevelClear_BossModeOff")]
	[InlineData(2, 1, "Ui_LevelClear_Relic", null, "UI_Num02_01", "Ui_LevelClear_BossModeOff")]
	[InlineData(9, 6, "Ui_LevelClear_Relic", "UI_Num02_01", "UI_Num05_05", "Ui_LevelClear_BossModeOff")]
	[InlineData(5, 4, "Ui_LevelClear_Relic", null, "UI_Num04_04", "Ui_LevelClear_BossMode")]
	public void ConfirmPanelShowsBestRelicsAndBoss(int level, int best, string icon, string overFive, string upToFive, string boss)
	{
		// Ten cleared levels make every level in the rows reachable. A saved best of 0 turns the
		// relic icon off and hides both digits, while best 6 on level 9 shows both digit sprites.
		PlayerPrefs.SetInt("ClearLevelNum1", 10);
		PlayerPrefs.SetInt(string.Format("STAGE01_LEVEL{0:000}", level), best);
		Confirm(level);
		Assert.Equal(string.Format("UI_RelicNum{0:00}", level), Sprite("Stage/LevelNumber"));
		Assert.Equal(icon, Sprite("Relic/RelicIcon"));
		Assert.Equal(overFive != null, Active("Relic/RelicNum01"));
		Assert.Equal(upToFive != null, Active("Relic/RelicNum02"));
		if (overFive != null) Assert.Equal(overFive, Sprite("Relic/RelicNum01"));
		if (upToFive != null) Assert.Equal(upToFive, Sprite("Relic/RelicNum02"));
		Assert.Equal(boss, Sprite("Caution/CautionIcon"));
		Assert.Equal("Ui_LevelClear_OneTryOff", Sprite("BadAss/BadAssIcon"));
		Assert.Equal(level, StageManager.Instance.levelNum);
		Assert.True(Clickable("GoButton"));
	}

	[Fact]
	public void ConfirmPanelShowsTheOneTryBadge()
	{
		// Setting this key for chapter 1, level 1 swaps both badge sprites to their on forms.
		PlayerPrefs.SetInt("ONETRY_1_1", 1);
		Confirm(1);
		Assert.Equal("Ui_LevelClear_OneTry", Sprite("BadAss/BadAssIcon"));
		Assert.Equal("UI_Text_BadAssOn", Sprite("BadAss/BadAssText"));
	}

	[Fact]
	public void InformationPanelOpensAndCloses()
	{
		Confirm(1);
		Run("click Information");
		Assert.True(Active("InfoPanel"));
		Run("click InfoPanel/CloseButton");
		Assert.False(Active("InfoPanel"));
	}

	[Fact]
	public void BackAndEscapeStepDownToTheMainMenu()
	{
		Confirm(1);
		Run("click BackButton");
		Assert.True(Active("LevelPanel"));
		Assert.False(Active("LevelPlayConfirm"));
		// After the wait, escape steps back from the level panel to the chapter list, and a second
		// escape leaves for MainScene.
		Run("key escape", "wait 3");
		Assert.True(Active("StagePanel"));
		Assert.False(Active("BackButton"));
		Assert.True(Active("StageButton01/StartButton"));
		Run("key escape");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void MainButtonGoesToTheMainMenu()
	{
		Confirm(1);
		Run("click MainButton");
		Assert.Equal("MainScene", Application.loadedLevelName);
	}

	[Fact]
	public void GradeChangeIsSavedAndReadBackNextTime()
	{
		// Registering the same temp file again before the second Chapters call carries the chosen
		// grade over to the next visit.
		string file = System.IO.Path.GetTempFileName();
		Scenes.Register(file);
		Chapters();
		// Declining the confirm leaves the grade empty.
		Run("click Hard", "click GradeConfirm/NoButton");
		Assert.Equal("", StageManager.Instance.stageGrade);
		Run("click Hard", "click GradeConfirm/YesButton");
		Assert.True(Active("Normal"));
		Assert.False(Active("GradeConfirm"));
		Scenes.Register(file);
		Chapters();
		Assert.Equal("H", StageManager.Instance.stageGrade);
		Assert.True(Active("Normal"));
		Assert.False(Active("Hard"));
		System.IO.File.Delete(file);
	}

	[Theory]
	[InlineData("", "Stage01_Level002")]
	[InlineData("H", "HStage01_Level002")]
	public void PlayGoesThroughLoadingToTheLevelOfTheGrade(string grade, string scene)
	{
		// The saved grade sets the scene prefix: an empty grade loads Stage01_Level002 and "H"
		// loads HStage01_Level002, after the loading scene and a wait of 5.1 seconds.
		PlayerPrefs.SetString("SAVE_THE_GRADE", grade);
		PlayerPrefs.SetInt("ClearLevelNum1", 2);
		Confirm(2);
		Run("click GoButton");
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.True(GlobalData.Instance.OnePlay);
		Run("wait 5.1");
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void CutSceneButtonOpensItsChaptersVideo()
	{
		Chapters();
		Run("click StageButton01/StartButton", "click CutScene0Button");
		// The video link is checked through the line the host logs for OpenURL.
		Assert.True(Logged("OpenURL https://www.youtube.com/watch?v=GXSEiBfFqyk"));
	}
}
