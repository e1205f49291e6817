/*
 * Starts a level by loading the collected item count from PlayerPrefs GET_ITEMS, which defaults to
 * 0, and setting gameStart, which HUDController needs before it will pause.
 */
using UnityEngine;



public class LevelController : MonoBehaviour {
	
	public GameObject[] target;
	public int[] getItemMax = null;
	
	// Use this for initialization
	void Start () 
	{
		GlobalData.Instance.curGetItem = PlayerPrefs.GetInt( "GET_ITEMS" );
		GlobalData.Instance.gameStart = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void NextCircuit()
	{
		
	}
	
	void OnPauseButtonClicked()
	{
		
	}
	
	void OnRestartButtonClicked()
	{
		
	}
	
	void OnBackButtonClicked()
	{
		
	}
	
	void OnMainButtonClicked()
	{
		
	}
	
}
