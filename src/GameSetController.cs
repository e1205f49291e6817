/*
 * Reparents the background and wall particle objects to the main camera once, on the first Update
 * after level loading ends, so they move with it.
 */
using UnityEngine;

public class GameSetController : MonoBehaviour {

	private Transform Background;
	private Transform WallParticle;

	private bool IsInit;

	public string stageName;

	void Awake(){
		Background = GameObject.Find("BackGround").transform;
		WallParticle = GameObject.Find("WallParticle").transform;

		IsInit = true;
	}

	void Update(){
		Init();
	}

	void Init(){
		if(Application.isLoadingLevel) return;

		if(IsInit){
			Transform camTransform = GameObject.Find("Main Camera").transform;
			Background.parent = camTransform;
			WallParticle.parent = camTransform;

			IsInit = false;
		}
	}
}
