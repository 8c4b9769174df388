/*
 * Forwards a banner-shown notice to the game service manager singleton.
 */
using UnityEngine;

public class AchievementShown : MonoBehaviour {

	public void AchievementDisplayed() {
		GameServiceManager.Instance.BannerShown ();
	}
}
