/*
 * Runs the in-game pause interface. Pressing Escape or the pause button freezes time, turns on
 * camera blur and vibrance, and builds a pause panel from a prefab under "Anchor". From that panel
 * the player can open options, an exit confirmation, a retry confirmation or a quit confirmation.
 * Every button is wired through UIButtonMessage to a method on this object, named as a string. The
 * fields pausePanel, optionPanel and quitePanel hold the open panels, and null means that panel is
 * not shown. Sound toggles are stored in PlayerPrefs under BGM_ONOFF and SE_ONOFF, where 0 means
 * on.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

public class HUDController : MonoBehaviour {
	
	/// <summary>
	/// Spawned from a prefab when the game pauses; most handlers below call FindChild on it, so
	/// they need it to exist.
	/// </summary>
	GameObject pausePanel		= null;
	GameObject backButton		= null;
	GameObject pauseButton		= null;
	GameObject optionButton		= null;
	GameObject resumeButton		= null;
	/// <summary>
	/// Sprite of the FX toggle inside the option panel; it is only valid while that panel exists.
	/// </summary>
	UISprite seOnOff			= null;
	UISprite bgmOnOff			= null;
	GameObject plug				= null;
	GameObject hud				= null;
	/// <summary>
	/// Mirrors PlayerPrefs BGM_ONOFF: 0 means music on, 1 means muted.
	/// </summary>
	int bgmMute					= 0;
	int fxMute					= 0;
	/// <summary>
	/// Quit-confirmation panel; when it is not null, a second Escape quits the application.
	/// </summary>
	GameObject quitePanel		= null;
	GameObject optionPanel		= null;

	// Use this for initialization
	void Start () {

		// Removes any object named PausePanel before the HUD and pause button are cached by name.
		if( GameObject.Find("PausePanel") != null )
		{
			Destroy( GameObject.Find("PausePanel") );	
		}

		hud=GameObject.Find("RelicHud");
		pauseButton=GameObject.Find("PauseBt");
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Escape works in three steps: if not paused, it pauses; if paused with no quit panel, it
		// asks to quit; if the quit panel is up, it quits.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(pausePanel == null)
			{
				// This returns early until LevelController.Start sets gameStart, so Escape does
				// nothing before play begins.
				OnPauseButtonClicked();
			}
			else
			{
				if(quitePanel != null)
				{
					OnQuiteYesButtonClick();
				}
				else
				{
					ShowQuitePanel();
				}
			}
		}
		
	}
	
	void ShowQuitePanel()
	{
		if(quitePanel != null)
		{
			return;
		}
		
		// Placed at z -300, further along negative z than the pause panel's -100, and the pause
		// panel is hidden while this one is up.
		quitePanel = GameObject.Instantiate(Resources.Load("Prefabs/Important/BackButtonArlam")) as GameObject;
		quitePanel.transform.parent = GameObject.Find("Anchor").transform;
		quitePanel.transform.localPosition = new Vector3(0f,0f,-300f);
		quitePanel.transform.localScale = Vector3.one;		
		
		UIButtonMessage NoButton = quitePanel.transform.FindChild("NoButton").GetComponent<UIButtonMessage>();
		NoButton.target = this.gameObject;
		NoButton.functionName = "OnQuiteNoButtonClick";
		
		UIButtonMessage YesButton = quitePanel.transform.FindChild("YesButton").GetComponent<UIButtonMessage>();
		YesButton.target = this.gameObject;
		YesButton.functionName = "OnQuiteYesButtonClick";

		NGUITools.SetActive(quitePanel,true);
		NGUITools.SetActive(pausePanel,false);
		
		
	}
	
	void OnQuiteNoButtonClick()
	{
		// Brings the hidden pause panel back; the field is cleared so that Escape asks again
		// rather than quitting.
		NGUITools.SetActive(pausePanel,true);
		Destroy(quitePanel);
		quitePanel=null;
	}
	
	void OnQuiteYesButtonClick()
	{
		Application.Quit();
		Process.GetCurrentProcess().Kill();
	}
	
	void OnPauseButtonClicked()
	{
		
		if(!GlobalData.Instance.gameStart)
		{
			return;
		}
		
		// Time is frozen even when a pause panel already exists, and only the resume handler sets
		// it back to 1.
		Time.timeScale = 0.0f;
		
		if(pausePanel == null)
		{
			
			MotionBlur mBlur = GameObject.Find("Main Camera").GetComponent<MotionBlur>();
			mBlur.extraBlur = true;

			CC_Vibrance vibrance = GameObject.Find("Main Camera").GetComponent<CC_Vibrance>();
			vibrance.enabled = true;
			
			// Each UIButtonMessage below sends a click to this object by method name, so renaming
			// a handler breaks its button with no compile error.
			pausePanel = GameObject.Instantiate(Resources.Load("Prefabs/Important/PausePanel")) as GameObject;
			pausePanel.transform.parent = GameObject.Find("Anchor").transform;
			pausePanel.transform.localPosition = new Vector3(0f,0f,-100f);
			pausePanel.transform.localScale = Vector3.one;
			
			Transform tr = pausePanel.transform.FindChild("Buttons");
			backButton = tr.FindChild("BackButton").gameObject;
			optionButton = tr.FindChild("OptionButton").gameObject;
			resumeButton = pausePanel.transform.FindChild("ResumeButton").gameObject;
			
			UIButtonMessage mainButton = tr.FindChild("MainButton").GetComponent<UIButtonMessage>();
			UIButtonMessage optionMessage = tr.FindChild("OptionButton").GetComponent<UIButtonMessage>();
			UIButtonMessage resumeMessage = pausePanel.transform.FindChild("ResumeButton").GetComponent<UIButtonMessage>();
			UIButtonMessage rebornButton = tr.FindChild("RetryButton").GetComponent<UIButtonMessage>();
			UIButtonMessage bBackButton = tr.FindChild("BackButton").GetComponent<UIButtonMessage>();
			
			
			mainButton.target = this.gameObject; 
			optionMessage.target = this.gameObject;
			resumeMessage.target = this.gameObject;
			rebornButton.target = this.gameObject;
			bBackButton.target = this.gameObject;
			
			mainButton.functionName = "OnPauseMainButtonClicked";
			optionMessage.functionName = "OnPauseOptionButtonClicked";
			resumeMessage.functionName = "OnPauseResumeButtonClicked";
			rebornButton.functionName = "OnPauseRetryButtonClicked";
			bBackButton.functionName = "OnPauseBackButtonClicked";

			// The pause panel opens showing Option and hiding Back; the option handlers swap these
			// two.
			NGUITools.SetActive(optionButton,true);
			NGUITools.SetActive(backButton,false);
			NGUITools.SetActive(hud,false);
			NGUITools.SetActive(pauseButton,false);
			
			// GuiPlug is found again on each pause and is re-shown on resume.
			plug = GameObject.Find("GuiPlug");
			NGUITools.SetActive(plug,false);
			
		}
		
	}
	
	void OnPauseResumeButtonClicked()
	{
		
		Time.timeScale = 1f;
		if(pausePanel != null)
		{
			
			// Undoes the blur and vibrance turned on at pause. pausePanel is not reset here, so
			// later null checks depend on Unity treating a destroyed object as equal to null.
			MotionBlur mBlur = GameObject.Find("Main Camera").GetComponent<MotionBlur>();
			mBlur.extraBlur = false;

			CC_Vibrance vibrance = GameObject.Find("Main Camera").GetComponent<CC_Vibrance>();
			vibrance.enabled = false;
			
			
			NGUITools.SetActive(hud,true);
			NGUITools.SetActive(plug,true);
			NGUITools.SetActive(pauseButton,true);
			Destroy(pausePanel);
		}
		
	}
	
	void OnPauseBackButtonClicked()
	{
		
		
		// Back only has an effect while the option panel is open; it restores Resume and Option
		// before the panel is removed.
		if(optionPanel != null)
		{
			NGUITools.SetActive(resumeButton,true);
			NGUITools.SetActive(optionButton,true);
			NGUITools.SetActive(backButton,false);
			OptionDestroy();
		}
		
	}
	
	void OptionDestroy()
	{
		BottomButtonLock(true);
		// The PAUSE label is hidden while options are shown and is restored here.
		GameObject obj = pausePanel.transform.FindChild("PAUSE_Label").gameObject;
		NGUITools.SetActive(obj,true);
		
		Destroy(optionPanel);
		optionPanel = null;
	}
	
	void OnPauseOptionButtonClicked()
	{
		
		
		// Guards against a second option panel if Option is clicked twice.
		if(optionPanel != null)
		{
			return;
		}
	
		GameObject obj = pausePanel.transform.FindChild("PAUSE_Label").gameObject;
		NGUITools.SetActive(obj,false);
		
		NGUITools.SetActive(resumeButton,false);
		NGUITools.SetActive(optionButton,false);
		NGUITools.SetActive(backButton,true);
		// The option panel shares z -300 with the quit panel, in front of the pause panel at -100.
		optionPanel = GameObject.Instantiate(Resources.Load("Prefabs/Important/Option")) as GameObject;
		optionPanel.transform.parent = GameObject.Find("Anchor").transform;
		optionPanel.transform.localScale = Vector3.one;
		optionPanel.transform.localPosition = new Vector3(0f, 0f, -300f);
		optionPanel.transform.localRotation = Quaternion.identity;
		
		UIButtonMessage rateUs = optionPanel.transform.FindChild("RateButton").GetComponent<UIButtonMessage>();
		rateUs.target = this.gameObject;
		rateUs.functionName = "OnRateUsButtonClick";
		
		Transform soundController = optionPanel.transform.FindChild("SoundController");
		seOnOff = soundController.FindChild("FX").FindChild("FxOff").GetComponent<UISprite>();
		bgmOnOff = soundController.FindChild("Music").FindChild("BgmOn").GetComponent<UISprite>();
		
		UIButtonMessage fxOnOff = soundController.FindChild("FX").GetComponent<UIButtonMessage>();
		UIButtonMessage bgmOnOffBtn = soundController.FindChild("Music").GetComponent<UIButtonMessage>();
		fxOnOff.target = this.gameObject;
		fxOnOff.functionName = "OnFXButtonClick";
		bgmOnOffBtn.target = this.gameObject;
		bgmOnOffBtn.functionName = "OnBgmButtonClick";
		
		UIButtonMessage twitter = optionPanel.transform.FindChild("TwitterButton").GetComponent<UIButtonMessage>();
		twitter.target = this.gameObject;
		twitter.functionName = "OnTwitterOpenURL";
		
		UIButtonMessage facebook = optionPanel.transform.FindChild("FaceBookButton").GetComponent<UIButtonMessage>();
		facebook.target = this.gameObject;
		facebook.functionName = "OnFaceBookOpenURL";
		
		// A missing key defaults to 0, so music and effects start as on.
		bgmMute = PlayerPrefs.GetInt( "BGM_ONOFF", 0 );
		if(bgmMute ==0)
		{
			bgmOnOff.spriteName = "UI_Option_BarOn";
		}
		else
		{
			bgmOnOff.spriteName = "UI_Option_BarOff";
		}
		
		fxMute = PlayerPrefs.GetInt( "SE_ONOFF", 0 );
		if(fxMute ==0)
		{
			seOnOff.spriteName = "UI_Option_BarOn";
		}
		else
		{
			seOnOff.spriteName = "UI_Option_BarOff";
		}
		
		// Blocks clicks on the Main, Option and Retry buttons while options are open;
		// OptionDestroy unlocks them again.
		BottomButtonLock(false);
		
		
	}
	
	void OnPauseMainButtonClicked()
	{
		if(pausePanel == null)
		{
			return;
		}
		
		// Cleared before the exit confirmation appears, whether or not the player confirms.
		GlobalData.Instance.BossDrawCheck = false;
		
		GameObject obj = pausePanel.transform.FindChild("ExitPanel").gameObject;
		NGUITools.SetActive(obj,true);
		TweenScale ts = obj.GetComponent<TweenScale>();
		// Rewinds the scale tween so the panel plays its pop-in again each time it opens.
		ts.Reset();
		ts.enabled = true;
		
		
		GameObject yesButton = obj.transform.FindChild("ExitButton").gameObject;
		UIButtonMessage ytarget =yesButton.GetComponent<UIButtonMessage>();
		ytarget.target = this.gameObject;
		ytarget.functionName = "OnExitConfirmButtonClick";
		
		UIButtonMessage target =obj.transform.FindChild("BackButton").GetComponent<UIButtonMessage>();
		target.target = this.gameObject;
		target.functionName = "OnExitConfirmNoButtonClick";
		
		// Resume is hidden during the confirmation so the game cannot be resumed underneath it;
		// the No handler shows it again.
		NGUITools.SetActive(resumeButton,false);
		BottomButtonLock(false);

	}
	
	void OnRateUsButtonClick()
	{
		
		Application.OpenURL("http://itunes.apple.com/us/app/idYOUR_APP_ID?mt=8");
		
	}
	
	/// <summary>
	/// With true the Main, Option and Retry buttons take clicks again, and with false their
	/// colliders are off; the pause panel must exist when this is called.
	/// </summary>
	void BottomButtonLock(bool b)
	{
		
		Transform tr = pausePanel.transform.FindChild("Buttons");
		Transform[] buttons = { tr.FindChild("MainButton"), tr.FindChild("OptionButton"), tr.FindChild("RetryButton") };
		
		for( int i =0; i < buttons.Length; i++)
		{
			UIButton btn = buttons[i].GetComponent<UIButton>();
			btn.enabled = false;
			btn.collider.enabled = b;
			btn.enabled = true;
		}
		
	}
	
	
	
	public void StartEffect()
	{
		
		StartCoroutine(StartEffect2());
		
	}
	
	/// <summary>
	/// Shows SpriteBack after 0.3 s and keeps it only if every relic is collected. For example,
	/// with relicMax 3 and curGetItem 2 it hides again after 0.4 s, but with 3 of 3 it stays.
	/// WaitForSeconds uses scaled time, so a pause delays these steps.
	/// </summary>
	IEnumerator StartEffect2()
	{
		GameObject hud=GameObject.Find("RelicHud");
		GameObject spriteBack = hud.transform.FindChild("SpriteBack").gameObject;
		
		Level stageData = StageRelic.Instance.GetLevel(StageManager.Instance.stageNum, StageManager.Instance.levelNum);
		
		yield return new WaitForSeconds(.3f);
		
		NGUITools.SetActive(spriteBack,true);
		
		yield return new WaitForSeconds(.4f);
		
		if(GlobalData.Instance.curGetItem < stageData.relicMax)
		{
			NGUITools.SetActive(spriteBack,false);
		}

	}
	
	void OnExitConfirmNoButtonClick()
	{
		GameObject obj = pausePanel.transform.FindChild("ExitPanel").gameObject;
		NGUITools.SetActive(obj,false);
		NGUITools.SetActive(resumeButton,true);
		
		BottomButtonLock(true);
	}
	
	void OnExitConfirmButtonClick()
	{
		// Time.timeScale is global and outlasts the scene load, so it is reset here to avoid
		// reaching the next scene frozen.
		Time.timeScale = 1.0f;
		// LoadingController reads SceneName and loads that scene after the loading screen.
		LoadManager.Instance.SceneName = "StageSelectScene";
		Application.LoadLevel("LoadingScene");	
	}
	
	
	void OnPauseRetryButtonClicked()
	{
		
		GameObject obj = pausePanel.transform.FindChild("RestartPanel").gameObject;
		NGUITools.SetActive(obj,true);
		NGUITools.SetActive(resumeButton,false);
		TweenScale ts = obj.GetComponent<TweenScale>();
		ts.Reset();
		ts.enabled = true;
		
		GameObject noButton = obj.transform.FindChild("NoButton").gameObject;
		UIButtonMessage target =noButton.GetComponent<UIButtonMessage>();
		target.target = this.gameObject;
		target.functionName = "OnRetryNoButtonClick";
		
		GameObject yesButton = obj.transform.FindChild("YesButton").gameObject;
		UIButtonMessage ytarget =yesButton.GetComponent<UIButtonMessage>();
		ytarget.target = this.gameObject;
		ytarget.functionName = "OnRetryConfirmButtonClick";
		
		BottomButtonLock(false);
		
	}
	
	void OnRetryNoButtonClick()
	{
		GameObject obj = pausePanel.transform.FindChild("RestartPanel").gameObject;
		NGUITools.SetActive(obj,false);
		NGUITools.SetActive(resumeButton,true);
		
		BottomButtonLock(true);
		
	}
	
	void OnRetryConfirmButtonClick()
	{
		Time.timeScale = 1.0f;
		GlobalData.Instance.OnePlay = true;
		// Removing GET_ITEMS makes LevelController.Start read the default 0, so collected items
		// reset on retry.
		PlayerPrefs.DeleteKey("GET_ITEMS");
		GlobalData.Instance.bossMode = false;
		GlobalData.Instance.BossDrawCheck = false;
		LoadManager.Instance.PlaySceneChange();
		
	}
	
	
	
	void OnFXButtonClick()
	{
		// Flips between 0 (on) and 1 (muted), updates the SoundManager volume and sprite, then
		// saves the value at once.
		if(fxMute ==1)
		{
			fxMute = 0;
			SoundManager.Instance.SetSeVolume(true);
			seOnOff.spriteName = "UI_Option_BarOn";
		}
		else
		{
			fxMute = 1;
			SoundManager.Instance.SetSeVolume(false);
			seOnOff.spriteName = "UI_Option_BarOff";
		}
		
		PlayerPrefs.SetInt( "SE_ONOFF", fxMute );
		PlayerPrefs.Save();
	}
	
	void OnBgmButtonClick()
	{
		// Same toggle as the FX button, applied to background music under BGM_ONOFF.
		if(bgmMute ==1)
		{
			bgmMute = 0;
			SoundManager.Instance.SetBgmVolume(true);
			bgmOnOff.spriteName = "UI_Option_BarOn";
		}
		else
		{
			bgmMute = 1;
			SoundManager.Instance.SetBgmVolume(false);
			bgmOnOff.spriteName = "UI_Option_BarOff";
		}
		PlayerPrefs.SetInt( "BGM_ONOFF", bgmMute );
		PlayerPrefs.Save();
		
	}
	
	void OnFaceBookOpenURL()
	{
		Application.OpenURL("https://m.facebook.com/ExampleGamePage");	
	}
	
	void OnTwitterOpenURL()
	{
		Application.OpenURL("https://twitter.com/ExampleGamePage");	
	}
	
}
