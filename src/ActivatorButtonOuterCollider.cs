/*
 * Forwards Cord entries and exits on this wider trigger to the parent ActivatorButton, where an
 * exit clears the whole count.
 */
using UnityEngine;

public class ActivatorButtonOuterCollider : MonoBehaviour
{
	ActivatorButton button;

	void Start()
	{
		button = transform.parent.GetComponent<ActivatorButton>();
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Cord"))
		{
			button.OuterColliderChanged(true);
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.CompareTag("Cord"))
		{
			button.OuterColliderChanged(false);
		}
	}
}
