// Stand-in for the Unity Ads plug-in: rewarded video ads. Once initialised an ad is ready, and
// showing it reports Finished, as for a user who watched the whole video.
namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public System.Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool initialized;

		public static bool isSupported => true;

		public static bool allowPrecache;

		public static void Initialize (string gameId)
		{
			Debug.Log ("[Advertisement] initialize " + gameId);
			initialized = true;
		}

		public static bool isReady ()
		{
			return initialized;
		}

		public static void Show (string zoneId, ShowOptions options)
		{
			ShowResult result = initialized ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log ("[Advertisement] show video " + (zoneId ?? "(default zone)") + ", pause " + (options != null && options.pause) + ": " + result);
			if (options != null && options.resultCallback != null) options.resultCallback (result);
		}

		public static void ResetForTests ()
		{
			initialized = false;
		}
	}
}
