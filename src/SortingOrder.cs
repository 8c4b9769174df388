/*
 * Sets the sorting layer and order in Awake on the first renderer kind found, checked in the order
 * mesh, line, particle system, skinned mesh. Only that one is set, even if the object has several.
 */
using UnityEngine;

public class SortingOrder : MonoBehaviour
{
    public string sortLayer;
    public int sortOrder;

    private SkinnedMeshRenderer skinnedMeshRenderer;
    private MeshRenderer meshRenderer;
    private LineRenderer lineRenderer;
    private ParticleSystem particleRenderer;

    void Awake()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        meshRenderer = GetComponent<MeshRenderer>();
        lineRenderer = GetComponent<LineRenderer>();
        particleRenderer = GetComponent<ParticleSystem>();

        if (meshRenderer != null)
        {
            meshRenderer.sortingLayerName = sortLayer;
            meshRenderer.sortingOrder = sortOrder;
        }
        else if (lineRenderer != null)
        {
            lineRenderer.sortingLayerName = sortLayer;
            lineRenderer.sortingOrder = sortOrder;
        }
        else if (particleRenderer != null)
        {
            // ParticleSystem has no sorting properties of its own, so its Renderer component is
            // used.
            particleRenderer.GetComponent<Renderer>().sortingLayerName = sortLayer;
            particleRenderer.GetComponent<Renderer>().sortingOrder = sortOrder;
        }
        else if (skinnedMeshRenderer != null)
        {
            skinnedMeshRenderer.sortingLayerName = sortLayer;
            skinnedMeshRenderer.sortingOrder = sortOrder;
        }
    }
}
