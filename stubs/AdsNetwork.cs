// Stand-in for the ad network's interstitial (no ad SDK here): it logs and counts the ads shown.
using UnityEngine;

public class AdsNetwork : MonoBehaviour
{
	public int adsShown;

	public void callShowAd()
	{
		adsShown++;
		Debug.Log("Ad shown");
	}
}
