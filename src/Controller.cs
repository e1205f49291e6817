/*
 * Runs one play scene's lifecycle: on start it may show a one-time ad, fills the HUD relic counter
 * from the saved item count, starts screen recording and, when boss mode is flagged, activates the
 * boss variant of the current level. Draw, called with the outcome, starts ShowResultPanel, which
 * freezes time, builds the result panel from a prefab, saves progress to PlayerPrefs and routes
 * the panel's buttons back here by method name. OnMain, OnRetry and OnNext then leave the scene,
 * using reStage and reLevel captured at start.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using System.Text;

public class Controller : MonoBehaviour {

	/// <summary>
	/// Relic data for the current stage and level; only relicMax is read from it.
	/// </summary>
	Level level;
	int relicMax;
	GameObject hudObj;
	public GameObject saveBlock;
	private GameObject hud;
	/// <summary>
	/// Set by ShowResultPanel after its end-of-frame wait; from then on Draw returns without
	/// starting another panel.
	/// </summary>
	bool panelDraw;
	
	/// <summary>
	/// Captured at the end of Start; OnRetry writes these back into StageManager, and the clear
	/// flags, review prompt and recording metadata use them.
	/// </summary>
	int reStage;
	int reLevel;
	
	private GameObject everyplayWarning;
	
	void Start(){
		// The ad flag is keyed by scene name and defaults to 1, so the scene shows the ad until
		// OnResultAd records a finished or skipped view; if the zone is not ready, the flag stays
		// 1 for the next start.
		int firstAd = PlayerPrefs.GetInt(string.Format("FIRST_ENTERED_AD {0}", Application.loadedLevelName), 1);
		if(1 == firstAd){
			ShowOptions options = new ShowOptions();
			options.resultCallback = OnResultAd;
			if(Advertisement.IsReady("defaultZone")){
				Advertisement.Show("defaultZone", options);
			}
		}

        #region ActivityIndicator Destroy
        Handheld.StopActivityIndicator();
		#endregion

		hud = GameObject.Find("HUD");

		Debug.Log("SCENE NAME = " + Application.loadedLevelName);
				
		// OnMain and OnNext delete this key, and OnRetry keeps it when BossDrawCheck is set.
		GlobalData.Instance.curGetItem = PlayerPrefs.GetInt("GET_ITEMS", 0);
		level = StageRelic.Instance.GetLevel(StageManager.Instance.stageNum, StageManager.Instance.levelNum);
		relicMax = level.relicMax;
		
		int getItem = GlobalData.Instance.curGetItem;
		if(GameObject.Find("RelicHud") != null){
			UISprite relicSprite01 = GameObject.Find("RelicHud").transform.FindChild("Num01").GetComponent<UISprite>();
			UISprite relicSprite02 = GameObject.Find("RelicHud").transform.FindChild("Num02").GetComponent<UISprite>();
			
			// A relicMax of zero leaves the sprites untouched. Up to five relics use one sprite;
			// above five the count is split into five plus the rest, e.g. relicMax 8 with 6 items
			// gives UI_Num05_05 and UI_Num03_01.
			if(relicMax != 0){
				if(relicMax <= 5){
					relicSprite01.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMax, getItem);
					NGUITools.SetActive(relicSprite02.gameObject, false);
				}else{
					int getItems02 = getItem > 5 ? 5 : getItem;
					int getItems01 = getItem > 5 ? getItem - 5 : 0;
					
					relicSprite01.spriteName = string.Format("UI_Num{0:00}_{1:00}", 5, getItems02);
					relicSprite02.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMax - 5, getItems01);
					
					relicSprite02.MakePixelPerfect();
					
					NGUITools.SetActive(relicSprite02.gameObject, true);
				}
				relicSprite01.MakePixelPerfect();
			}
		}

		// SetDisableSingleCoreDevices is called before StartRecording below.
		if(Everyplay.IsSingleCoreDevice()){
			Debug.Log("IS SINGLE CORE DEVICE");
			Everyplay.SetDisableSingleCoreDevices(true);
		}
		
		if(!Everyplay.IsRecording())
			Everyplay.StartRecording();
		
		hudObj = GameObject.Find("HUD");
		// For stage 1 level 3 this activates the child 0103BossMode under Stage01_Level003; the
		// scene must contain both objects.
		if(GlobalData.Instance.bossMode)
		{
			if(GlobalData.Instance.BossDrawCheck)
			{
				int stageNum = StageManager.Instance.stageNum;
				int levelNum = StageManager.Instance.levelNum;
				string modeName = string.Format("{0:00}{1:00}BossMode", stageNum, levelNum);
				
				GameObject chapter = GameObject.Find(string.Format("Stage{0:00}_Level{1:000}", stageNum, levelNum));
				
				Debug.Log("STAGE = " + string.Format("Stage{0:00}_Level{1:000}", stageNum, levelNum));
				Debug.Log("MODE NAME = " + modeName);
				
				GameObject bossModeObj = chapter.transform.FindChild(modeName).gameObject;
				bossModeObj.SetActive(true);
				
				if(saveBlock != null)
				{
					saveBlock.SetActive(true);
				}
			}
		}

		// 다시하기 할때 메시지 처리하기 위해서
		reStage = StageManager.Instance.stageNum;
		reLevel = StageManager.Instance.levelNum;
	}
	
	/// <summary>
	/// Calls after the panel is shown are ignored; a failure clears OnePlay before the panel reads
	/// it, so that run earns no one-try mark.
	/// </summary>
	public void Draw(bool cleared){
		if(panelDraw) return;
		if(!cleared) GlobalData.Instance.OnePlay = false;
		
		StartCoroutine(ShowResultPanel(cleared));
	}
	
	/// <summary>
	/// Only a finished or skipped ad clears the flag; a failed show leaves it at 1 so Start tries
	/// again.
	/// </summary>
	private void OnResultAd(ShowResult result){
		if(result == ShowResult.Finished || result == ShowResult.Skipped){
			PlayerPrefs.SetInt(string.Format("FIRST_ENTERED_AD {0}", Application.loadedLevelName), 0);
		}
	}
	
	System.Collections.IEnumerator ShowResultPanel(bool cleared){
		yield return new WaitForEndOfFrame();

		// Clearing level 10 marks the stage under three keys; for stage 2 these are
		// StageClearNow02, LevelAllClear2 and StageClear02, the second without zero padding.
		if(reLevel == 10 && cleared){
			if(0 == PlayerPrefs.GetInt(string.Format("StageClearNow{0:00}", reStage), 0)){
				PlayerPrefs.SetInt(string.Format("StageClearNow{0:00}", reStage), 1);
			}
			PlayerPrefs.SetInt(string.Format("LevelAllClear{0}", reStage), 1);	

			PlayerPrefs.SetInt(string.Format("StageClear{0:00}", reStage), 1);
		}

		// The review prompt is started on a clear unless CANCEL_REVIEW is 1; ShowPromot then
		// limits it to specific levels.
		bool isCancelReview = 1 == PlayerPrefs.GetInt("CANCEL_REVIEW", 0);
		if(cleared == true && isCancelReview == false){
			StartCoroutine(ShowPromot());
		}

		// Time stays frozen while the panel is up; OnMain, OnRetry and OnNext's non-final branch
		// set it back to 1, but OnNext's level 10 branch does not.
		Time.timeScale = 0.0f;
		
		panelDraw = true;
		
		if(hudObj != null) NGUITools.SetActive(hudObj, false);
		
		// Main Camera must carry both MotionBlur and CC_Vibrance components.
		MotionBlur blur = GameObject.Find("Main Camera").GetComponent<MotionBlur>();
		blur.extraBlur = true;
		
		CC_Vibrance screenGray = GameObject.Find("Main Camera").GetComponent<CC_Vibrance>();
		screenGray.enabled = true;
		
		GameObject result = Instantiate(Resources.Load("Prefabs/ResultPanel")) as GameObject;
		result.transform.parent = GameObject.Find("Anchor").transform;
		result.transform.localPosition = new Vector3(0, 0, 140);
		result.transform.localScale = Vector3.one;
		result.transform.localRotation = Quaternion.identity;
		
		GameObject cleardLabel = result.transform.FindChild("Cleared").gameObject;
		GameObject failLabel = result.transform.Find("Failed").gameObject;
		
		cleardLabel.SetActive(cleared);
		failLabel.SetActive(!cleared);
		
		// This first collider value is replaced further down, where a failure can still enable the
		// button through ChangeCheck.
		UIButton nextBt = result.transform.FindChild("Buttons").FindChild("NextButton").GetComponent<UIButton>();
		nextBt.enabled = false;
		nextBt.collider.enabled = cleared;
		nextBt.enabled = true;
		
		// UIButtonMessage calls functionName on target by name, so these strings must match the
		// private handlers below or the buttons do nothing.
		UIButtonMessage main = result.transform.FindChild("Buttons").FindChild("MainButton").GetComponent<UIButtonMessage>();
		UIButtonMessage restart = result.transform.FindChild("Buttons").FindChild("RetryButton").GetComponent<UIButtonMessage>();
		UIButtonMessage next = result.transform.FindChild("Buttons").FindChild("NextButton").GetComponent<UIButtonMessage>();
		
		main.target = this.gameObject;
		restart.target = this.gameObject;
		next.target = this.gameObject;
		
		main.functionName = "OnMain";
		restart.functionName = "OnRetry";
		next.functionName = "OnNext";

		UIButtonMessage everyplayMsg = result.transform.FindChild("EveryPlay").GetComponent<UIButtonMessage>();
		everyplayMsg.target = this.gameObject;
		everyplayMsg.functionName = "OnEveryPlayButtonClicked";

		#region RELIC
		int stageNum = StageManager.Instance.stageNum;
		int lvNum = StageManager.Instance.levelNum;
		
		int getItem = GlobalData.Instance.curGetItem;
		int relicMaxCount = StageRelic.Instance.GetLevel(stageNum, lvNum).relicMax;
		
		Transform relicPanel = result.transform.FindChild("Relic");
		
		GameObject relicNum01 = relicPanel.FindChild("Num01").gameObject;
		GameObject relicNum02 = relicPanel.FindChild("Num02").gameObject;
		
		relicPanel.gameObject.SetActive(cleared);
		
		UISprite relicSprite01 = relicNum01.GetComponent<UISprite>();
		UISprite relicSprite02 = relicNum02.GetComponent<UISprite>();
		
		// Same split as in Start but with roles swapped: Num02 holds the first five and Num01 the
		// rest, and Num01 is hidden for five or fewer. A relicMax of zero still sets Num02, to
		// UI_Num00_00 with no items.
		if(relicMaxCount <= 5)
		{
			relicSprite02.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMaxCount, getItem);
			NGUITools.SetActive(relicNum01, false);
		}
		else
		{
			int getItems02 = getItem > 5 ? 5 : getItem;
			int getItems01 = getItem > 5 ? getItem - 5 : 0;
			
			relicSprite02.spriteName = string.Format("UI_Num{0:00}_{1:00}", 5, getItems02);
			relicSprite01.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMaxCount - 5, getItems01);
			
			relicSprite01.MakePixelPerfect();
		}
		
		relicSprite02.MakePixelPerfect();
		#endregion
		
		#region ONE TRY
		GameObject onetryPanel = result.transform.FindChild("BadAss").gameObject;
		
		onetryPanel.SetActive(cleared);
		
		UISprite oneTrySprite = onetryPanel.transform.FindChild("BadAssIcon").GetComponent<UISprite>();
		UISprite oneTryLabel = onetryPanel.transform.FindChild("BadAssText").GetComponent<UISprite>();
		
		// stageNum and lvNum were read above, so the saves below still use the level just played.
		if(cleared) StageManager.Instance.StageLevelSet();
		#endregion
		
		// videoCount counts down across results and is refilled from videoCountMax when it reaches
		// zero; starting at 3, the fourth result shows the non-skippable video if it is ready.
		if(GlobalData.Instance.videoCount <= 0){
			GlobalData.Instance.videoCount = GlobalData.Instance.videoCountMax;
			if(Advertisement.IsReady(GlobalData.Instance.nonSkipVideoId)){
				Advertisement.Show(GlobalData.Instance.nonSkipVideoId, null);
			}
		}else{
			--GlobalData.Instance.videoCount;
		}
		
		// Nothing here resets this key, so once set, the one-try icon stays on for later results
		// of that level.
		if(GlobalData.Instance.OnePlay){
			PlayerPrefs.SetInt(string.Format("ONETRY_{0}_{1}", stageNum, lvNum), 1);
		}
		
		if(PlayerPrefs.GetInt(string.Format("ONETRY_{0}_{1}", stageNum, lvNum), 0) != 1)
		{
			oneTrySprite.spriteName = "Ui_LevelClear_OneTryOff";
			oneTryLabel.spriteName = "UI_Text_BadAssOff";
		}
		else
		{
			oneTrySprite.spriteName = "Ui_LevelClear_OneTry";
			oneTryLabel.spriteName = "UI_Text_BadAssOn";
		}
		
		// The best item count per level is kept: stored 2 and 3 collected saves 3, while 1
		// collected leaves 2.
		if(PlayerPrefs.GetInt(string.Format("STAGE{0:00}_LEVEL{1:000}", stageNum, lvNum), 0) <= getItem){
			PlayerPrefs.SetInt(string.Format("STAGE{0:00}_LEVEL{1:000}", stageNum, lvNum), getItem);
			PlayerPrefs.Save();
		}
		
		UIButton nextBtColl = result.transform.FindChild("Buttons").FindChild("NextButton").GetComponent<UIButton>();

		nextBtColl.enabled = false;
		// On a failure the next button is still clickable when ChangeCheck returns true.
		nextBtColl.collider.enabled = cleared ? true : StageManager.Instance.ChangeCheck();
		nextBtColl.enabled = true;

		GameObject clear = result.transform.FindChild("Cleared").gameObject;
		GameObject dontclear = result.transform.FindChild("Failed").gameObject;
		
		GameObject plug = GameObject.Find("Anchor").transform.FindChild("GuiPlug").gameObject;
		NGUITools.SetActive(plug, false);

		NGUITools.SetActive(clear, cleared);
		NGUITools.SetActive(dontclear, !cleared);

		// HUD is looked up again if Start did not find it.
		if(hud == null){
			hud = GameObject.Find("HUD");
		}

		NGUITools.SetActive(hud, false);
		
		// Only a cleared run stops recording here, one real second after the panel appears.
		StartCoroutine (StageEndRecodingStop (cleared));
	}

	System.Collections.IEnumerator StageEndRecodingStop(bool cleared)
	{
		// Real time is polled because timeScale is zero now, so a scaled wait such as
		// WaitForSeconds would never elapse.
		float stopTime = Time.realtimeSinceStartup + 1.0f;
		while(Time.realtimeSinceStartup < stopTime) yield return null;
		if(Everyplay.IsRecording() && cleared)
			Everyplay.StopRecording();
	}

	/// <summary>
	/// LoadManager.SceneName tells LoadingScene where to go; boss flags and the saved item count
	/// are cleared first.
	/// </summary>
	private void OnMain(){
		if(Everyplay.IsRecording())
			Everyplay.StopRecording();
		
		GlobalData.Instance.BossDrawCheck = false;

		Time.timeScale = 1.0f;
		
		PlayerPrefs.DeleteKey("GET_ITEMS");
		
		GlobalData.Instance.bossMode = false;

		LoadManager.Instance.SceneName = "MainScene";
		Application.LoadLevel("LoadingScene");
	}

	/// <summary>
	/// With BossDrawCheck set, GET_ITEMS is kept so the retry starts with items already collected.
	/// </summary>
	private void OnRetry(){
		Time.timeScale = 1.0f;

		if(!GlobalData.Instance.BossDrawCheck)
			PlayerPrefs.DeleteKey("GET_ITEMS");
		
		StageManager.Instance.stageNum = reStage;
		StageManager.Instance.levelNum = reLevel;
		LoadManager.Instance.PlaySceneChange();
	}

	/// <summary>
	/// Prompts appear only after clearing stage 1 level 6, stage 2 levels 1 and 8, or stage 3
	/// levels 3, 6 and 9.
	/// </summary>
	System.Collections.IEnumerator ShowPromot(){
		yield return new WaitForEndOfFrame();

		if(reStage == 1 && reLevel == 6){
			DrawReview();
		}
		if(reStage == 2 && reLevel == 1 || reStage == 2 && reLevel == 8){
			DrawReview();
		}
		if(reStage == 3 && reLevel == 3 || (reStage == 3 && reLevel == 6) || (reStage == 3 && reLevel == 9)){
			DrawReview();
		}
	}

	private void DrawReview(){
		GameObject anchor = GameObject.Find("Anchor");
		GameObject review = Instantiate(Resources.Load("Prefabs/ReviewRate")) as GameObject;
		
		review.transform.parent = anchor.transform;
		// Centres the popup on Anchor in x and y while keeping the prefab's own z.
		review.transform.localPosition = new Vector3(0.0f, 0.0f, review.transform.localPosition.z);
		review.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Other levels build the scene name from the grade and StageManager's values at click time,
	/// e.g. stage 1 level 4 gives the grade followed by Stage01_Level004.
	/// </summary>
	private void OnNext(){
		if(Everyplay.IsRecording())
			Everyplay.StopRecording();

		if(reLevel == 10){
			Application.LoadLevel("VideoCutScene");
		}else{
			GlobalData.Instance.BossDrawCheck = false;
			GlobalData.Instance.OnePlay = true;
			
			Time.timeScale = 1.0f;
			
			PlayerPrefs.DeleteKey("GET_ITEMS");
			
			int stageNum = StageManager.Instance.stageNum;
			int levelNum = StageManager.Instance.levelNum;
			
			string stageGrade = StageManager.Instance.stageGrade;
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0}Stage{1:00}_Level{2:000}", stageGrade, stageNum, levelNum);
			
			GlobalData.Instance.bossMode = false;

			LoadManager.Instance.SceneName = builder.ToString();
			Application.LoadLevel("LoadingScene");
		}
	}

	private void OnEveryPlayButtonClicked(){
		// Each click creates a new popup and overwrites everyplayWarning.
		everyplayWarning = Instantiate(Resources.Load("Prefabs/Important/EveryPlay_Warning")) as GameObject;
		everyplayWarning.transform.parent = GameObject.Find("Anchor").transform;
		everyplayWarning.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
		everyplayWarning.transform.localScale = Vector3.one;
		everyplayWarning.transform.rotation = Quaternion.identity; 

		UIButtonMessage everyplayMsg = everyplayWarning.transform.FindChild("CloseButton").GetComponent<UIButtonMessage>();
		
		everyplayMsg.target = this.gameObject;
		everyplayMsg.functionName = "OnWarningConfirmButtonClicked";
	}
	
	private void OnWarningConfirmButtonClicked(){
		Destroy(everyplayWarning);
		
		if(!Everyplay.IsSingleCoreDevice()){
			// Stage 2 level 7 is sent as 2 - 07; single-core devices only get the popup closed.
			Everyplay.SetMetadata("level", string.Format("{0} - {1:00}", reStage, reLevel));
			Everyplay.SetMetadata("badass", GlobalData.Instance.OnePlay);
			
			Everyplay.PlayLastRecording();
		}
	}
}
