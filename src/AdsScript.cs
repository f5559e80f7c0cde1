/*
 * Records the remove-ads setting; the value 1 also hides the ad that has Synchronizer's adMobId.
 */
using UnityEngine;

public class AdsScript : MonoBehaviour {

	public void refresh(int removeAds)
	{
		StaticVar.removeAds = removeAds;
		if(removeAds == 1)
			UM_AdManager.instance.HideAd(Synchronizer.Instance.adMobId);
	}
}
