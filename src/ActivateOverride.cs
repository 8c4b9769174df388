/*
 * Relays activate and deactivate calls to the target as SendMessage names, swapping the two when
 * invert is set.
 */
using UnityEngine;

public class ActivateOverride : MonoBehaviour
{
	public Transform target;
	public bool invert;

	public void SendActivate()
	{
		if (!invert)
		{
			target.SendMessage("Activate");
		}
		else
		{
			target.SendMessage("Deactivate");
		}
	}

	public void SendDeactivate()
	{
		if (!invert)
		{
			target.SendMessage("Deactivate");
		}
		else
		{
			target.SendMessage("Activate");
		}
	}
}
