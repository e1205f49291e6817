/*
 * At start, routes the scene's SkipButton clicks here, and each click deactivates disableObj.
 */
using UnityEngine;

public class SkipController : MonoBehaviour 
{

    public GameObject disableObj;
	void Start () 
	{
        UIButtonMessage button = GameObject.Find("SkipButton").GetComponent<UIButtonMessage>();
        button.target = this.gameObject;
        button.functionName = "OnSkipButtonClick";
    }

    void OnSkipButtonClick()
    {
        NGUITools.SetActive(disableObj, false);
    }
}
