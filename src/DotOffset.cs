// Centres the page dots, laid out in a row by their UIGrid, on this object.
using UnityEngine;

public class DotOffset : MonoBehaviour
{
    //Call after the grid's Reposition()
    public void SetOffsets()
    {
        float min = float.MaxValue;
        float max = float.MinValue;
        foreach (Transform dot in transform)
        {
            if (dot.gameObject.activeSelf)
            {
                min = Mathf.Min(min, dot.localPosition.x);
                max = Mathf.Max(max, dot.localPosition.x);
            }
        }
        if (min > max)
            return;

        float offset = (min + max) * 0.5f;
        foreach (Transform dot in transform)
        {
            dot.localPosition -= new Vector3(offset, 0f, 0f);
        }
    }
}
