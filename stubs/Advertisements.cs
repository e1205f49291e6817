// Stand-in for Unity's ad service (UnityEngine.Advertisements): every zone is ready, and showing
// one prints its zone and reports it watched to the caller's callback. No ad is fetched.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady(string zoneId) { return true; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Player.Log("Advertisement: " + zoneId);
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
