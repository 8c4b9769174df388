/*
 * Relays animation event calls from this child object to the Character component on its parent.
 */
using UnityEngine;

public class CharacterAnimatorEvents : MonoBehaviour {
	

	Character character;

	void Start () {
	
		character = this.transform.parent.GetComponent<Character>();
	
	}
	
	public void SendEvent(string eventID) {
		
		character.AnimationEvent(eventID);
		
	}
	
}
