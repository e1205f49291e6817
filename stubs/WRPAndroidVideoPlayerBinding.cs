// Stand-in for the Android video player binding: its events and skip button exist so that the
// scripts build; no video is played here, so the events never fire.
using System;

public class WRPAndroidVideoPlayerBinding
{
	public static event Action onVideoPlaybackCompleteEvent;
	public static event Action onVideoEndBySkipEvent;
	public static readonly WRPAndroidVideoPlayerBinding instance = new WRPAndroidVideoPlayerBinding();

	public void removeSkipButton() {}
}
