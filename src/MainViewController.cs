/*
 * Drives the main menu. Awake restores the saved mute and language choices into the option widgets
 * and starts looping background music. NGUI button messages then reach handlers that open and
 * close the option, language, credit, reset and quit popups. The open popup is held in curPanels:
 * close coroutines play its second TweenScale, deactivate it, clear the field and re-enable the
 * main buttons through ButtonsOnOff. Update closes the topmost popup on Escape and, while credits
 * show, turns vertical swipes into a two-page camera scroll through CreditScroll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityGameType;

public class MainViewController : MonoBehaviour
{
	public GameObject quitePanel;
	public GameObject background;
	public GameObject panelMain;

	public GameObject spotAni;
	public GameObject PopupPanels;
	public GameObject optionPanel;
	/// <summary>
	/// Element i of localButton is matched with entry i of the language name array in
	/// LocalChangeConfirmYes, so the button order must follow that array.
	/// </summary>
	public GameObject[] localButton;

	/// <summary>
	/// The popup that is open now. The show methods set it, and PanelClosed and CreditClosed read
	/// its TweenScale components, so it must be set before they run; they clear it after the close
	/// tween.
	/// </summary>
	private GameObject curPanels;

	/// <summary>
	/// Both mute flags use 0 for sound on and 1 for muted. Awake overwrites them from DataManager,
	/// and the click handlers flip them and write them back.
	/// </summary>
	private int fxMute = 1;
	private int bgmMute = 1;

	// 사운드
	private AudioSource audioSource;
	private Transform soundCtrl;

	private UISprite bgmOnOff;
	private UISprite seOnOff;

	public GameObject[] creditPanel;
	private MotionBlur blur;
	private CameraMove uiCamMove;

	public GameObject localPanel;
	private int localIdx;

	/// <summary>
	/// While true, new swipes are ignored, CreditScroll exits at once and CreditClosed does
	/// nothing, so only one camera scroll runs at a time.
	/// </summary>
	private bool isScrolling;
	private float touchBeganY;
	private float touchEndedY;
	/// <summary>
	/// Index into creditPanel. The clamp in Update keeps it in 0..1, and CreditClosed resets it to
	/// 0.
	/// </summary>
	private int curCreditIdx;

	public float alphaDis = 1.0f;				
	/// <summary>
	/// Multiplies the remaining distance each frame in CreditScroll, so the step shrinks as the
	/// camera nears the target.
	/// </summary>
	public float creditScrollSpeed = 2f;

	public BoxCollider closeBt;
	private GameObject creditRootPanel;

	/// <summary>
	/// Set for the length of PanelClosed, so a second close request during the tween is ignored.
	/// </summary>
	private bool isTouch;

	public GameObject[] mainButtons;						// 전체 버튼들

	public GameObject confirmPanel;
	void Awake()
	{
		Application.targetFrameRate = 60;
		Time.timeScale = 1;
		// Every Find and FindChild path below must match the scene hierarchy exactly. A missing
		// object makes the chained call throw, which ends the rest of Awake.
		SceneTransition.LoadLevel();

		audioSource = GameObject.Find("UI Root (2D)").GetComponent<AudioSource>();
		soundCtrl = GameObject.Find("Popup_Windows").transform.FindChild("Panel").FindChild("SoundController");
		seOnOff = soundCtrl.FindChild("FXControll").FindChild("FX").FindChild("FxOff").GetComponent<UISprite>();
		bgmOnOff = soundCtrl.FindChild("MusicControll").FindChild("Music").FindChild("BgmOn").GetComponent<UISprite>();
		GameObject.Find("CutSceneButton").GetComponent<BoxCollider>().enabled = true;

		blur = GameObject.Find("Camera").GetComponent<MotionBlur>();


        // A stored 0 means sound on, with the bar sprite shown as On. Any other value is treated
        // as muted.
        bgmMute = DataManager.Instance.GetBgmMute();
        if (bgmMute == 0)
        {
            bgmOnOff.spriteName = "UI_Option_BarOn";    //On
            SoundManager.Instance.SetBgmVolume(true);
        }
        else
        {
            bgmOnOff.spriteName = "UI_Option_BarOff";
            SoundManager.Instance.SetBgmVolume(false);
        }

        fxMute = DataManager.Instance.GetFxMute();
        if (fxMute == 0)
        {
            seOnOff.spriteName = "UI_Option_BarOn";    //On
            SoundManager.Instance.SetSeVolume(true);
        }
        else
        {
            seOnOff.spriteName = "UI_Option_BarOff";
            SoundManager.Instance.SetSeVolume(false);
        }

		audioSource.Play();
		audioSource.loop = true;
		audioSource.volume = SoundManager.Instance.GetBgmVolume;
		// Makes the main buttons tappable at start, which mirrors the ButtonsOnOff(false) each
		// popup applies.
		ButtonsOnOff(true);

		uiCamMove = GameObject.Find("OverlayCamera").GetComponent<CameraMove>();
		creditRootPanel = PopupPanels.transform.Find("CreditPanel").gameObject;

		// 언어 셋팅
		for (int i = 0; i < this.localButton.Length; i++)
		{
			GameObject obj = this.localButton[i];
			SimpleValueContainer svc = obj.GetComponent<SimpleValueContainer>();
			svc.Value = i;

			UIButtonMessage button = obj.GetComponent<UIButtonMessage>();
			button.target = this.gameObject;
			button.functionName = "OnLocalRadioButtonClick";
		}
	
		// Falls back to index 0, the first button, when no language has been saved.
		this.localIdx = PlayerPrefs.GetInt("LOCAL_IDX", 0);
		this.SetLocalButtonColor();
		UnityEngine.Debug.Log("LOCALIZATION = " + UnityEngine.Application.systemLanguage);
	}

	/// <summary>
	/// Shows the selected language in orange (255, 142, 0 out of 255) and all the others in gray.
	/// It also rewrites each button's index value, as Awake does.
	/// </summary>
	void SetLocalButtonColor()
	{
		for (int i = 0; i < this.localButton.Length; i++)
		{
			GameObject obj = this.localButton[i];
			UILabel label = obj.GetComponent<UILabel>();
			Color color = Color.gray;
			if ( i == this.localIdx)
			{
				color = new Color(255 / 255f, 142 / 255f, 0);
			}
			SimpleValueContainer svc = obj.GetComponent<SimpleValueContainer>();
			svc.Value = i;
			label.color = color;
		}
	}

	void Update()
	{
		// Escape closes popups in a fixed order: credits, then language, then options; only the
		// first open one is handled per press. When none is open, it shows the quit panel, which
		// Escape never hides.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if ( NGUITools.GetActive(this.creditPanel[0]) )
			{
				StartCoroutine(this.CreditClosed());
				return;
			}
			if ( NGUITools.GetActive(this.localPanel) )
			{
				StartCoroutine(this.OnLocalCloseButtonClick());
				return;
			}
			if (NGUITools.GetActive(this.optionPanel))
			{
				StartCoroutine(this.PanelClosed(true));
				return;
			}
			if (!NGUITools.GetActive(this.quitePanel))
			{NGUITools.SetActive(this.quitePanel, true);}
			
			return;
		}

		// The swipe handling below runs only while the credit panel is active and no scroll is in
		// progress.
		if (isScrolling == true)
		{
			return;
		}
		if (creditRootPanel.activeInHierarchy == false)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			touchBeganY = Input.mousePosition.y;	
		}
		if (Input.GetMouseButtonUp(0))
		{
			touchEndedY = Input.mousePosition.y;
			float swipeLength = Mathf.Abs(touchBeganY - touchEndedY);
			// Movements of 10 pixels or less are treated as taps. Example: press at y=300 and
			// release at y=420 gives 120, an upward swipe, so the index goes up. The clamp holds
			// it at 1 on a further upward swipe, so the scroll targets the same panel again.
			if (swipeLength > 10 )
			{
				if (touchBeganY < touchEndedY)
				{
					curCreditIdx++;
				} else if (touchBeganY > touchEndedY)
				{
					curCreditIdx--;
				}
				curCreditIdx = Mathf.Clamp(curCreditIdx, 0, 1);
				StartCoroutine(CreditScroll());
			} // if (swipeLength > 10)
			
		} // if (Input.GetMouseButtonUp(0))
		
	} // Update()

	private void QuiteClose()
	{
		NGUITools.SetActive(this.quitePanel, false);
	}

	/// <summary>
	/// 종료 확인
	/// </summary>
	private void QuiteYes()
	{
		// Exits by cancelling the normal quit and ending the current process directly.
		Application.CancelQuit();
		Process.GetCurrentProcess().Kill();
	}

	/// <summary>
	/// Moves the overlay camera each frame by the remaining gap times creditScrollSpeed. Once
	/// within 10 units it snaps with SetPositionY, which gives the exact float equality the loop
	/// condition waits for. The target is read once at the start, and Update blocks swipes until
	/// isScrolling is cleared.
	/// </summary>
	IEnumerator CreditScroll()
	{
		if (isScrolling == true)
		{
			yield break;	
		}
		
		isScrolling = true;

		float targetPosY = creditPanel[curCreditIdx].transform.localPosition.y;
		
		while ( targetPosY != uiCamMove.curPosY)
		{
			float posDiff = creditPanel[curCreditIdx].transform.localPosition.y - uiCamMove.curPosY;
			uiCamMove.MoveY(posDiff * this.creditScrollSpeed);
			if (Mathf.Abs(posDiff) < 10)
			{
				uiCamMove.SetPositionY(creditPanel[curCreditIdx].transform.localPosition.y);
			}
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
		isScrolling = false;
	}
	private void OnLocalButtonClicked()
	{
		StartCoroutine(this.ShowLocalPanel());
	}

	private void OnCreditButtonClicked()
	{
		StartCoroutine(this.ShowCreditPanel());
	}

	/// <summary>
	/// Waits for PanelClosed(false), which needs curPanels set and leaves background and panelMain
	/// hidden. It then opens the language panel with its first TweenScale and locks the main
	/// buttons.
	/// </summary>
	private IEnumerator ShowLocalPanel()
	{
		yield return StartCoroutine(this.PanelClosed(false));
		NGUITools.SetActive(this.localPanel, true);
		this.curPanels = this.localPanel;
		TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();
		tweenScale[0].Reset();
		tweenScale[0].enabled = true;
		this.ButtonsOnOff(false);
	}

	/// <summary>
	/// Same sequence as ShowLocalPanel, applied to the credit root panel.
	/// </summary>
	private IEnumerator ShowCreditPanel()
	{
		yield return StartCoroutine(this.PanelClosed(false));
		NGUITools.SetActive(this.creditRootPanel, true);
		this.curPanels = this.creditRootPanel;
		TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();
		tweenScale[0].Reset();
		tweenScale[0].enabled = true;
		this.ButtonsOnOff(false);
	}

	/// <summary>
	/// 설정화면 켜기
	/// </summary>
	private void OnOptionButtonClicked()
	{
        // Brings the popup panel back to full alpha, because PanelClosed starts a TweenAlpha on
        // this same panel.
        PopupPanels.transform.FindChild("Panel").GetComponent<UIPanel>().alpha = 1f;
        
        NGUITools.SetActive(this.optionPanel, true);

		this.curPanels = this.optionPanel;
		blur.enabled = true;

		TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();
		tweenScale[0].Reset();
		tweenScale[0].enabled = true;

		TweenAlpha ta = optionPanel.transform.FindChild("PanelBG01").GetComponent<TweenAlpha>();
		ta.Reset();
		ta.enabled = true;

		// Resets the camera height so the option popup is in view even if the credits left the
		// camera scrolled.
		this.uiCamMove.SetPositionY(0);

		//블러처리 이미지들 끄기
		NGUITools.SetActive(this.background, false);
		NGUITools.SetActive(this.panelMain, false);
		NGUITools.SetActive(this.spotAni, false);

        this.ButtonsOnOff(false);
        
    }


	/// <summary>
	/// Plays the second TweenScale, waits its duration plus 0.5 s, then hides and clears curPanels
	/// and unlocks the buttons. Unlike PanelClosed it leaves blur on and does not replay the
	/// fade-ins.
	/// </summary>
	private IEnumerator OnLocalCloseButtonClick()
	{
		if (this.curPanels != null)
		{
			TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();
			if (tweenScale[1] != null)
			{
                //창만 끄기
                tweenScale[1].Reset();
                tweenScale[1].enabled = true;
                yield return new WaitForSeconds(tweenScale[1].duration + 0.5f);
                //설정 창 껏을때 블러처리 했던 이미지들 다시 켜주기
                NGUITools.SetActive(curPanels, false);
                curPanels = null;
                this.ButtonsOnOff(true);
            }
            
            NGUITools.SetActive(this.background, true);
            NGUITools.SetActive(this.panelMain, true);
        }
	}

	/// <summary>
	/// Resets the credit page and the camera before the same close tween as the language panel.
	/// Nothing happens while a scroll is running.
	/// </summary>
	private IEnumerator CreditClosed()
	{
		if (isScrolling == true)
		{
			yield break;
		}
		UnityEngine.Debug.Log("CLOSE");
		curCreditIdx = 0;
		uiCamMove.SetPositionY(0);
		TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();
		if (tweenScale[1] != null)
		{
			//창만 끄기
			tweenScale[1].Reset();
			tweenScale[1].enabled = true;
			yield return new WaitForSeconds(tweenScale[1].duration + 0.5f);
			//설정 창 껏을때 블러처리 했던 이미지들 다시 켜주기
			NGUITools.SetActive(curPanels, false);
			curPanels = null;
			this.ButtonsOnOff(true);
		}
		NGUITools.SetActive(this.background, true);
		NGUITools.SetActive(this.panelMain, true);
	}
	/// <summary>
	/// Parameterless overload that closes the popup as if returning to the main screen (isMain
	/// true).
	/// </summary>
	private IEnumerator PanelClosed()
	{
		yield return StartCoroutine(this.PanelClosed(true));
	}

	/// <summary>
	/// 설정화면 끄기
	/// isMain : true = 메인화면 / false = 스테이지 선택화면
	/// </summary>
	private IEnumerator PanelClosed(bool isMain)
	{
		if (this.isTouch == true)
		{
			yield break;
		}

		this.isTouch = true;
		// The first TweenScale of each popup opens it and the second closes it, so every popup
		// needs both.
		TweenScale[] tweenScale = this.curPanels.GetComponents<TweenScale>();

		tweenScale[1].Reset();
		tweenScale[1].enabled = true;

		TweenAlpha ta = PopupPanels.transform.FindChild("Panel").GetComponent<TweenAlpha>();
		if (ta != null)
		{
			ta.Reset();
			ta.enabled = true;
		}
       

		// Waits the tween length plus 0.5 s before deactivating; for example, a 0.3 s tween gives
		// 0.8 s.
		yield return new WaitForSeconds(tweenScale[1].duration + 0.5f);
		NGUITools.SetActive(this.curPanels, false);
		this.curPanels = null;
		this.ButtonsOnOff(true);

		//설정 창 껏을때 블러처리 했던 이미지들 다시 켜주기
		NGUITools.SetActive(this.background, isMain);
		NGUITools.SetActive(this.panelMain, isMain);

		// 설정 창 껏을때 배경도 복구시켜주기 (블러처리 되었던 이미지들도 복구시켜야함)
		TweenAlpha zeroTa = background.transform.FindChild("Main_Ani").FindChild("Sprite").GetComponent<TweenAlpha>();
		zeroTa.alpha = 0f;
		zeroTa.Reset();
		zeroTa.enabled = true;

		TweenAlpha bgTa = background.transform.FindChild("MainBack03").FindChild("Sprite").GetComponent<TweenAlpha>();
		bgTa.alpha = 0f;
		bgTa.Reset();
		bgTa.enabled = true;

		TweenAlpha topTa = background.transform.FindChild("MainBack06").FindChild("Sprite").GetComponent<TweenAlpha>();
		topTa.alpha = 0f;
		topTa.Reset();
		topTa.enabled = true;

		TweenAlpha playTa = panelMain.transform.FindChild("Buttons").FindChild("PlayButton").GetComponent<TweenAlpha>();
		playTa.alpha = 0;
		playTa.Reset();
		playTa.enabled = true;

		TweenAlpha optionTa = panelMain.transform.FindChild("Anchor_BottomLeft").FindChild("OptionButton").GetComponent<TweenAlpha>();
		optionTa.alpha = 0;
		optionTa.Reset();
		optionTa.enabled = true;

        this.isTouch = false;
        // Blur is turned off only once the whole close sequence has finished.
        blur.enabled = false;
    }

	// 시작하기 버튼 클릭
	void OnStartButtonClicked(GameObject sender)
	{
		// Disabling the collider stops a second tap from starting another scene load.
		sender.GetComponent<BoxCollider>().enabled = false;
		Application.LoadLevel("StageSelectScene");
	}

	#region SNS 링크 열기
    /// <summary>
    /// Opens the social page in the external browser.
    /// </summary>
    void OnFaceBookOpenURL()
    {
        Application.OpenURL("https://m.facebook.com/ExampleGamePage");
    }
    void OnTwitterOpenURL()
    {
        Application.OpenURL("https://twitter.com/ExampleGamePage");
    }
	#endregion

	/// <summary>
	///         									버튼 온오프
	/// </summary>
	private void ButtonsOnOff(bool b)
	{
		// True makes every main button tappable again and false blocks them while a popup is open;
		// only the collider state changes.
		foreach (GameObject obj in this.mainButtons )
		{
			UIButton button = obj.GetComponent<UIButton>();
			button.enabled = false;
			button.collider.enabled = b;
			button.enabled = true;
		}
	}

	#region 게임 초기화
	/// <summary>
	/// The yes and no buttons are wired at runtime. Both hide the panel and then run
	/// PanelClosed(true), which needs curPanels, the option panel, to still be set.
	/// </summary>
	void OnGameResetButtonClick()
	{
		GameObject panel = GameObject.Find("Popup_Windows").transform.FindChild("Panel").FindChild("Reset").gameObject;
		NGUITools.SetActive(panel, true);

		UIButtonMessage yesBtMsg = panel.transform.FindChild("YesButton").GetComponent<UIButtonMessage>();
		UIButtonMessage noBtMsg = panel.transform.FindChild("NoButton").GetComponent<UIButtonMessage>();
		yesBtMsg.target = this.gameObject;
		yesBtMsg.functionName = "ResetYesButtonClick";

		noBtMsg.target = this.gameObject;
		noBtMsg.functionName = "ResetNoButtonClick";

	}

	private void ResetNoButtonClick()
	{
		GameObject panel = GameObject.Find("Popup_Windows").transform.FindChild("Panel").FindChild("Reset").gameObject;
		NGUITools.SetActive(panel, false);
		StartCoroutine(PanelClosed(true));
	}

	private void ResetYesButtonClick()
	{
		// Erases every PlayerPrefs key, including LOCAL_IDX, so the language falls back to index 0
		// on the next Awake.
		PlayerPrefs.DeleteAll();
		GameObject panel = GameObject.Find("Popup_Windows").transform.FindChild("Panel").FindChild("Reset").gameObject;
		NGUITools.SetActive(panel, false);
		StartCoroutine(PanelClosed(true));
	}
	#endregion


	#region 효과음, 배경음 온오프
	/// <summary>
	/// Flips fxMute between 0 and 1, applies it to SoundManager, updates the bar sprite and saves
	/// the value through DataManager.
	/// </summary>
	private void OnFXButtonClick()
	{
		if (fxMute == 1)
		{
			fxMute = 0;
			SoundManager.Instance.SetSeVolume(true);
			seOnOff.spriteName = "UI_Option_BarOn";		//On
		}
		else
		{
			fxMute = 1;
			SoundManager.Instance.SetSeVolume(false);
			seOnOff.spriteName = "UI_Option_BarOff";	
		}

		DataManager.Instance.SetFxMute(fxMute);
	}

	private void OnBgmButtonClick()
	{
		if (bgmMute == 1)
		{
			bgmMute = 0;
			SoundManager.Instance.SetBgmVolume(true);
			bgmOnOff.spriteName = "UI_Option_BarOn";		//On
		}
		else
		{
			bgmMute = 1;
			SoundManager.Instance.SetBgmVolume(false);
			bgmOnOff.spriteName = "UI_Option_BarOff";	
		}
		DataManager.Instance.SetBgmMute(bgmMute);
	}

	/// <summary>
	/// Replays the color tween on BgBlank01 and unlocks the buttons after delay plus duration; for
	/// example, 0.5 s plus 1 s gives 1.5 s.
	/// </summary>
	private IEnumerator BgEffect()
	{
		TweenColor bgAlpha = GameObject.Find("BgBlank01").GetComponent<TweenColor>();
		bgAlpha.Reset();
		bgAlpha.enabled = true;
		yield return new WaitForSeconds(bgAlpha.delay + bgAlpha.duration);
		ButtonsOnOff(true);
	}

	#endregion


	#region LOCALIZATION

	private void OnLocalButtonClick()
	{
		NGUITools.SetActive(this.localPanel, true);
		UIButtonMessage button = this.localPanel.transform.FindChild("Close").GetComponent<UIButtonMessage>();
		button.target = this.gameObject;
		button.functionName = "OnLocalCloseButtonClick";
	}
	
	/// <summary>
	/// Only records the chosen index and asks for confirmation; nothing changes until
	/// LocalChangeConfirmYes runs.
	/// </summary>
	void OnLocalRadioButtonClick(GameObject sender)
	{
		SimpleValueContainer svc = sender.GetComponent<SimpleValueContainer>();
		this.localIdx = svc.Value;
		ShowConfirmPanel(this.localIdx);
	}

	void ShowConfirmPanel(int tempLocalIdx)
	{
		// The language panel's close button stays disabled while the confirmation shows;
		// LocalChangeConfirmNo turns it back on.
		this.closeBt.enabled = false;
		NGUITools.SetActive(confirmPanel, true);
		// localIndex
		var svc = this.confirmPanel.transform.FindChild("YesButton").GetComponent<SimpleValueContainer>();
		// The pending index rides on the Yes button, and LocalChangeConfirmYes reads it back from
		// that sender.
		svc.Value = tempLocalIdx;
	}

	void LocalChangeConfirmYes(GameObject sender)
	{
		SimpleValueContainer svc = sender.GetComponent<SimpleValueContainer>();
		
		this.localIdx = svc.Value;
		this.SetLocalButtonColor();
		// The index picks a name; for example, localIdx 1 gives "Korean". An index outside 0..7
		// throws when the array is read.
		string[] local = {"English", "Korean", "France", "German", "Japan", "Portucal", "Russia", "Spain"};

		Localization.instance.currentLanguage = local[localIdx];
		LocalizationMgr.instance.startingLanguage = local[localIdx];
		
		// Saved so that Awake highlights the same button after the reload below, which rebuilds
		// the scene in the new language.
		PlayerPrefs.SetInt("LOCAL_IDX", this.localIdx);

        //텍스트 갱신
        Application.LoadLevel("MainScene");

	}
	void LocalChangeConfirmNo()
	{
		this.closeBt.enabled = true;
		NGUITools.SetActive(confirmPanel, false);
	}
	#endregion

    #region 프롤로그&스킵버튼

    //프롤로그(비디오) 실행
    void OnPrologueSceneButtonClick()
    {
        #region 유튜브 재생 & 새로운 버전
        
        // Plays the prologue video in the external browser instead of in the app.
        Application.OpenURL("https://www.youtube.com/watch?v=EXAMPLE_VIDEO");
        #endregion
    }
    #endregion
}
