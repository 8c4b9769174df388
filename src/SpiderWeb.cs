/*
 * Models a deformable web of four corner transforms and a centre with a Rigidbody2D, split into
 * triangles that spiders attach to. SaveSpiderPosition stores, for each spider transform, a copy
 * of the nearest triangle together with its barycentric weights, and Spider follows those points
 * through GetSpiderTriangle. GetClosestTriangle computes the weights. PullCenter pushes the centre
 * harder the closer the spider is to it. A restart, died or menu event returns the corners and
 * centre to where they were at Start.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpiderWeb : MonoBehaviour
{
    [System.Serializable]
    public class Triangle
    {
        public Transform[] points = new Transform[3];
        public float[] weights = new float[3];
    }

    [System.Serializable]
    public class SpiderPosition
    {
        public Transform spiderTransform;
        public Triangle followTriangle;
    }

    public Transform center;
    public List<Transform> points;
    public List<Triangle> triangles;

    private Rigidbody2D centerRigidbody;
    private List<SpiderPosition> spiders = new List<SpiderPosition>();

    /// <summary>
    /// Indices 0–3 hold the first four points and index 4 holds the centre.
    /// </summary>
    private Vector2[] webStartPos = new Vector2[5];

    void Start()
    {
        Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

        centerRigidbody = center.GetComponent<Rigidbody2D>();

        for (int i = 0; i < 5; i++)
        {
            if (i < 4)
            {
                webStartPos[i] = points[i].position;
            }
            else
            {
                webStartPos[i] = center.position;
            }
        }
    }

    /// <summary>
    /// Keeps one entry per transform; a second call for the same spider replaces its triangle
    /// instead of adding a new entry.
    /// </summary>
    public void SaveSpiderPosition(Transform spider)
    {
        Triangle tri = GetClosestTriangle(spider.position);

        for (int i = 0; i < spiders.Count; i++)
        {
            if (spiders[i].spiderTransform == spider)
            {
                spiders[i].followTriangle = tri;
                return;
            }
        }

        SpiderPosition newSpider = new SpiderPosition();
        newSpider.followTriangle = tri;
        newSpider.spiderTransform = spider;

        spiders.Add(newSpider);
    }

    /// <summary>
    /// The result always has four slots, filled from points in order.
    /// </summary>
    public Vector2[] GetWebCorners()
    {
        Vector2[] corners = new Vector2[4];

        for (int i = 0; i < points.Count; i++)
        {
            corners[i] = points[i].position;
        }

        return corners;
    }

    //pull center of web towards spider movement
    public void PullCenter(Vector2 velocity, Vector2 spiderPos)
    {
        float distance = Vector2.Distance(center.position, spiderPos);
        float maxDist = 2f;
        float outMax = 2f;

        // InverseLerp(2, 0, d) is 1 at d = 0 and 0 from d = 2 on; e.g. d = 0.5 gives 0.75 * 2 =
        // 1.5.
        float pullFactor = Mathf.InverseLerp(maxDist, 0f, distance) * outMax;

        centerRigidbody.AddForce(velocity * pullFactor);
    }

    public Triangle GetSpiderTriangle(Transform spiderTransform)
    {
        for (int i = 0; i < spiders.Count; i++)
        {
            if (spiders[i].spiderTransform == spiderTransform)
            {
                return spiders[i].followTriangle;
            }
        }

        return null;
    }

    //get closest triangle to the moved spider
    public Triangle GetClosestTriangle(Vector2 currentPos)
    {
        // Each weight is the area of the sub-triangle opposite a vertex divided by the whole area,
        // so the sum is 1 inside a triangle and grows outside it. The smallest sum wins, and with
        // a start of 2, a point whose sums are all 2 or more gets null.
        float closest = 2f;
        Triangle triangle = null;

        for (int i = 0; i < triangles.Count; i++)
        {
            Vector2 p = currentPos;
            Vector2 pA = triangles[i].points[0].position;
            Vector2 pB = triangles[i].points[1].position;
            Vector2 pC = triangles[i].points[2].position;

            float ABC = Vector3.Cross(pA - pB, pA - pC).magnitude * .5f;
            // The weights are written into the shared list entries; the copy below keeps a stored
            // spider triangle from being overwritten by later calls.
            float A = triangles[i].weights[0] = Vector3.Cross(pB - pC, pB - p).magnitude * .5f / ABC;
            float B = triangles[i].weights[1] = Vector3.Cross(pC - pA, pC - p).magnitude * .5f / ABC;
            float C = triangles[i].weights[2] = Vector3.Cross(pA - pB, pA - p).magnitude * .5f / ABC;

            float s = A + B + C;

            if (s < closest)
            {
                triangle = triangles[i];
                closest = s;
            }
        }

        if (triangle != null)
        {
            // A fresh Triangle is returned, so callers own its arrays while the Transform
            // references stay shared.
            Triangle newTriangle = new Triangle();
            newTriangle.points = new Transform[3];
            newTriangle.weights = new float[3];

            newTriangle.points[0] = triangle.points[0];
            newTriangle.points[1] = triangle.points[1];
            newTriangle.points[2] = triangle.points[2];

            newTriangle.weights[0] = triangle.weights[0];
            newTriangle.weights[1] = triangle.weights[1];
            newTriangle.weights[2] = triangle.weights[2];

            return newTriangle;
        }


        return null;
    }

    //respawn
    public void ResetSpider(Vector3 startPos, Transform spiderTransform)
    {
        for (int i = 0; i < spiders.Count; i++)
        {
            if (spiders[i].spiderTransform == spiderTransform)
            {
                spiders[i].spiderTransform.position = startPos;
                spiders[i].followTriangle = GetClosestTriangle(startPos);
            }
        }
    }

    /// <summary>
    /// Averages the given points; an empty array gives NaN components.
    /// </summary>
    private Vector2 GetMiddlePoint(Vector2[] points)
    {
        Vector2 result = Vector2.zero;

        for (int i = 0; i < points.Length; i++)
        {
            result += points[i];
        }

        return result / points.Length;
    }

    //reset web to start position
    void OnGameEvent(GameplayState state)
    {
        if (this == null)
        {
            return;
        }

        if (state == GameplayState.restart || state == GameplayState.died || state == GameplayState.menu)
        {
            Restart();
        }
    }

    /// <summary>
    /// Only positions are restored; the spiders re-anchor through their own ResetSpider calls.
    /// </summary>
    void Restart()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i < 4)
            {
                points[i].position = webStartPos[i];
            }
            else
            {
                center.position = webStartPos[i];
            }
        }
    }
}
