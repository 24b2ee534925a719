/*
 * Starts the Heyzap ad SDK once and keeps its object across scenes. A video ad is fetched at start
 * so that the static ShowVideo can play it later.
 */
using UnityEngine;
using Heyzap;

public class HeyzapController : MonoBehaviour
{
    public static HeyzapController instance;

	// Use this for initialization
	void Start ()
    {
        instance = this;

        DontDestroyOnLoad(gameObject);

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZVideoAd.Fetch();
	}

    public static void ShowVideo()
    {
        Debug.Log("Heyzap show Video");
        HZVideoAd.Show();
    }
}
