// Stand-in for the Heyzap ads SDK: starting it and fetching and showing a video ad are printed.
namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options)
		{
			UnityEngine.Debug.Log("Heyzap: Start " + publisherId);
		}
	}

	public static class HZVideoAd
	{
		public static void Fetch()
		{
			UnityEngine.Debug.Log("Heyzap: video fetched");
		}

		public static void Show()
		{
			UnityEngine.Debug.Log("Heyzap: video shown");
		}
	}
}
