/*
 * Loads PrologueScene as soon as the scene starts; VideoEnd unsubscribes from the video-complete
 * event, then loads the same scene.
 */
using UnityEngine;

public class LogoController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Application.LoadLevel("PrologueScene");
	}
	
	void VideoEnd()
	{
		WRPAndroidVideoPlayerBinding.onVideoPlaybackCompleteEvent -= VideoEnd;
		Application.LoadLevel("PrologueScene");
	}
	
}
