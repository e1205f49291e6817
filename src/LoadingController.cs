/*
 * Shows one randomly chosen background and tip, counts a percentage label up to 100, then loads
 * the scene named in LoadManager.Instance.SceneName.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour {

	public GameObject[] loadingBg;
	public GameObject[] loadingTip;
	public float loadingCnt = 3f;
	
	// Use this for initialization
	void Start () {
		// Stopping by name before starting keeps only one Go coroutine running.
		StopCoroutine("Go");
		StartCoroutine("Go");
	}
	
	IEnumerator Go()
	{
		// Random.Range with ints excludes its maximum, so the index falls in 0 to Length-1; an
		// empty array leaves every entry inactive.
		int bgIdx = Random.Range(0,loadingBg.Length);
		for(int i=0; i<loadingBg.Length; ++i)
		{
			NGUITools.SetActive(loadingBg[i], i == bgIdx);
		}
		
		int tipIdx = Random.Range(0,loadingTip.Length);
		for(int i=0; i<loadingTip.Length; ++i)
		{
			NGUITools.SetActive(loadingTip[i], i == tipIdx);
		}
		
		yield return StartCoroutine(LoadingCount());
		Application.LoadLevel(LoadManager.Instance.SceneName);
	}

	IEnumerator LoadingCount()
	{
		UILabel loadingLabel = GameObject.Find("LoadingFont").GetComponent<UILabel>();
		float count = 0;
		int percent = 0;
		// Percent stops at 100. With loadingCnt 3, it reaches 100 at 300 frames. Any
		// non-positive loadingCnt means the loop never ends.
		while(percent != 100)
		{
			yield return new WaitForEndOfFrame();
			count += 1f;
			percent = Mathf.Min((int)(count / loadingCnt), 100);
			// The 00 format pads to two digits, so 5 shows as "05" and 100 as "100".
			loadingLabel.text = string.Format("Loading... {0:00}%",percent);
		}
		yield return new WaitForEndOfFrame();
	}
}
