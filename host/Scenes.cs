/*
 * Builds, for the stub player, the object trees that each scene and prefab needs: the objects at
 * the paths the scripts look up, their script components, and the fields that would be set in the
 * inspector. Register hands Scene to the player as the scene builder and puts each prefab builder
 * under its resource path. Every builder goes through O, which finds or makes the objects along a
 * path, so several calls can add to one tree. Scene builders run during a load and prefab builders
 * inside Resources.Load, where Awake is held back, so the fields set here are in place before any
 * script's Awake runs.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The Unity player's part: each scene's and prefab's objects, by the names and paths that the
/// scripts look up, with the scripts on them and the inspector wiring that they expect. No art.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Paths starting with this end up under the single "UI Root (2D)" root object, which O reuses
	/// once it exists.
	/// </summary>
	private const string Root = "UI Root (2D)/";

	/// <summary>An empty world with the scenes and prefabs registered; prefs in the file, or none.</summary>
	public static void Register(string prefsFile)
	{
		// Reset clears the prefab table, so the registrations must follow it.
		Player.Reset(prefsFile);
		Player.scenes = Scene;
		Player.prefabs["Prefabs/ResultPanel"] = ResultPanel;
		Player.prefabs["Prefabs/ReviewRate"] = () => O("ReviewRate", typeof(UILabel));
		// Parent gives back the button's parent, so the prefab's root is the EveryPlay_Warning
		// object and not the button.
		Player.prefabs["Prefabs/Important/EveryPlay_Warning"] = () => Parent(Button("EveryPlay_Warning/CloseButton"));
		Player.prefabs["Prefabs/Important/PausePanel"] = PausePanel;
		Player.prefabs["Prefabs/Important/Option"] = Option;
		Player.prefabs["Prefabs/Important/BackButtonArlam"] = () => Parent(Button("BackButtonArlam/NoButton"), Button("BackButtonArlam/YesButton"));
	}

	private static Action Scene(string name)
	{
		// An optional H for the hard grade, chapter 1 to 3 and level 001 to 010:
		// "HStage02_Level010" gives chapter 2, level 10. Any other name falls through to the
		// switch, and an unknown one gets null, which the player logs as a level that could not be
		// loaded.
		Match level = Regex.Match(name, @"^H?Stage0([1-3])_Level0(0[1-9]|10)$");
		// The numbers are parsed once here and captured by the builder that runs during the load.
		if (level.Success) return () => LevelScene(int.Parse(level.Groups[1].Value), int.Parse(level.Groups[2].Value));
		switch (name)
		{
			case "LogoScene": return () => O("Logo", typeof(LogoController));
			case "PrologueScene": return () => O("Prologue", typeof(PrologueController));
			case "MainScene": return MainScene;
			case "StageSelectScene": return StageSelectScene;
			case "LoadingScene": return LoadingScene;
			case "VideoCutScene": return VideoCutScene;
		}
		return null;
	}

	/// <summary>The object at the path, made with its missing parents, and these components added.</summary>
	private static GameObject O(string path, params Type[] components)
	{
		// A trailing slash is dropped, so "…/Popup_Windows/" and "…/Popup_Windows" name the same
		// object. Roots kept across loads are not searched, so a scene never builds onto one of
		// them.
		string[] parts = path.TrimEnd('/').Split('/');
		GameObject go = Player.Roots.FirstOrDefault(r => r.name == parts[0]) ?? new GameObject(parts[0]);
		foreach (string part in parts.Skip(1))
		{
			Transform t = go.transform.Find(part);
			// Transform.Find also sees inactive children, so O can add to an object that Off has
			// already turned off.
			if (t == null)
			{
				t = new GameObject(part).transform;
				t.parent = go.transform;
			}
			go = t.gameObject;
		}
		// Components are added on every call, so passing a type twice, as the option panel does
		// with TweenScale, gives two of it.
		foreach (Type c in components) go.AddComponent(c);
		return go;
	}

	/// <summary>A button that sends function to target; the scripts wire the rest at run time.</summary>
	private static GameObject Button(string path, GameObject target = null, string function = null, params Type[] more)
	{
		// The collider is what Player.Click needs before it sends OnClick; the types in more are
		// added after the four standard ones.
		GameObject go = O(path, new[] { typeof(BoxCollider), typeof(UIButton), typeof(UIButtonMessage), typeof(UISprite) }.Concat(more).ToArray());
		UIButtonMessage message = go.GetComponent<UIButtonMessage>();
		// With a null target the message goes to the button itself, and with no function name a
		// click sends nothing.
		message.target = target;
		message.functionName = function;
		return go;
	}

	private static GameObject Off(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	private static GameObject Parent(params GameObject[] children)
	{
		// All the children must share one parent, since only the first child's parent is returned;
		// callers build a panel's buttons and get the panel in one expression this way.
		return children[0].transform.parent.gameObject;
	}

	private static GameObject[] Sprites(string parent, params string[] names)
	{
		// The parent string is put in front of each name unchanged, so callers end it with a
		// slash.
		return names.Select(n => O(parent + n, typeof(UISprite))).ToArray();
	}

	private static void MainScene()
	{
		O("UI Root (2D)", typeof(AudioSource), typeof(LocalizationMgr));
		O("Camera", typeof(MotionBlur));
		O("OverlayCamera", typeof(CameraMove));
		// The fields are set right after the component is added; its Awake has not run yet because
		// the scene is still loading.
		MainViewController view = O(Root + "MainView", typeof(MainViewController)).GetComponent<MainViewController>();
		GameObject me = view.gameObject;
		view.background = O(Root + "Background");
		foreach (string s in new[] { "Main_Ani", "MainBack03", "MainBack06" })
			O(Root + "Background/" + s + "/Sprite", typeof(UISprite), typeof(TweenAlpha));
		view.spotAni = O(Root + "SpotAni");
		view.panelMain = O(Root + "PanelMain");
		view.mainButtons = new[]
		{
			Button(Root + "PanelMain/Buttons/PlayButton", me, "OnStartButtonClicked", typeof(TweenAlpha)),
			Button(Root + "PanelMain/Anchor_BottomLeft/OptionButton", me, "OnOptionButtonClicked", typeof(TweenAlpha)),
			Button(Root + "PanelMain/Anchor_BottomLeft/FaceBookButton", me, "OnFaceBookOpenURL"),
			Button(Root + "PanelMain/Anchor_BottomLeft/TwitterButton", me, "OnTwitterOpenURL"),
			Button(Root + "PanelMain/CutSceneButton", me, "OnPrologueSceneButtonClick"),
		};
		// The quit panel is built with its two buttons, then turned off and stored in the view.
		view.quitePanel = Off(Parent(Button(Root + "QuitPanel/YesButton", me, "QuiteYes"), Button(Root + "QuitPanel/NoButton", me, "QuiteClose")));

		string popup = Root + "Popup_Windows/";
		view.PopupPanels = O(popup);
		view.optionPanel = Off(O(popup + "Panel", typeof(UIPanel), typeof(TweenAlpha), typeof(TweenScale), typeof(TweenScale)));
		O(popup + "Panel/PanelBG01", typeof(TweenAlpha));
		O(popup + "Panel/SoundController/FXControll/FX/FxOff", typeof(UISprite));
		O(popup + "Panel/SoundController/MusicControll/Music/BgmOn", typeof(UISprite));
		Button(popup + "Panel/SoundController/FXControll/FX", me, "OnFXButtonClick");
		Button(popup + "Panel/SoundController/MusicControll/Music", me, "OnBgmButtonClick");
		O(popup + "Panel/SoundController/FXControll/Slider", typeof(UISlider), typeof(FxController));
		Button(popup + "Panel/LocalButton", me, "OnLocalButtonClicked");
		Button(popup + "Panel/CreditButton", me, "OnCreditButtonClicked");
		Button(popup + "Panel/ResetButton", me, "OnGameResetButtonClick");
		Button(popup + "Panel/CloseButton", me, "PanelClosed");
		Off(Parent(Button(popup + "Panel/Reset/YesButton"), Button(popup + "Panel/Reset/NoButton")));

		view.localPanel = Off(O(popup + "LocalPanel", typeof(TweenScale), typeof(TweenScale)));
		view.closeBt = Button(popup + "LocalPanel/Close", me, "OnLocalCloseButtonClick").GetComponent<BoxCollider>();
		// Eight language buttons, Local0 to Local7, each with a label and a value container and no
		// target or function.
		view.localButton = Enumerable.Range(0, 8).Select(i => Button(popup + "LocalPanel/Local" + i, null, null, typeof(UILabel), typeof(SimpleValueContainer))).ToArray();
		view.confirmPanel = Off(O(popup + "LocalPanel/Confirm"));
		Button(popup + "LocalPanel/Confirm/YesButton", me, "LocalChangeConfirmYes", typeof(SimpleValueContainer));
		Button(popup + "LocalPanel/Confirm/NoButton", me, "LocalChangeConfirmNo");

		Off(O(popup + "CreditPanel", typeof(TweenScale), typeof(TweenScale)));
		Button(popup + "CreditPanel/CloseButton", me, "CreditClosed");
		view.creditPanel = new[] { O(popup + "CreditPanel/Page1"), O(popup + "CreditPanel/Page2") };
		// The second credit page starts 1000 units below the first.
		view.creditPanel[1].transform.localPosition = new Vector3(0f, -1000f, 0f);
	}

	private static void StageSelectScene()
	{
		O("MainBG");
		// The three backgrounds are children of the MainBG root made just before.
		Sprites("MainBG/", "MainBG01", "MainBG02", "MainBG03");
		O("Camera", typeof(CameraMove));
		O("Camera/MainBG", typeof(UISprite));
		StageSelectController select = O(Root + "StageSelect", typeof(StageSelectController)).GetComponent<StageSelectController>();
		GameObject me = select.gameObject;
		select.stagePanel = O("Camera/StagePanel");
		// Four stage icons spaced 800 units apart, StageButton01 at y 0 and StageButton04 at y
		// 2400; only the first three get a start button, and its collider starts off, so it cannot
		// be clicked until a script turns it on.
		for (int i = 1; i <= 4; ++i)
		{
			string icon = string.Format("Camera/StagePanel/StageButton{0:00}/", i);
			O(icon).transform.localPosition = new Vector3(0f, 800f * (i - 1), 0f);
			if (i < 4)
			{
				Button(icon + "StartButton", me, "OnStageButtonClicked", typeof(SimpleValueContainer), typeof(TweenPosition)).GetComponent<BoxCollider>().enabled = false;
				O(icon + "StartButton/PlayScripts", typeof(UILabel));
			}
			Sprites(icon + "StageLock/", "Buy_Script", "Clear_Script", "Lock");
			O(icon + "StageLock_BG", typeof(Animator), typeof(AudioSource));
			Sprites(icon + "StageLock_BG/", "Clear_Script");
			// Sprites gives an array, and its one element, the title sprite, is turned off.
			Off(Sprites(icon + "StageLock_BG/", "Title_Script")[0]);
		}
		select.swipTuto1 = Off(O(Root + "Anchor/SwipeTutorial1", typeof(UISprite)));
		select.swipTuto2 = Off(O(Root + "Anchor/SwipeTutorial2", typeof(UISprite)));
		O(Root + "Anchor/UpArrow", typeof(UISprite));
		Off(O(Root + "Anchor/Chapter_Panel"));
		Button(Root + "Anchor/Normal", me, "OnGradeChangeButtonClick");
		// Both grade buttons send the same message; UIButtonMessage passes the clicked object
		// along with it.
		Button(Root + "Anchor/Hard", me, "OnGradeChangeButtonClick");
		select.gradeConfirm = Off(Parent(Button(Root + "Anchor/GradeConfirm/YesButton", me, "OnGradeChangeYes"), Button(Root + "Anchor/GradeConfirm/NoButton", me, "OnGradeChangeNo")));
		O(Root + "Anchor/BottomButtons", typeof(TweenPosition), typeof(TweenAlpha));
		foreach (string b in new[] { "MainButton", "GoButton", "BackButton" }) Button(Root + "Anchor/BottomButtons/" + b);
		select.videoButtons = Enumerable.Range(0, 3).Select(i => Button(Root + "Anchor/CutScene" + i + "Button", me, "OnPrologueSceneButtonClick")).ToArray();

		select.levelPanel = O(Root + "Anchor/LevelPanel");
		for (int i = 1; i <= 10; ++i)
		{
			string button = Root + "Anchor/LevelPanel/LevelButtons/Button" + i;
			// Ten level buttons, Button1 to Button10, with no target or function.
			Button(button, null, null, typeof(SimpleValueContainer));
			Sprites(button + "/Sprite/", "LevelDeActiveButton", "LevelPlay/LevelPlayButton", "PressBg");
		}
		select.lvSelector = O(Root + "Anchor/LevelSelector");

		string confirm = Root + "Anchor/LevelPlayConfirm/";
		// The trailing slash is trimmed by O, and the same string serves as the prefix for the
		// sprites below.
		select.levelPlayConfirm = Off(O(confirm, typeof(TweenAlpha)));
		Sprites(confirm, "Stage/LevelNumber", "Relic/RelicNum01", "Relic/RelicNum02", "Relic/RelicIcon", "Relic/X", "BigMon01", "BigMon02", "BigMon03",
			"BadAss/BadAssIcon", "BadAss/BadAssText", "Caution/CautionIcon", "Caution/CautionText");
		Button(confirm + "Information");
		select.infoPanel = Off(Parent(Button(Root + "Anchor/InfoPanel/CloseButton")));
		O(Root + "Anchor/InfoPanel/Zero", typeof(TweenPosition));
	}

	private static void LoadingScene()
	{
		LoadingController loading = O("Loading", typeof(LoadingController)).GetComponent<LoadingController>();
		loading.loadingBg = Sprites(Root + "Backgrounds/", "LoadingBg01", "LoadingBg02", "LoadingBg03");
		loading.loadingTip = Enumerable.Range(1, 3).Select(i => O(Root + "Tips/Tip0" + i, typeof(UILabel))).ToArray();
		O(Root + "LoadingFont", typeof(UILabel));
	}

	private static void LevelScene(int stage, int level)
	{
		// The vibrance effect exists on the camera but starts disabled.
		O("Main Camera", typeof(MotionBlur), typeof(CC_Vibrance)).GetComponent<CC_Vibrance>().enabled = false;
		O("BackGround");
		O("WallParticle");
		O("UI Root (2D)", typeof(AudioSource));
		// One Game object carries all four level scripts, and it is the object that Program's
		// Find<Controller> and Find<HUDController> reach.
		GameObject game = O("Game", typeof(LevelController), typeof(GameSetController), typeof(Controller), typeof(HUDController));
		string anchor = Root + "Camera/Anchor/";
		Sprites(anchor + "HUD/RelicHud/", "Num01", "Num02");
		Off(Sprites(anchor + "HUD/RelicHud/", "SpriteBack")[0]);
		Button(anchor + "HUD/PauseBt", game, "OnPauseButtonClicked");
		O(anchor + "GuiPlug");
		// Chapter 2, level 7 gives the root "Stage02_Level007/" and the boss object
		// "0207BossMode", which starts off.
		string chapter = string.Format("Stage{0:00}_Level{1:000}/", stage, level);
		Off(O(chapter + string.Format("{0:00}{1:00}BossMode", stage, level)));
		// SaveBlock is built off and handed to the Controller through its field.
		game.GetComponent<Controller>().saveBlock = Off(O(chapter + "SaveBlock"));
	}

	private static void VideoCutScene()
	{
		SkipController skip = O("CutScene", typeof(SkipController)).GetComponent<SkipController>();
		skip.disableObj = O("CutScene/Video", typeof(UISprite));
		Button(Root + "SkipButton");
	}

	/// <summary>
	/// Prefab builders run inside Resources.Load, which then takes the result out of the scene
	/// roots and caches it, so each prefab is built once.
	/// </summary>
	private static GameObject ResultPanel()
	{
		GameObject panel = O("ResultPanel");
		Sprites("ResultPanel/", "Cleared", "Failed", "Relic/Num01", "Relic/Num02", "BadAss/BadAssIcon", "BadAss/BadAssText");
		foreach (string b in new[] { "NextButton", "MainButton", "RetryButton" }) Button("ResultPanel/Buttons/" + b);
		Button("ResultPanel/EveryPlay");
		return panel;
	}

	private static GameObject PausePanel()
	{
		GameObject panel = O("PausePanel");
		foreach (string b in new[] { "BackButton", "OptionButton", "MainButton", "RetryButton" }) Button("PausePanel/Buttons/" + b);
		Button("PausePanel/ResumeButton");
		O("PausePanel/PAUSE_Label", typeof(UILabel));
		// Off returns the exit panel, which then gets a TweenScale of its own.
		Off(Parent(Button("PausePanel/ExitPanel/ExitButton"), Button("PausePanel/ExitPanel/BackButton"))).AddComponent<TweenScale>();
		Off(Parent(Button("PausePanel/RestartPanel/NoButton"), Button("PausePanel/RestartPanel/YesButton"))).AddComponent<TweenScale>();
		return panel;
	}

	private static GameObject Option()
	{
		GameObject panel = O("Option");
		foreach (string b in new[] { "RateButton", "TwitterButton", "FaceBookButton", "SoundController/FX", "SoundController/Music" }) Button("Option/" + b);
		Sprites("Option/SoundController/", "FX/FxOff", "Music/BgmOn");
		return panel;
	}
}
