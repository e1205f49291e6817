/*
 * Loads the main scene at Start. When raised by the Android player's completion or skip event,
 * VideoEnd unsubscribes both events and removes the skip button before loading.
 */
using UnityEngine;

public class PrologueController : MonoBehaviour 
{
	public Vector2 skipBtPos = Vector2.zero;
	void Start () 
	{
        Application.LoadLevel("MainScene");
    }

	void VideoEnd()
	{
		WRPAndroidVideoPlayerBinding.onVideoPlaybackCompleteEvent -= VideoEnd;
		WRPAndroidVideoPlayerBinding.onVideoEndBySkipEvent -= VideoEnd;
		WRPAndroidVideoPlayerBinding.instance.removeSkipButton();

        Application.LoadLevel("MainScene");

    }
}
