/*
 * Lets other code switch off this object's circle collider and report it to
 * CordManager.RemoveMovingPoints, or switch it back on.
 */
using UnityEngine;

public class RemoveableCollider : MonoBehaviour 
{
	private CordManager cordManager;
	private CircleCollider2D removeableCollider;

	void Start () 
	{
		removeableCollider = GetComponent<CircleCollider2D> ();
		GameObject cordObject = GameObject.Find ("_CordManager");
		if (cordObject) {	
			cordManager = cordObject.GetComponent<CordManager> ();
		}
	}

	public void DisableCollider (bool forceBackTongue)
	{
		// The enabled check makes a repeated disable do nothing, so CordManager is told once per
		// disable; enabling does not notify it.
		if (removeableCollider.enabled) {
			removeableCollider.enabled = false;
			if (cordManager) {
				cordManager.RemoveMovingPoints (removeableCollider, forceBackTongue);
			}
		}
	}

	public void EnableCollider ()
	{
		removeableCollider.enabled = true;
	}
}
