/*
 * Hands this object back to the pool manager, optionally resetting its parent.
 */
using UnityEngine;

public class ResetToPool : MonoBehaviour
{
    public bool resetParent = false;

    public void ResetGameobjectToPool()
    {
        PoolManager.Instance.DeactivateFromPool(gameObject, resetParent);
    }
}
