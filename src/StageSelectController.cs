/*
 * Drives the chapter and level selection screen. Start reads saved progress from PlayerPrefs,
 * binds the bottom buttons to this object and starts the opening coroutines. Update then turns
 * vertical drags into chapter steps, which CameraScroll animates. A chapter's start button leads
 * through ShowLevelElement and ChapterTitlePadeInOut to the level grid, and a level click fills
 * the confirm panel and arms the play button. panelNum records how deep the player is, and the
 * back button and Escape step it down. isScrolling, shared by the coroutines, blocks drags and
 * chapter clicks while an animation runs, and tutorialPhase gates which swipe directions count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageSelectController : MonoBehaviour {
    private const int STAGE_MAX = 4;
    private const int LEVEL_MAX = 10;
    /// <summary>
    /// Direction codes stored in direction; -1 there means no direction has been chosen for the
    /// current drag yet.
    /// </summary>
    private const int DIRECTION_UP = 0;
    private const int DIRECTION_DOWN = 1;

    public GameObject stagePanel;
    public GameObject levelPanel;
    public GameObject levelPlayConfirm;
    public GameObject[] videoButtons;
    public GameObject infoPanel;
    public GameObject lvSelector;

    public string stageName;
    /// <summary>
    /// 0 while the chapter list shows, 1 on the level grid (set by ChapterTitlePadeInOut) and 2 on
    /// the level confirm panel (set by OnLevelButtonClicked).
    /// </summary>
    private int panelNum;
    /// <summary>
    /// Loaded from TUTORIAL_PHASE. At 0 only upward steps are accepted, at 1 only downward ones,
    /// and from 2 both. The first up step moves 0 to 1, and any down step sets and saves 2.
    /// </summary>
    private int tutorialPhase;

    private GameObject mainButton;
    private GameObject playButton;
    private GameObject backButton;

    private GameObject normalButton;
    private GameObject hardButton;
    public GameObject gradeConfirm;

    private GameObject chepterPanel;
    public GameObject buyNow;

    private List<GameObject> stageIconList = new List<GameObject>();

    public float scrollSpeed = 1f;

    private CameraMove uiCamMove;

    public GameObject swipTuto1;
    public GameObject swipTuto2;

    private GameObject upArrow;


    /// <summary>
    /// Screen y of the pointer on the previous held frame; Update overwrites it every frame, so its
    /// difference with touchMovedY is one frame's movement, not the whole drag.
    /// </summary>
    private float touchBeganY;
    private float touchMovedY;
    /// <summary>
    /// Set when a drag moves against its chosen direction; the release then moves no chapter.
    /// </summary>
    private bool scrollCancel;

    /// <summary>
    /// True while an opening or scroll animation runs; Update ignores drags and
    /// OnStageButtonClicked ignores clicks until it clears.
    /// </summary>
    private bool isScrolling;
    /// <summary>
    /// Index into stageIconList of the chapter the camera rests on, kept between 0 and STAGE_MAX -
    /// 1 by the clamp in Update.
    /// </summary>
    private int curIdx;

    /// <summary>
    /// One flag per chapter index, set once its lock background animation has played so this
    /// component plays it only once.
    /// </summary>
    private bool[] lockEffect = new bool[5];

    public float openDelay = 1f;

    private GameObject inappPanel;

    private int direction = -1;
    // Use this for initialization
    void Start () {
        // WaitForSeconds uses scaled time, so the coroutine delays below need a time scale of 1.
        Time.timeScale = 1f;

        /* 
         * 2013. 07.11
         * 스테이지 쉬움 / 어려움 선택 표기 (임시)
         */
        normalButton = GameObject.Find("Normal");
        hardButton = GameObject.Find("Hard");

        string grade = StageManager.Instance.stageGrade;
        // An empty grade shows the Hard button and hides Normal; any other grade, such as the H
        // set by OnGradeChangeYes, does the reverse.
        NGUITools.SetActive(normalButton, grade != string.Empty);
        NGUITools.SetActive(hardButton, grade == string.Empty);

        NGUITools.SetActive(stagePanel, true);
        NGUITools.SetActive(levelPanel, false);
        NGUITools.SetActive(lvSelector, false);
        for (int i = 0; i < videoButtons.Length; ++i)
        {
            NGUITools.SetActive(videoButtons[i], false);
        }

        stageIconList.Clear();
        // Defaults to 1 when no ClearStageNum is saved; StageOpen later builds its InappPerchase
        // key from this value.
        GlobalData.Instance.stageLockIdx = PlayerPrefs.GetInt("ClearStageNum", 1);

        Debug.Log("STAGE IDX = " + GlobalData.Instance.stageLockIdx);

        // Collects StageButton01 to StageButton04 in order, so stageIconList index i is chapter i
        // + 1.
        for (int i = 0; i < STAGE_MAX; ++i)
        {
            GameObject stageIcon = GameObject.Find(string.Format("StageButton{0:00}", i + 1));
            Transform trStage = stageIcon.transform.FindChild("StartButton");

            if (trStage != null)
            {
                SimpleValueContainer value = trStage.GetComponent<SimpleValueContainer>();
                // Chapter numbers are 1-based here; OnStageButtonClicked and ShowLevelElement read
                // this value as the stage id.
                value.Value = i + 1;
            }

            Transform trStageLock = stageIcon.transform.FindChild("StageLock");
            if (trStageLock != null)
            {
                Transform trBuy = trStageLock.transform.FindChild("Buy_Script");
                Transform trClear = trStageLock.transform.FindChild("Clear_Script");

                // StageClear keys are 0-based, unlike the chapter value above: chapter 1 reads
                // StageClear00, and a missing key counts as not cleared.
                int stageCheck = PlayerPrefs.GetInt(string.Format("StageClear{0:00}", i), 0);
                bool isClear = stageCheck == 1;

                if (trBuy != null)
                    NGUITools.SetActive(trBuy.gameObject, false);

                if (trClear != null)
                    NGUITools.SetActive(trClear.gameObject, !isClear);

                // For a cleared chapter whose lock has a Lock child, the background swaps its
                // clear label for the title.
                if (stageCheck == 1)
                {
                    Transform trLock = stageIcon.transform.FindChild("StageLock").FindChild("Lock");
                    if (trLock != null)
                    {
                        GameObject prevClearLabel = stageIcon.transform.FindChild("StageLock_BG").FindChild("Clear_Script").gameObject;
                        GameObject titleLabel = stageIcon.transform.FindChild("StageLock_BG").FindChild("Title_Script").gameObject;
                        NGUITools.SetActive(prevClearLabel, false);
                        NGUITools.SetActive(titleLabel, true);
                    }
                }
            }

            stageIconList.Add(stageIcon);
        }

        chepterPanel = GameObject.Find("Anchor").transform.FindChild("Chapter_Panel").gameObject;
        NGUITools.SetActive(chepterPanel, false);

        GameObject bottomButtons = GameObject.Find("BottomButtons");

        mainButton = bottomButtons.transform.FindChild("MainButton").gameObject;
        playButton = bottomButtons.transform.FindChild("GoButton").gameObject;
        backButton = bottomButtons.transform.FindChild("BackButton").gameObject;

        // The bottom buttons reach this object by method name, so the handlers must keep these
        // names.
        UIButtonMessage message = mainButton.GetComponent<UIButtonMessage>();
        message.target = gameObject;
        message.functionName = "OnMainButtonClicked";

        UIButtonMessage message2 = playButton.GetComponent<UIButtonMessage>();
        message2.target = gameObject;
        message2.functionName = "OnPlayButtonClicked";

        UIButtonMessage message3 = backButton.GetComponent<UIButtonMessage>();
        message3.target = gameObject;
        message3.functionName = "OnBackButtonClicked";

        // The play button starts hidden and with its collider off; only OnLevelButtonClicked
        // switches the collider on. The UIButton is disabled around the change and enabled again
        // so its enable logic runs with the new collider state.
        UIButton button = playButton.GetComponent<UIButton>();
        button.enabled = false;
        button.collider.enabled = false;
        button.enabled = true;

        BoxCollider collider = playButton.GetComponent<BoxCollider>();
        collider.enabled = false;
        NGUITools.SetActive(playButton, false);
        NGUITools.SetActive(backButton, false);
        NGUITools.SetActive(mainButton, false);

        GameObject cameraObj = GameObject.Find("Camera");
        uiCamMove = cameraObj.GetComponent<CameraMove>();



        // Resumes at the chapter index held in GlobalData.
        curIdx = GlobalData.Instance.curStageIdx;

        tutorialPhase = PlayerPrefs.GetInt("TUTORIAL_PHASE", 0);
        upArrow = GameObject.Find("UpArrow");

        // Both coroutines start in the same frame: StartOpen holds isScrolling until its
        // animations end, while StageOpen finishes after one frame.
        StartCoroutine(StartOpen());

        StartCoroutine(StageOpen());
    }

    /// <summary>
    /// Plays the first chapter's background animation after openDelay, then waits on OpenAnim if
    /// the current chapter's unlock effect is still due. The early exit keeps two openings from
    /// overlapping.
    /// </summary>
    private IEnumerator StartOpen()
    {
        if ( isScrolling )
            yield break;

        isScrolling = true;
        yield return new WaitForSeconds(openDelay);
        // StageButton01's background animates on every start, whatever curIdx is.
        GameObject stageButton01 = GameObject.Find("StageButton01").transform.FindChild("StageLock_BG").gameObject;
        stageButton01.audio.Play();
        Animator anim = stageButton01.GetComponent<Animator>();
        anim.enabled = true;
        anim.Play("Chapter_BG_Animation");
        // A later chapter opens when LevelAllClear for its own index is 1, as CameraScroll and
        // OnStageButtonClicked read it. Chapter 0 opens without it.
        if (!lockEffect[curIdx])
        {
            bool isLevelClear = PlayerPrefs.GetInt(string.Format("LevelAllClear{0}", curIdx)) == 1;
            if (curIdx == 0)
            {
                yield return StartCoroutine(OpenAnim());
            }
            else if (isLevelClear)
            {
                yield return StartCoroutine(OpenAnim());
            }
        }
        isScrolling = false;
    }

    /// <summary>
    /// Plays the lock-opening effect on the chapter at curIdx and slides its start button in,
    /// keeping input blocked until the slide ends.
    /// </summary>
    private IEnumerator OpenAnim()
    {
        // Set first so that CameraScroll will not replay this chapter's effect.
        lockEffect[curIdx] = true;
        yield return new WaitForSeconds(0.5f);
        GameObject targetGo = stageIconList[curIdx].transform.FindChild("StageLock_BG").gameObject;
        Animator anim = targetGo.GetComponent<Animator>();
        anim.Play("Chapter_BG_Animation");
        targetGo.audio.Play();
        isScrolling = true;
        // After the 2.4 s wait the lock background is hidden and the start button's tween restarts
        // from its beginning.
        yield return new WaitForSeconds(2.4f);
        NGUITools.SetActive(targetGo, false);

        GameObject startButton = stageIconList[curIdx].transform.FindChild("StartButton").gameObject;
        TweenPosition tp = startButton.GetComponent<TweenPosition>();
        tp.Reset();
        tp.enabled = true;

        BoxCollider startColl = startButton.GetComponent<BoxCollider>();
        // The start button becomes clickable here only at tutorial phase 2; before that it only
        // slides in.
        startColl.enabled = tutorialPhase == 2;

        // Input stays blocked for the tween's delay plus duration, e.g. 0.3 + 0.5 gives 0.8 s.
        yield return new WaitForSeconds(tp.delay + tp.duration);
        isScrolling = false;
        // At phase 0 the first swipe hint appears; Update hides it on the first accepted upward
        // drag.
        if ( tutorialPhase == 0 )
        {
            NGUITools.SetActive(swipTuto1, true);
        }

        // The up arrow is hidden only at chapter index 2.
        upArrow.SetActive(curIdx == 2 ? false : true);

    }

    // Update is called once per frame
    void Update () {
        // Escape leaves the scene from the chapter list and otherwise steps back one panel, like
        // the back button.
        if ( Input.GetKeyUp(KeyCode.Escape))
        {
            if ( panelNum == 0 )
            {
                Application.LoadLevel("MainScene");
                return;
            }

            OnBackButtonClicked();
        }

        // Escape is handled before this check, so it works even while scrolling; only drags are
        // blocked.
        if (isScrolling)
            return;


        if (stagePanel.activeInHierarchy)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchBeganY = Input.mousePosition.y;
            }

            if (Input.GetMouseButton(0))
            {
                touchMovedY = Input.mousePosition.y;
                // The first frame with nonzero movement fixes the direction for the whole drag;
                // frames without movement leave it unset.
                if ( direction == -1 )
                {
                    float difY = touchBeganY - touchMovedY;
                    // difY is the previous y minus the current one, so a negative value means the
                    // pointer moved up the screen, which selects DIRECTION_DOWN.
                    if ( difY < 0 )
                    {
                        // Returning leaves Update and skips the reset of touchBeganY below, so the
                        // blocked movement keeps adding up from the same start point.
                        if ( tutorialPhase == 0 )
                            return;

                        //이동가능 ( 다운 )
                        NGUITools.SetActive(swipTuto2, false);
                        direction = DIRECTION_DOWN;
                    }
                    else if (difY > 0)
                    {
                        if ( tutorialPhase == 1 )
                            return;

                        //이동가능 ( 업 )
                        NGUITools.SetActive(swipTuto1, false);
                        direction = DIRECTION_UP;
                    }
                }
                else
                {
                    float difY = touchBeganY - touchMovedY;
                    // A later frame moving against the chosen direction cancels the step, but the
                    // direction stays set until release.
                    if ((direction == DIRECTION_DOWN && difY > 0) || (direction == DIRECTION_UP && difY < 0))
                    {
                        scrollCancel = true;
                    }
                }


                // Overwritten on every held frame, which is what makes each difY a one-frame
                // difference.
                touchBeganY = Input.mousePosition.y;
            }

            if (Input.GetMouseButtonUp(0))
            {
                int oldIdx = curIdx;

                // Example: curIdx 1 with an up step gives 2. From 3, an up step gives 4, clamped
                // back to 3, so oldIdx equals curIdx and no scroll starts.
                if (!scrollCancel)
                {
                    if ( direction == DIRECTION_DOWN ) 
                    {
                        // Any accepted down step ends the tutorial and saves phase 2, while the
                        // phase 1 set by an up step is kept only in memory here.
                        tutorialPhase = 2;
                        PlayerPrefs.SetInt("TUTORIAL_PHASE", tutorialPhase);
                        --curIdx;
                    }

                    if (direction == DIRECTION_UP)
                    {
                        if (tutorialPhase == 0)
                        {
                            tutorialPhase = 1;
                        }
                        ++curIdx;
                    }

                    curIdx = Mathf.Clamp(curIdx, 0, stageIconList.Count - 1);
                    if (oldIdx != curIdx)
                    {
                        StartCoroutine(CameraScroll());
                    }

                    
                }
                

                // Runs on every release, cancelled or not, so the next press chooses a fresh
                // direction.
                touchBeganY = 0f;
                touchMovedY = 0f;
                scrollCancel = false;

                direction = -1;
            }
        }
    }

    /// <summary>
    /// Moves the UI camera to the chapter at curIdx, plays that chapter's unlock effect if due, and
    /// brings back its start button.
    /// </summary>
    private IEnumerator CameraScroll()
    {
        upArrow.SetActive(false);
        isScrolling = true;
        Transform targetTrans = stageIconList[curIdx].transform;

        //시작 누르는거 다 쑤셔박고
        for ( int i = 0 ; i < STAGE_MAX; ++i )
        {
            Transform trStart = stageIconList[i].transform.FindChild("StartButton");
            if (trStart != null)
            {
                NGUITools.SetActive(trStart.gameObject, false);
            }
        }

        float targetPosY = targetTrans.transform.localPosition.y;

        // Each frame requests a move of the remaining distance times scrollSpeed. Once within 10
        // units, the camera is set straight onto the target, so the exact comparison can become
        // true.
        while ( targetPosY != uiCamMove.curPosY )
        {
            float targetDis = targetPosY - uiCamMove.curPosY;
            float speed = targetDis * scrollSpeed;

            uiCamMove.MoveY(speed);

            if ( Mathf.Abs(targetDis) < 10f )
            {
                uiCamMove.SetPositionY(targetPosY);
            }

            yield return new WaitForEndOfFrame();
        }

        // With 0-based curIdx, LevelAllClear2 belongs to chapter 3, which is the key
        // OnStageButtonClicked checks for that chapter.
        bool isLevelClear = PlayerPrefs.GetInt(string.Format("LevelAllClear{0}", curIdx), 0) == 1;
        Debug.Log("ID = " + curIdx + " CLEAR = " + isLevelClear);
		// Chapter index 0 needs no clear flag: its start button is always shown again, and only at
		// tutorial phase 2 does it get a working collider.
		if (curIdx == 0)
		{
            if (!lockEffect[curIdx])
            {
                lockEffect[curIdx] = true;
                GameObject targetGo = targetTrans.FindChild("StageLock_BG").gameObject;
                Animator anim = targetGo.GetComponent<Animator>();
                anim.enabled = true;
                anim.Play("Chapter_BG_Animation");
                targetGo.audio.Play();
                yield return new WaitForSeconds(2.4f);
                Debug.Log("TARGET = " + targetGo.name);
                NGUITools.SetActive(targetGo, false);
            }

            Transform trStart = stageIconList[curIdx].transform.FindChild("StartButton");
            Debug.Log("CUR IDX = " + curIdx);
            if (trStart != null)
            {
                NGUITools.SetActive(trStart.gameObject, true);
                TweenPosition tp = trStart.GetComponent<TweenPosition>();
                tp.Reset();
                tp.enabled = true;
            }

            if ( tutorialPhase == 2 )
            {

                // The PlayScripts label shows only while PLAY_START_CHECK is still 0; the key is
                // then saved as 1 so the label stays hidden on later arrivals.
                int playStartCheck = PlayerPrefs.GetInt("PLAY_START_CHECK", 0);
                GameObject startLabel = trStart.transform.FindChild("PlayScripts").gameObject;
                startLabel.SetActive(playStartCheck == 0);

                BoxCollider startColl = trStart.GetComponent<BoxCollider>();
                startColl.enabled = true;
                PlayerPrefs.SetInt("PLAY_START_CHECK", 1);
            }
		}
		else
        {
            // A later chapter shows and enables its start button only once its clear flag is 1;
            // otherwise the button stays hidden from the loop above.
            if (isLevelClear)
            {
                if (!lockEffect[curIdx])
                {
                    lockEffect[curIdx] = true;
                    GameObject targetGo = targetTrans.FindChild("StageLock_BG").gameObject;
                    Debug.Log("TARGET = " + targetTrans.name);
                    Animator anim = targetGo.GetComponent<Animator>();
                    anim.enabled = true;
                    anim.Play("Chapter_BG_Animation");
                    targetGo.audio.Play();
                    yield return new WaitForSeconds(2.4f);
                    NGUITools.SetActive(targetGo, false);
                }


                Transform trStart = stageIconList[curIdx].transform.FindChild("StartButton");
                Debug.Log("CUR IDX = " + curIdx);
                if (trStart != null)
                {
                    NGUITools.SetActive(trStart.gameObject, true);

                    TweenPosition tp = trStart.GetComponent<TweenPosition>();
                    tp.Reset();
                    tp.enabled = true;
                    BoxCollider startColl = trStart.GetComponent<BoxCollider>();
                    startColl.enabled = true;
                }
            }

            // At phase 1, reached by the first up step, the second hint invites a downward swipe.
            if ( tutorialPhase == 1 )
            {
                NGUITools.SetActive(swipTuto2, true);
            }
        }

        isScrolling = false;
    }

    /// <summary>
    /// Steps panelNum back by one, never below 0, and rebuilds that panel. From 2, it reopens the
    /// level grid and the chapter's video button; from 1, it restores the chapter list and
    /// rescrolls.
    /// </summary>
    void OnBackButtonClicked()
    {

        if (panelNum > 0)
            panelNum--;

        // The bottom buttons show only away from the chapter list.
        NGUITools.SetActive(playButton, panelNum > 0);
        NGUITools.SetActive(backButton, panelNum > 0);
        NGUITools.SetActive(mainButton, panelNum > 0);
        
        if (panelNum == 0)
        {
            NGUITools.SetActive(stagePanel, true);
            NGUITools.SetActive(levelPanel, false);
            NGUITools.SetActive(lvSelector, false);
            for (int i = 0; i < videoButtons.Length; ++i)
            {
                NGUITools.SetActive(videoButtons[i], false);
            }

            GameObject mainBg = GameObject.Find("Camera").transform.FindChild("MainBG").gameObject;
            NGUITools.SetActive(mainBg, true);

            // Rescrolling to curIdx re-shows that chapter's start button; OnStageButtonClicked had
            // moved the camera to 0.
            StartCoroutine(CameraScroll());
            
        }

        if (panelNum == 1)
        {
            // stageNum is 1-based, so its video button sits at stageNum - 1.
            NGUITools.SetActive(videoButtons[StageManager.Instance.stageNum - 1], true);
            NGUITools.SetActive(levelPanel, true);
            NGUITools.SetActive(levelPlayConfirm, false);
        }

        // The play collider is switched off on every back step, so play works only after
        // OnLevelButtonClicked arms it again.
        BoxCollider collider = playButton.GetComponent<BoxCollider>();
        collider.enabled = false;
        
        UIButton button = playButton.GetComponent<UIButton>();
        button.enabled = false;
        button.collider.enabled = false;
        button.enabled = true;
        
    }

    /// <summary>
    /// Builds the level grid for stageNum. It restarts the bottom button tweens, waits a frame,
    /// shows the matching background and enables the levels reached so far, then sets panelNum to
    /// 1.
    /// </summary>
    private IEnumerator ChapterTitlePadeInOut(int stageNum)
    {
        TweenPosition tp = GameObject.Find("BottomButtons").GetComponent<TweenPosition>();
        tp.Reset();
        tp.enabled = true;
        TweenAlpha ta = GameObject.Find("BottomButtons").GetComponent<TweenAlpha>();
        ta.Reset();
        ta.enabled = true;

        yield return new WaitForEndOfFrame();

        Transform mainBg = GameObject.Find("MainBG").transform;
        // The loop covers only MainBG01 to MainBG03, so for chapter 4 all three stay hidden.
        for (int i = 0; i < STAGE_MAX - 1; ++i)
        {
            int idx = i + 1;
            GameObject bg = mainBg.transform.FindChild(string.Format("MainBG{0:00}", idx)).gameObject;
            bg.SetActive(idx == stageNum);
        }

        GameObject mainBgGo = GameObject.Find("Camera").transform.FindChild("MainBG").gameObject;
        NGUITools.SetActive(mainBgGo, false);

        NGUITools.SetActive(levelPanel, true);
        NGUITools.SetActive(lvSelector, true);
        // Levels up to clearNum are playable, and the default 1 opens level 1 only. Example:
        // clearNum 3 enables buttons 1 to 3 and shows the inactive look on 4 to 10.
        int clearNum = PlayerPrefs.GetInt(string.Format("ClearLevelNum{0}", stageNum), 1);
        for (int i = 0; i < LEVEL_MAX; ++i)
        {
            Transform root = levelPanel.transform.FindChild("LevelButtons");
            Transform levelButton = root.FindChild(string.Format("Button{0}", i + 1));
            SimpleValueContainer levelValue = levelButton.GetComponent<SimpleValueContainer>();
            levelValue.Value = i + 1;
            Transform spriteTrans = levelButton.FindChild("Sprite");
            GameObject deactiveButton = spriteTrans.FindChild("LevelDeActiveButton").gameObject;
            NGUITools.SetActive(deactiveButton, clearNum < levelValue.Value);
            GameObject activeButton = spriteTrans.FindChild("LevelPlay").FindChild("LevelPlayButton").gameObject;
            NGUITools.SetActive(activeButton, clearNum >= levelValue.Value);

            GameObject openBg = spriteTrans.FindChild("PressBg").gameObject;
            openBg.SetActive(clearNum >= levelValue.Value);

            // The collider is set with the UIButton disabled and then re-enabled, as in Start.
            UIButton levelBt = levelButton.GetComponent<UIButton>();
            levelBt.enabled = false;
            levelBt.collider.enabled = clearNum >= levelValue.Value ? true : false;
            levelBt.enabled = true;

            // Every level button reports to OnLevelButtonClicked, which reads the value set above.
            UIButtonMessage message = levelButton.GetComponent<UIButtonMessage>();
            message.target = gameObject;
            message.functionName = "OnLevelButtonClicked";
        }

        NGUITools.SetActive(playButton, true);
        NGUITools.SetActive(backButton, true);
        NGUITools.SetActive(mainButton, true);


        panelNum = 1;
    }

	/// <summary>
	/// Hides the lock overlays of chapters 2 and 3 and swaps their clear labels for titles. After a
	/// frame, it saves 1 under the InappPerchase key for stageLockIdx and stops the device activity
	/// indicator.
	/// </summary>
	public IEnumerator StageOpen()
	{
		GameObject lock01 = GameObject.Find("StageButton02").transform.FindChild("StageLock").gameObject;
		GameObject lock02 = GameObject.Find("StageButton03").transform.FindChild("StageLock").gameObject;
		NGUITools.SetActive(lock01,false);
		NGUITools.SetActive(lock02,false);

        GameObject prevClearLabel1 = GameObject.Find("StageButton02").transform.FindChild("StageLock_BG").FindChild("Clear_Script").gameObject;
        GameObject titleLabel1 = GameObject.Find("StageButton02").transform.FindChild("StageLock_BG").FindChild("Title_Script").gameObject;
        GameObject prevClearLabel2 = GameObject.Find("StageButton03").transform.FindChild("StageLock_BG").FindChild("Clear_Script").gameObject;
        GameObject titleLabel2 = GameObject.Find("StageButton03").transform.FindChild("StageLock_BG").FindChild("Title_Script").gameObject;
        NGUITools.SetActive(prevClearLabel1, false);
        NGUITools.SetActive(titleLabel1, true);
        NGUITools.SetActive(prevClearLabel2, false);
        NGUITools.SetActive(titleLabel2, true);

        yield return new WaitForEndOfFrame();

		PlayerPrefs.SetInt(string.Format("InappPerchase{0}", GlobalData.Instance.stageLockIdx), 1);
        Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// Sent by a chapter start button; the camera is reset to 0 before the level grid opens.
    /// </summary>
    void OnStageButtonClicked(GameObject sender)
    {
        if (isScrolling)
            return;

        uiCamMove.SetPositionY(0f);

        SimpleValueContainer value = sender.GetComponent<SimpleValueContainer>();
        int stageID = value.Value;

        // Chapter n above 1 opens only when LevelAllClear for n - 1 is 1, e.g. chapter 2 checks
        // LevelAllClear1. A failed check only logs.
        if (stageID != 1)
        {
            int prevClearCheck = PlayerPrefs.GetInt(string.Format("LevelAllClear{0}", stageID - 1), 0);
            if (prevClearCheck == 1)
            {
                ShowLevelElement(sender);
            }
            else
            {
                Debug.Log("PREV STAGE NOT CLEAR");
            }
        }
        else
        {
            ShowLevelElement(sender);
        }
    }

    /// <summary>
    /// Hides the ScreenLock object and destroys the panel held in inappPanel; the No handler below
    /// does the same.
    /// </summary>
    void OnInappYesButtonClick(GameObject sender)
    {
        GameObject trAnchor = GameObject.Find("Anchor");
        GameObject lockGo = trAnchor.transform.FindChild("ScreenLock").gameObject;
        lockGo.SetActive(false);
        Destroy(inappPanel);
        inappPanel = null;
    }

    void OnInappNoButtonClick(GameObject sender)
    {
        GameObject trAnchor = GameObject.Find("Anchor");
        GameObject lockGo = trAnchor.transform.FindChild("ScreenLock").gameObject;
        lockGo.SetActive(false);
        Destroy(inappPanel);
        inappPanel = null;
    }

    /// <summary>
    /// Hides the chapter list, stores the 1-based chapter in StageManager, shows that chapter's
    /// video button and starts building the level grid.
    /// </summary>
    private void ShowLevelElement(GameObject sender)
    {
        NGUITools.SetActive(stagePanel, false);

        SimpleValueContainer value = sender.GetComponent<SimpleValueContainer>();
        int stageID = value.Value;

        StageManager.Instance.stageNum = stageID;
        Debug.Log("STAGE NUM = " + stageID);

        NGUITools.SetActive(videoButtons[stageID - 1], true);
        StartCoroutine(ChapterTitlePadeInOut(stageID));
    }

    /// <summary>
    /// Level from 1 to LEVEL_MAX last picked on the grid, also copied to StageManager.levelNum.
    /// </summary>
    private int selectedLevel = 0;
    /// <summary>
    /// Fills the confirm panel for the clicked level from StageRelic data and saved PlayerPrefs,
    /// arms the play button and sets panelNum to 2.
    /// </summary>
    void OnLevelButtonClicked(GameObject sender)
    {
        // All video buttons are hidden here; OnBackButtonClicked shows the chapter's again.
        for (int i = 0; i < videoButtons.Length; ++i)
        {
            NGUITools.SetActive(videoButtons[i], false);
        }

        SimpleValueContainer value = sender.GetComponent<SimpleValueContainer>();
        selectedLevel = value.Value;
        NGUITools.SetActive(levelPlayConfirm, true);
        NGUITools.SetActive(levelPanel, false);
        TweenAlpha ta = levelPlayConfirm.GetComponent<TweenAlpha>();
        ta.Reset();
        ta.enabled = true;

        int stageID = StageManager.Instance.stageNum;

        Level level = StageRelic.Instance.GetLevel(stageID, selectedLevel);

        Debug.Log("STAGE NUM = " + stageID + "  LEVEL = " + selectedLevel);
        // Relic progress is saved per chapter and level, e.g. chapter 2 level 7 reads
        // STAGE02_LEVEL007, giving 0 when absent.
        int relicCount = PlayerPrefs.GetInt(string.Format("STAGE{0:00}_LEVEL{1:000}", stageID, selectedLevel));

        int relicMax = level.relicMax;

        UISprite levelSprite = levelPlayConfirm.transform.FindChild("Stage").FindChild("LevelNumber").GetComponent<UISprite>();
        levelSprite.spriteName = string.Format("UI_RelicNum{0:00}", selectedLevel);

        Transform trRelics = levelPlayConfirm.transform.FindChild("Relic");
        GameObject num01 = trRelics.FindChild("RelicNum01").gameObject;
        GameObject num02 = trRelics.FindChild("RelicNum02").gameObject;

        UISprite iconSprite = trRelics.transform.FindChild("RelicIcon").GetComponent<UISprite>();
        UISprite xSprite = trRelics.transform.FindChild("X").GetComponent<UISprite>();

        // A level with no relics shows the dimmed icon and X.
        if(level.relicMax == 0)
        {
            iconSprite.spriteName = "Ui_LevelClear_RelicOff";
            xSprite.spriteName = "UI_NumXOff";
        }
        else
        {
            iconSprite.spriteName = "Ui_LevelClear_Relic";
            xSprite.spriteName = "UI_NumX";
        }


        //보스 이미지
        for (int i = 0; i < STAGE_MAX - 1; ++i)
        {
            GameObject bigMon = levelPlayConfirm.transform.FindChild(string.Format("BigMon{0:00}", i + 1)).gameObject;
            NGUITools.SetActive(bigMon, i + 1 == stageID);
        }


        UISprite sprite1 = num01.GetComponent<UISprite>();
        UISprite sprite2 = num02.GetComponent<UISprite>();

        if (relicMax == 0)
        {
            NGUITools.SetActive(num01, false);
            NGUITools.SetActive(num02, false);
        }
        else
        {
            
            NGUITools.SetActive(num02, true);

            // Up to five relics use one sprite named by maximum and count, e.g. 3 and 2 give
            // UI_Num03_02. Above five, the count is split over two sprites: max 8 with 6 found
            // gives UI_Num05_05 and UI_Num03_01.
            if (relicMax <= 5)
            {
                sprite2.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMax, relicCount);
            }
            else
            {
                //5 이상
                int firstFiveCount = relicCount > 5 ? 5 : relicCount;
                int overFiveCount = relicCount > 5 ? relicCount - 5 : 0;
                sprite2.spriteName = string.Format("UI_Num{0:00}_{1:00}", 5, firstFiveCount);
                sprite1.spriteName = string.Format("UI_Num{0:00}_{1:00}", relicMax - 5, overFiveCount);
                sprite1.MakePixelPerfect();
            }

            sprite2.MakePixelPerfect();
            // The first sprite shows only when the split above filled it.
            NGUITools.SetActive(num01, relicMax > 5);
        }

        //한 번에 넘긴 스테이지인가?
        Transform trBad = levelPlayConfirm.transform.FindChild("BadAss");
        UISprite icon1 = trBad.FindChild("BadAssIcon").GetComponent<UISprite>();
        UISprite text1 = trBad.FindChild("BadAssText").GetComponent<UISprite>();
        // A saved 1 marks the level as cleared in one try; an absent key counts as 0.
        int oneTryCheck = PlayerPrefs.GetInt(string.Format("ONETRY_{0}_{1}", stageID, selectedLevel), 0);

        icon1.spriteName = oneTryCheck == 1 ? "Ui_LevelClear_OneTry" : "Ui_LevelClear_OneTryOff";
        text1.spriteName = oneTryCheck == 1 ? "UI_Text_BadAssOn" : "UI_Text_BadAssOff";

        Transform trCaution = levelPlayConfirm.transform.FindChild("Caution");
        UISprite icon2 = trCaution.FindChild("CautionIcon").GetComponent<UISprite>();
        UISprite text2 = trCaution.FindChild("CautionText").GetComponent<UISprite>();

        // Any nonzero bossOnOff shows the boss mode sprites.
        icon2.spriteName = level.bossOnOff != 0 ? "Ui_LevelClear_BossMode" : "Ui_LevelClear_BossModeOff";
        text2.spriteName = level.bossOnOff != 0 ? "UI_Text_CautionOn" : "UI_Text_CautionOff";


        // The chosen level goes to StageManager beside stageNum, and only here does the play
        // button get its collider back.
        StageManager.Instance.levelNum = selectedLevel;
        BoxCollider collider = playButton.GetComponent<BoxCollider>();
        collider.enabled = true;
        
        UIButton button = playButton.GetComponent<UIButton>();
        button.enabled = false;
        button.collider.enabled = true;
        button.enabled = true;


        // The information handler is rebound on each visit to the confirm panel.
        UIButtonMessage message = levelPlayConfirm.transform.FindChild("Information").GetComponent<UIButtonMessage>();
        message.target = gameObject;
        message.functionName = "OnInformationButtonClick";

        panelNum = 2;
    }

    /// <summary>
    /// Opens the info panel, binds its close button to OnInfoCloseButtonClick and replays the slide
    /// tween on its Zero child.
    /// </summary>
    void OnInformationButtonClick()
    {
        NGUITools.SetActive(infoPanel, true);
        Transform trClose = infoPanel.transform.FindChild("CloseButton");
        UIButtonMessage message = trClose.GetComponent<UIButtonMessage>();
        message.target = gameObject;
        message.functionName = "OnInfoCloseButtonClick";

        TweenPosition tp = infoPanel.transform.FindChild("Zero").GetComponent<TweenPosition>();
        tp.Reset();
        tp.enabled = true;
    }

    void OnInfoCloseButtonClick()
    {
        NGUITools.SetActive(infoPanel, false);
    }

    void OnMainButtonClicked()
    {
        Application.LoadLevel("MainScene");
    }

    /// <summary>
    /// Sets OnePlay, removes any saved GET_ITEMS entry and hands the scene change to LoadManager.
    /// </summary>
    void OnPlayButtonClicked()
    {
        GlobalData.Instance.OnePlay = true;
        PlayerPrefs.DeleteKey("GET_ITEMS");
        LoadManager.Instance.PlaySceneChange();         
    }

    /* 
     * 2013. 07.11
     * 스테이지 쉬움 / 어려움 선택 표기 (임시)
     */
    void OnGradeChangeButtonClick()
    {
        NGUITools.SetActive(gradeConfirm, true);
    }

    /// <summary>
    /// Toggles the grade between empty and H, saves it under SAVE_THE_GRADE and updates the two
    /// buttons by the same rule as Start.
    /// </summary>
    void OnGradeChangeYes()
    {
        if (StageManager.Instance.stageGrade == string.Empty)
        {
            StageManager.Instance.stageGrade = "H";
        }
        else
        {
            StageManager.Instance.stageGrade = string.Empty;
        }

        PlayerPrefs.SetString("SAVE_THE_GRADE", StageManager.Instance.stageGrade);

        NGUITools.SetActive(normalButton, StageManager.Instance.stageGrade != string.Empty);
        NGUITools.SetActive(hardButton, StageManager.Instance.stageGrade == string.Empty);

        NGUITools.SetActive(gradeConfirm, false);
    }

    /// <summary>
    /// Takes the index from the sender's name with CutScene and Button removed, e.g.
    /// CutScene1Button gives 1, and opens the entry at that index; 0 to 2 are in range.
    /// </summary>
    void OnPrologueSceneButtonClick(GameObject sender)
    {
        string[] urlStrings = 
        {
            "https://www.youtube.com/watch?v=GXSEiBfFqyk",
            "https://www.youtube.com/watch?v=qGE5gQiP83c",
            "https://www.youtube.com/watch?v=Sr-S7O_Vc-E"
        };

        int id = 0;
        string objName = sender.name;
        objName = objName.Replace("CutScene", string.Empty);
        objName = objName.Replace("Button", string.Empty);
        id = System.Convert.ToInt32(objName);

        Application.OpenURL(urlStrings[id]);
    }

    /// <summary>
    /// Closes the confirm panel and leaves the grade as it was.
    /// </summary>
    void OnGradeChangeNo()
    {
        NGUITools.SetActive(gradeConfirm, false);
    }
}
