/*
 * Forwards a ShowHat call to the Popup_CustomizationUnlocked on the parent, which is found once in
 * Start.
 */
using UnityEngine;

public class CustomizationUnlockedShowHat : MonoBehaviour {

	Popup_CustomizationUnlocked customizationUnlocked;
	
	void Start () {
	
		customizationUnlocked = transform.parent.GetComponent<Popup_CustomizationUnlocked>();
		
	}
	
	public void ShowHat()
	{
		customizationUnlocked.ShowHat();
	}
	
}
