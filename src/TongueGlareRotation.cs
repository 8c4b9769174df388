/*
 * Each frame, maps the target's z rotation from 0 to 360 onto a 0 to 1 vertical texture offset on
 * the shared material.
 */
using UnityEngine;

public class TongueGlareRotation : MonoBehaviour
{
    public Transform target;
    public float angle;
    private Material tongueGlare;

    void Start()
    {
        tongueGlare = GetComponent<Renderer>().sharedMaterial;
    }

    void Update()
    {
        angle = target.transform.eulerAngles.z;
        float percentage = Mathf.InverseLerp(0f, 360f, angle);
        tongueGlare.SetTextureOffset("_MainTex", new Vector2(0, percentage));
    }
}
