/*
 * Builds a flat ribbon mesh along a polyline, rounds each corner into an arc, and tapers the width
 * from startWidth to endWidth. Callers fill the point list with ClearVertices and SetVertices and
 * then call Rebuild. Rebuild rounds the corners, offsets each point sideways into a pair of edge
 * vertices, and writes two triangles per segment into a mesh that is allocated once in Awake.
 * Because the topology never changes, unused triangles are collapsed to the origin. Optional
 * StartCap and EndCap children are placed on the first and last input points and turned along the
 * path.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class RoundedCurveRenderer : MonoBehaviour
{
    /// <summary>
    /// Tolerance for treating a vector as zero, or two vectors as cancelling each other out.
    /// </summary>
    private const float epsilon = 0.0001f;

    /// <summary>
    /// Capacity in points. It limits each SetVertices call and, with the arc points that rounding
    /// can add at each corner, sizes every buffer in Awake, so it must be positive.
    /// </summary>
    [SerializeField]
    private int maxVertices;

    /// <summary>
    /// Two edge vertices per path point, at 2i and 2i+1, one on each side of the path.
    /// </summary>
    private Vector3[] baseVertices;
    private Vector3[] meshVertices;
    private Color[] colors;
    private int[] meshTriangles;
    private Vector2[] meshUV;

    public float startWidth = 0.1f;
    public float endWidth = 1f;
    public float radius = 1f;
    /// <summary>
    /// Target degrees per arc step when a corner is rounded; a smaller value gives more arc points.
    /// </summary>
    public float roundedAngle = 15f;
    public Vector3 normal = Vector3.up;
    /// <summary>
    /// When true, a corner's arc uses at most half of the shorter adjacent segment, which leaves
    /// room for the neighbouring corner. When false, it can use the whole shorter segment.
    /// </summary>
    public bool useMaxRadius = true;
    public bool fadeFirstSegment = false;

    /// <summary>
    /// Fully transparent white, applied to the start edge of the first segment when fading is on.
    /// </summary>
    private Color fadeColor = new Color(1f, 1f, 1f, 0f);
    private Color regularColor = new Color(1f, 1f, 1f, 1f);

    private Transform startCap;
    private Transform endCap;
    private Transform parentObject;

    private List<Vector3> vertices;
    private List<Vector3> roundedVertices;

    private MeshFilter meshFilter;
    private Mesh mesh;

    private void Awake()
    {
        transform.localRotation = Quaternion.identity;
        parentObject = transform.parent;

        if (maxVertices <= 0)
        {
            throw new UnityException("Max vertices must be more than 0");
        }

        vertices = new List<Vector3>(maxVertices);
        roundedVertices = new List<Vector3>(maxVertices);
        // Rounding turns each inner point into an arc of up to 180 / roundedAngle steps, each adding
        // a point. For maxVertices 10 and roundedAngle 15 that is 10 + 8*12 = 106 rounded points.
        int roundedCapacity = maxVertices + Mathf.Max(maxVertices - 2, 0) * (int)(180f / roundedAngle + 0.5f);
        baseVertices = new Vector3[roundedCapacity * 2];

        // Each of the roundedCapacity-1 segments is a quad of two triangles, so it needs six indices.
        // For 106 rounded points that is 105*6 = 630.
        meshTriangles = new int[(roundedCapacity - 1) * 2 * 3];
        // The UV, vertex and color arrays hold three times as many entries as there are indices.
        // BuildMesh fills the first six per segment and zeroes the rest.
        meshUV = new Vector2[meshTriangles.Length * 3];
        meshVertices = new Vector3[meshTriangles.Length * 3];
        colors = new Color[meshVertices.Length];

        // Indices are sequential because every triangle has its own three vertices and shares
        // none.
        for (int i = 0; i < meshTriangles.Length; i++)
        {
            meshTriangles[i] = i;
        }

        int index = 0;
        int uvindex = 0;

        // The six UVs per segment follow the vertex order BuildMesh writes: bottom-left,
        // bottom-right, top-left, then top-left, bottom-right, top-right.
        for (int i = 0; i < roundedCapacity - 1; i++)
        {
            Vector2 bluv = new Vector2(0f, 0f);
            Vector2 bruv = new Vector2(1f, 0f);
            Vector2 tluv = new Vector2(0f, 1f);
            Vector2 truv = new Vector2(1f, 1f);

            // On a tapering ribbon the first segment's bottom U values move in from the edges.
            // With widths 0.1 and 1, uvX is (1-0.9)*0.55 = 0.055 and uvX2 is 0.945.
            if (i == 0 && startWidth != endWidth)
            {
                float uvX = (1f - (endWidth - startWidth)) * 0.55f;
                float uvX2 = 1f - uvX;

                bluv = new Vector2(uvX, 0f);
                bruv = new Vector2(uvX2, 0f);
            }


            meshUV[uvindex++] = bluv;
            meshUV[uvindex++] = bruv;
            meshUV[uvindex++] = tluv;
            meshUV[uvindex++] = tluv;
            meshUV[uvindex++] = bruv;
            meshUV[uvindex++] = truv;
        }

        meshFilter = GetComponent<MeshFilter>();
        mesh = new Mesh();
        // Placeholder bounds; BuildMesh recalculates them from the real vertices.
        mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
        mesh.vertices = meshVertices;
        mesh.uv = meshUV;
        mesh.triangles = meshTriangles;


        meshFilter.mesh = mesh;
    }

    private void OnEnable()
    {
        // The caps are looked up by name on every enable; Rebuild skips any cap that is missing.
        startCap = transform.Find("StartCap");
        endCap = transform.Find("EndCap");
    }

    /// <summary>
    /// Appends without clearing, so ClearVertices comes first when a path is replaced. The total
    /// can exceed maxVertices across several calls, and Rebuild then refuses to build.
    /// </summary>
    public void SetVertices(List<Vector3> vertexList)
    {
        for (int i = 0; i < maxVertices && i < vertexList.Count; i++)
        {
            vertices.Add(vertexList[i]);
        }
    }

    public void ClearVertices()
    {
        vertices.Clear();
    }

    public void Rebuild()
    {
        if (vertices.Count > maxVertices)
        {
            Debug.LogError("Reached max verticies");
            return;
        }

        // With fewer than two points, a non-positive end width or a zero normal there is no ribbon
        // to draw. Every vertex is collapsed to the origin, which hides the mesh and keeps its
        // topology.
        if (vertices == null || vertices.Count < 2 || endWidth <= 0f || normal == Vector3.zero)
        {
            for (int i = 0; i < meshVertices.Length; i++)
            {
                meshVertices[i] = Vector3.zero;
            }
            mesh.vertices = meshVertices;
            return;
        }

        Vector3 normalizedNormal = normal.normalized;

        List<Vector3> rounded = GetRoundedVertices();

        // The start pair uses the reversed first direction, so this side vector is the negation of
        // the forward one. Half the width goes on each side.
        Vector3 beforeVertex = rounded[0] - rounded[1];
        Vector3 sideBefore = Vector3.Cross(beforeVertex, normalizedNormal).normalized;

        baseVertices[0] = rounded[0] + sideBefore * startWidth * 0.5f;
        baseVertices[1] = rounded[0] - sideBefore * startWidth * 0.5f;

        beforeVertex = rounded[1] - rounded[0];
        beforeVertex.Normalize();
        sideBefore = Vector3.Cross(beforeVertex, normalizedNormal).normalized;

        // Working normal for the side cross products; it is flipped below when the path doubles
        // back.
        Vector3 normalBefore = normalizedNormal;

        float length = GetTotalLength(rounded);
        float pathLength = 0f;
        for (int i = 1; i < rounded.Count - 1; i++)
        {
            Vector3 vertex = rounded[i + 1] - rounded[i];
            vertex.Normalize();

            //Cross product to get side vector
            Vector3 side = Vector3.Cross(vertex, normalBefore).normalized;

            //Is straight, make normal height with local normals (sideBefore)
            if (side == Vector3.zero || (side + sideBefore).magnitude < epsilon)
            {
                // If the new side vector is zero or exactly opposite the previous one, the
                // previous side is kept and the working normal is flipped. This stops the ribbon
                // from switching sides at this point.
                side = sideBefore;
                normalBefore *= -1f;
            }

            //Sample t based on path length

            pathLength += Vector2.Distance(rounded[i - 1], rounded[i]);
            // Width follows the fraction of 2D path length reached at this point, with z ignored.
            // Half way along, with widths 0.1 and 1, the width is 0.55.
            float currentPercentage = pathLength / length;
            float width = Mathf.Lerp(startWidth, endWidth, currentPercentage);

            Vector3 average = (sideBefore + side).normalized;
            // Dividing by the sine of the angle between the incoming direction and the bisected
            // side widens the offset at bends, so the strip keeps its width through the miter. On
            // a straight run the angle is 90 degrees and height equals width.
            float height = width / Mathf.Sin(Vector3.Angle(beforeVertex, average) * Mathf.PI / 180f);

            baseVertices[2 * i] = rounded[i] - average * height * 0.5f;
            baseVertices[2 * i + 1] = rounded[i] + average * height * 0.5f;

            beforeVertex = vertex;
            sideBefore = side;
        }

        // The last pair uses endWidth and the last side vector.
        if (rounded.Count > 0 && baseVertices.Length > (rounded.Count - 1) * 2)
        {
            baseVertices[2 * (rounded.Count - 1)] = rounded[rounded.Count - 1] - sideBefore * endWidth * 0.5f;
            baseVertices[2 * (rounded.Count - 1) + 1] = rounded[rounded.Count - 1] + sideBefore * endWidth * 0.5f;

            // rounded.Count points give rounded.Count-1 segments.
            BuildMesh(mesh, (rounded.Count - 1));


            // Cap directions come from the first two and last two input points, not the rounded
            // ones, flattened to z 0.
            Vector3 parentPos = Vector3.zero;
            if (parentObject)
            {
                parentPos = transform.parent.position;
            }
            if (startCap)
            {
                startCap.localPosition = vertices[0];

                Vector3 first2 = vertices[0] + parentPos;
                Vector3 second2 = vertices[1] + parentPos;

                first2.z = 0;
                second2.z = 0;

                startCap.localPosition = vertices[0];
                Vector3 up = (first2 - second2).normalized;
                // The start cap's up axis points from the second point toward the first, away from
                // the path.
                startCap.up = up;
            }
            if (endCap)
            {
                Vector3 last2 = vertices[vertices.Count - 1] + parentPos;
                Vector3 lastbefore2 = vertices[vertices.Count - 2] + parentPos;

                last2.z = 0;
                lastbefore2.z = 0;

                endCap.localPosition = vertices[vertices.Count - 1];
                // The end cap's up axis points from the last point back toward the one before it.
                Vector3 up = (lastbefore2 - last2).normalized;
                endCap.up = up;
            }
        }
    }

    /// <summary>
    /// Copies each segment's four edge vertices into two triangles, in the order the UVs from Awake
    /// expect. It then zeroes every remaining vertex, so leftover triangles from a longer earlier
    /// path have zero area.
    /// </summary>
    private void BuildMesh(Mesh mesh, int segmentCount)
    {
        int meshVertexIndex = 0;
        for (int i = 0; i < segmentCount; i++)
        {
            meshVertices[meshVertexIndex++] = baseVertices[i * 2];
            meshVertices[meshVertexIndex++] = baseVertices[i * 2 + 1];
            meshVertices[meshVertexIndex++] = baseVertices[i * 2 + 2];
            meshVertices[meshVertexIndex++] = baseVertices[i * 2 + 2];
            meshVertices[meshVertexIndex++] = baseVertices[i * 2 + 1];
            meshVertices[meshVertexIndex++] = baseVertices[i * 2 + 3];
        }

        for (int i = meshVertexIndex; i < meshVertices.Length; i++)
        {
            meshVertices[i] = Vector3.zero;
        }
        mesh.vertices = meshVertices;

        //Fade first line segment
        if (fadeFirstSegment)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                // Entries 0, 1 and 4 are base vertices 0, 1 and 1 again, the start edge of the
                // first segment. Only that edge becomes transparent, so the first segment fades
                // along its length.
                if (i == 0 || i == 1 || i == 4)
                {
                    colors[i] = fadeColor;
                }
                else
                {
                    colors[i] = regularColor;
                }
            }
            mesh.colors = colors;
        }
        mesh.RecalculateBounds();

    }

    /// <summary>
    /// Sums 2D distances between consecutive points, ignoring z, to match the distances Rebuild
    /// accumulates.
    /// </summary>
    private float GetTotalLength(List<Vector3> points)
    {
        float totalLength = 0f;

        for (int i = 1; i < points.Count; i++)
        {
            totalLength += Vector2.Distance(points[i - 1], points[i]);
        }

        return totalLength;
    }

    /// <summary>
    /// Vertices with rounded corners. 
    /// </summary>
    private List<Vector3> GetRoundedVertices()
    {
        // Refills and returns the shared roundedVertices list. Endpoints and corners that turn by
        // less than 1 degree are copied as they are; every other corner is replaced by an arc
        // tangent to both adjacent segments.
        Vector3 normalizedNormal = normal.normalized;

        roundedVertices.Clear();

        Vector3 beforeVertex = vertices[1] - vertices[0];
        beforeVertex.Normalize();

        Vector3 sideBefore = Vector3.Cross(beforeVertex, normalizedNormal).normalized;

        roundedVertices.Add(vertices[0]);

        for (int i = 1; i < vertices.Count - 1; i++)
        {
            Vector3 vertex = vertices[i + 1] - vertices[i];

            Vector3 crossNormal = Vector3.Cross(beforeVertex, vertex);
            float angle = Vector3.Angle(crossNormal, normalizedNormal);

            // If the turn axis is within 1 degree of perpendicular to the normal, the previous
            // side vector is kept; otherwise the side is recomputed from the outgoing direction.
            Vector3 side = Mathf.Abs(angle - 90f) < 1f ? sideBefore : Vector3.Cross(vertex, normalizedNormal).normalized;
            vertex.Normalize();

            if (Vector3.Angle(vertex, beforeVertex) < 1f)
            {
                roundedVertices.Add(vertices[i]);
            }
            else
            {
                float maxRadius;

                if (useMaxRadius == true)
                {
                    maxRadius = Mathf.Min((vertices[i] - vertices[i - 1]).magnitude, (vertices[i + 1] - vertices[i]).magnitude) * .5f;
                }
                else
                {
                    maxRadius = Mathf.Min((vertices[i] - vertices[i - 1]).magnitude, (vertices[i + 1] - vertices[i]).magnitude);
                }


                // The arc radius is at least half of endWidth.
                float innerRadius = radius < endWidth / 2f ? endWidth / 2f : radius;

                Vector3 average = (-beforeVertex.normalized + vertex.normalized).normalized;

                // Fallback bisector for when the two directions cancel, as on a full reversal, or
                // when the side vector has not changed.
                if (average.magnitude < epsilon || (sideBefore - side).magnitude < epsilon)
                {
                    Vector3 crossBW = -Vector3.Cross(beforeVertex, sideBefore);
                    Vector3 crossV = -Vector3.Cross(vertex, side);

                    average = (crossBW + crossV).normalized;
                }

                angle = Vector3.Angle(beforeVertex, average);

                // The corner, the arc center and the tangent point form a right triangle. The
                // hypotenuse runs from corner to center and shortLeg from corner to tangent point.
                // For a 90 degree turn the angle is 135, so a radius of 1 gives a hypotenuse of
                // 1.414 and a shortLeg of 1.
                float hypotenuse = innerRadius / Mathf.Sin(angle * Mathf.PI / 180f);

                float shortLeg = Mathf.Sqrt(hypotenuse * hypotenuse - innerRadius * innerRadius);

                // If the tangent distance would exceed maxRadius, the arc is shortened to fit and
                // the center distance is recomputed from the cosine of the same angle.
                if (shortLeg > maxRadius)
                {
                    shortLeg = maxRadius;
                    hypotenuse = shortLeg / Mathf.Cos(angle * Mathf.PI / 180f);
                }

                Vector3 origin = vertices[i] + average * hypotenuse;
                Vector3 originTurn = vertices[i] - average * hypotenuse;
                Vector3 arcEnd = vertices[i] + vertex * shortLeg;
                Vector3 arcStart = vertices[i] + beforeVertex * -shortLeg;

                // Of the two candidate centers on the bisector line, the one whose offset to the
                // arc start is perpendicular to the incoming direction is used. A negative
                // hypotenuse simply swaps the two candidates.
                Vector3 center = Mathf.Abs(Vector3.Dot(arcStart - origin, beforeVertex)) < epsilon ? origin : originTurn;

                Vector3 up = Vector3.Cross(beforeVertex, vertex);

                Vector3 startVector = arcStart - center;
                angle = Vector3.Angle(arcStart - center, arcEnd - center);

                // The arc is split into whole steps of about roundedAngle degrees, rounded to the
                // nearest. A 90 degree arc with roundedAngle 15 gives 6 steps: the start point, 5
                // interior points and the end point.
                int stepCount = (int)((angle / roundedAngle) + 0.5f);
                float stepAngle = angle / stepCount;

                Quaternion rotAngle = Quaternion.AngleAxis(stepAngle, up);

                roundedVertices.Add(arcStart);
                for (int j = 0; j < stepCount - 1; j++)
                {
                    startVector = rotAngle * startVector;
                    roundedVertices.Add(center + startVector);
                }
                roundedVertices.Add(arcEnd);
            }
            // The normalized direction and the chosen side carry over to the next corner.
            beforeVertex = vertex;
            sideBefore = side;
        }

        roundedVertices.Add(vertices[vertices.Count - 1]);

        return roundedVertices;
    }
}
