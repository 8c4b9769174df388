/*
 * Reports to the parent FirstTutorial, passing its own box collider, whenever an object tagged
 * Handle enters this trigger.
 */
using UnityEngine;

public class FirstTutorialTrigger : MonoBehaviour 
{
	FirstTutorial tutorial;
	BoxCollider2D boxCollider;

	void Start () 
	{
		boxCollider = GetComponent<BoxCollider2D>();
		tutorial = transform.parent.GetComponent<FirstTutorial>();
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		if (col.CompareTag ("Handle") ) {
			tutorial.TriggerEntered (boxCollider);
		}
	}
}
