/*
 * Keeps reusable GameObjects in named pools, each a list of prefab entries found by ItemType and
 * prefab name, so callers can show and hide instances instead of creating and destroying them.
 * Awake sets the static Instance and creates each entry's preloadAmount copies under a child root
 * made for its pool. The first LateUpdate then hides them all through ResetAll. ActivateFromPool
 * hands out the first inactive instance of a matching entry, calling ExtendPool to add one when
 * none is free, while DeactivateFromPool and the reset methods hide instances and move them back
 * under a pool root. An instance counts as free only by its activeSelf flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last PoolManager that woke; other classes reach the pools through it.
    /// </summary>
    public static PoolManager Instance { get; private set; }
	/// <summary>
	/// Stays false until the first LateUpdate has run ResetAll, so that reset happens once.
	/// </summary>
	private bool initialized;
	
	/// <summary>
	/// Filled in the Inspector. Lookups scan it in order, so if two pools share an ItemType and a
	/// prefab name, the earlier pool wins.
	/// </summary>
	public List<pool> pools = new List<pool>();
	
	void Awake()
	{
		Instance = this;
        SetupPools();
	}
	
	void LateUpdate()
	{
        //ugly but works
        if (!initialized)
        {
            // Instances created in SetupPools are left active there, so they stay visible until
            // this call hides them and puts them back under their roots.
            ResetAll();
            initialized = true;
        }
	}
	
	public enum ItemType
	{
		MovingTransform,
		SolutionObject,
        Effect
	}
	
	
	[System.Serializable]
	public class pool
	{
        public string poolName;
        public ItemType type;
        public List<objects> prefabs;

        [HideInInspector]
        public Transform root;

        [System.Serializable]
        public class objects
        {
            public string name;
            public GameObject prefab;            
            /// <summary>
            /// With 3, three instances exist before any request, and a fourth request while all
            /// three are active grows the entry to 4 through ExtendPool.
            /// </summary>
            public int preloadAmount;
            [HideInInspector]
            public List<GameObject> inPool;
        }
	}

    private void SetupPools()
    {
        for (int i = 0; i < pools.Count; i++)
        {
            GameObject poolRoot = new GameObject();
            poolRoot.transform.parent = gameObject.transform;
            poolRoot.name = pools[i].poolName;

            pools[i].root = poolRoot.transform;

            for (int r = 0; r < pools[i].prefabs.Count; r++)
            {
                for (int n = 0; n < pools[i].prefabs[r].preloadAmount; n++)
                {
                    // Instantiate leaves the copy active, which is why the first LateUpdate resets
                    // all pools.
                    GameObject newobj = Object.Instantiate(pools[i].prefabs[r].prefab);
                    newobj.transform.parent = pools[i].root;
                    pools[i].prefabs[r].inPool.Add(newobj);
                }
            }
        }
    }

    /// <summary>
    /// Adds one inactive instance to the first entry matching both type and name and returns it;
    /// when nothing matches it logs and returns null, leaving the pools unchanged.
    /// </summary>
    private GameObject ExtendPool(ItemType type, string prefabName)
	{
		for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
			{
				for (int r = 0; r < pools[i].prefabs.Count; r++)
				{
					if (prefabName == pools[i].prefabs[r].name)
					{						
                        GameObject newobj = Instantiate(pools[i].prefabs[r].prefab);
                        newobj.transform.parent = pools[i].root;
						newobj.gameObject.SetActive(false);
						pools[i].prefabs[r].inPool.Add(newobj);
						
						return (newobj);
					}
				}
			}
		}		
		Debug.Log("PoolManager: ERROR: Extend Pool failed, wrong prefabName or type?: " + prefabName);		
		return null;
	}
	
	/// <summary>
	/// Returns the first instance whose activeSelf is false, activated at once. Position is set
	/// after any reparenting and is a world position, so the new parent does not shift it. A null
	/// parent leaves the instance under whatever parent it last had.
	/// </summary>
	public GameObject ActivateFromPool(ItemType type, string prefabName, Transform parent, Vector3 position)
	{
        for (int i = 0; i < pools.Count; i++)
		{
            if (type == pools[i].type)
			{
				for (int r = 0; r < pools[i].prefabs.Count; r++)
				{
					if (prefabName == pools[i].prefabs[r].name)
					{
						for (int n = 0; n < pools[i].prefabs[r].inPool.Count; n++)
						{
							if (!pools[i].prefabs[r].inPool[n].gameObject.activeSelf)
							{
                                if (parent != null)
                                {
                                    pools[i].prefabs[r].inPool[n].transform.parent = parent;
                                }
                                pools[i].prefabs[r].inPool[n].transform.position = position;
								pools[i].prefabs[r].inPool[n].gameObject.SetActive(true);
								return (pools[i].prefabs[r].inPool[n].gameObject);
							}
						}
					}
				}
			}
		}
		
		// Reached when no inactive instance exists or no entry matches; in the second case
		// ExtendPool fails too and null comes back after two log lines.
		GameObject newobj = ExtendPool(type, prefabName);
		
		if (newobj != null)
		{
			if (parent != null)
			{
				newobj.transform.parent = parent;
			}
			
			newobj.transform.position = position;
			
			newobj.gameObject.SetActive(true);
			return (newobj);
		}
		else
		{
			Debug.Log("ERROR: Extend Pool failed, wrong prefabName: " + prefabName);	
		}
		
		return null;
	}
	
	/// <summary>
	/// With resetParent false the item is just hidden and keeps its parent. With true it is
	/// searched for in every pool and moved under the owning pool's root before hiding; an item
	/// found in no pool is left active and untouched.
	/// </summary>
	public void DeactivateFromPool(GameObject item, bool resetParent)
	{
		if (item == null)
		{
			return;	
		}
		
	
		if (resetParent)
		{
            for (int i = 0; i < pools.Count; i++)
            {
                for (int r = 0; r < pools[i].prefabs.Count; r++)
				{
					for (int n = 0; n < pools[i].prefabs[r].inPool.Count; n++)
					{
						if (pools[i].prefabs[r].inPool[n].gameObject == item)
						{
                            item.transform.parent = pools[i].root;
							item.SetActive(false);
							return;
						}
					}
				}
            }		
		}
		else
		{
			item.SetActive(false);
		}
	}
	
	/// <summary>
	/// As the two-argument overload, but when the item is found its rotation is also set to
	/// origRotation before hiding; with resetParent false the rotation stays as it is.
	/// </summary>
	public void DeactivateFromPool(GameObject item, bool resetParent, Quaternion origRotation)
	{
		if (item == null)
		{
			return;	
		}
		
	
		if (resetParent)
		{
            for (int i = 0; i < pools.Count; i++)
            {
                for (int r = 0; r < pools[i].prefabs.Count; r++)
				{
					for (int n = 0; n < pools[i].prefabs[r].inPool.Count; n++)
					{
						if (pools[i].prefabs[r].inPool[n].gameObject == item)
						{
                            item.transform.parent = pools[i].root;
							item.transform.rotation = origRotation;
							item.SetActive(false);
							return;
						}
					}
				}
            }	
		}
		else
		{
			item.SetActive(false);
		}
	}

    /// <summary>
    /// Hides and reparents every instance, active or not, in pools of the given type; other pools
    /// are not touched.
    /// </summary>
    public void ResetPool(ItemType type)
    {
        for (int i = 0; i < pools.Count; i++)
        {
            if (type == pools[i].type)
            {
                for (int r = 0; r < pools[i].prefabs.Count; r++)
                {
                    for (int n = 0; n < pools[i].prefabs[r].inPool.Count; n++)
                    {
                        pools[i].prefabs[r].inPool[n].gameObject.SetActive(false);
                        pools[i].prefabs[r].inPool[n].transform.parent = pools[i].root;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Same as ResetPool but over all pools regardless of type.
	/// </summary>
	public void ResetAll()
	{		
        for (int i = 0; i < pools.Count; i++)
        {
            for (int r = 0; r < pools[i].prefabs.Count; r++)
            {
                for (int n = 0; n < pools[i].prefabs[r].inPool.Count; n++)
                {
                    pools[i].prefabs[r].inPool[n].gameObject.SetActive(false);
                    pools[i].prefabs[r].inPool[n].transform.parent = pools[i].root;
                }
            }
        }

        Debug.Log("PoolManager: All Pools Reset");
	}	
}
