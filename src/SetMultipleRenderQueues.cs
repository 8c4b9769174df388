/*
 * Gives each material on the renderer its own render queue from sortOrders, matched by index.
 * sortOrders needs at least one entry per material.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetMultipleRenderQueues : MonoBehaviour
{
    public List<int> sortOrders;

    void Start()
    {
        Sort();
    }

    public void Sort()
    {
        Material[] mats = GetComponent<Renderer>().materials;
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].renderQueue = sortOrders[i];
        }
    }
}
