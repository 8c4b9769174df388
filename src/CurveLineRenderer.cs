/*
 * Builds a ribbon mesh along a list of points, with a width that runs from startWidth to endWidth,
 * and places optional start and end cap children to match. Awake sizes every buffer from
 * maxVertices and creates the mesh once. Callers then clear the point list, fill it with
 * SetVertices and call Rebuild, or call UpdateStartSegment to move only the first point. Rebuild
 * turns each point into a pair of side vertices, and BuildMesh expands each segment into two
 * triangles and zeroes unused slots so they do not draw.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class CurveLineRenderer : MonoBehaviour 
{
	private const float epsilon = 0.0001f;

	[SerializeField]
	private int				maxVertices;
	
	public float			startWidth = 0.1f;
	public float			endWidth = 1.0f;
	public Vector3			normal = Vector3.up;

	private Vector3[]		baseVertices;
	private Vector3[]		meshVertices;
	private Color[]			colors;
	
	private Color			fadeColor = new Color(1f, 1f, 1f, 0f);
	private Color			regularColor = new Color(1f, 1f, 1f, 1f);
	
	private int[]			meshTriangles;
	private Vector2[] meshUV;

	public bool addSegmentsToStart = true;
	public bool fadeFirstSegment;
	public bool fadeLastSegment;

	public float endCapYOffset;
	public Transform tongueStartPoint;
	public bool addSegmentToEnd;
	public bool updateUv;
	
	private Transform startCap;
	private Transform endCap;
	
	private List<Vector3> vertices;
	private MeshFilter meshFilter;
	private Mesh mesh;
	
	void Awake()
	{
		if (maxVertices <= 0)
		{
			throw new UnityException("Max vertices must be more than 0");
		}

		vertices = new List<Vector3>(maxVertices);

		// With maxVertices 10, this gives 20 side vertices and 54 triangle indices (nine segments,
		// two triangles each, three indices per triangle). It also gives 162 mesh vertices, of
		// which only the first 54 are referenced.
		baseVertices = new Vector3[maxVertices * 2];
		meshTriangles = new int[(maxVertices - 1) * 2 * 3];
		meshUV = new Vector2[meshTriangles.Length * 3];
		meshVertices = new Vector3[meshTriangles.Length * 3];		
		colors = new Color[meshVertices.Length];

		// Each triangle index points at its own vertex, so no vertex is shared and BuildMesh
		// writes six vertices per segment in triangle order.
		for (int i = 0; i < meshTriangles.Length; ++i)
		{
			meshTriangles[i] = i;
		}

		int uvIdx = 0;
		// The default UVs map the whole texture onto every segment, in BuildMesh's vertex order:
		// the two sides of a point get u 0 and 1, and v runs from 0 at one point to 1 at the next.
		for (int i = 0; i < maxVertices - 1; ++i)
		{
			Vector2 topLeftUV = new Vector2(0, 0);
			Vector2 topRightUV = new Vector2(1, 0);
			Vector2 bottomLeftUV = new Vector2(0, 1);
			Vector2 bottomRightUV = new Vector2(1, 1);

			meshUV[uvIdx++] = topLeftUV;
			meshUV[uvIdx++] = topRightUV;
			meshUV[uvIdx++] = bottomLeftUV;
			meshUV[uvIdx++] = bottomLeftUV;
			meshUV[uvIdx++] = topRightUV;
			meshUV[uvIdx++] = bottomRightUV;
		}
		
		meshFilter = GetComponent<MeshFilter>();
		mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
		mesh.vertices = meshVertices;
		mesh.uv = meshUV;
		mesh.triangles = meshTriangles;
		meshFilter.mesh = mesh;
	}

	void OnEnable()
	{
		startCap = this.transform.Find("StartCap");
		endCap = this.transform.Find("EndCap");
	}
	
	/// <summary>
	/// Appends to the existing list, so ClearVertices must come first. The loop reads at most
	/// maxVertices input points, but the points inserted below also add to the length, and Rebuild
	/// rejects lists longer than maxVertices.
	/// </summary>
	public void SetVertices(List<Vector3> vertexList)
	{
		for (int i = 0; i < maxVertices && i < vertexList.Count; ++i)
		{
			// With addSegmentToEnd, a point 80% of the way from the second-last input to the last
			// is inserted before the last input, provided there are at least two inputs.
			if(addSegmentToEnd && i == vertexList.Count -1 && i > 0)
			{
				vertices.Add(Vector3.Lerp(vertexList[i-1], vertexList[i], 0.8f));
				vertices.Add(vertexList[i]);
			}
			else
			{
				vertices.Add(vertexList[i]);
			}

			// Six points at 10, 20, 30, 40, 60 and 80 percent toward the second input follow the
			// first, so the second input lands at index 7, which UpdateStartSegment relies on. For
			// example, 5 inputs become 11 points.
			if(addSegmentsToStart && i == 0 && vertexList.Count > 1)
			{
				
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.1f));
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.2f));
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.3f));
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.4f));
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.6f));
				vertices.Add(Vector3.Lerp(vertexList[0], vertexList[1], 0.8f));
			}
		}
	}
	
	/// <summary>
	/// Returns the live list itself; CharacterZapped passes it to another renderer's SetVertices,
	/// which copies the points into that renderer's own list.
	/// </summary>
	public List<Vector3> GetVerticies()
	{
		return vertices;
	}
	
	public void ClearVertices()
	{
		vertices.Clear();
	}

	/// <summary>
	/// A partial rebuild recomputes side vertices only for points 0 to 7, enough after
	/// UpdateStartSegment. Later points keep the side vertices from the previous full rebuild.
	/// </summary>
	public void Rebuild(bool rebuildAll)
	{
		//Overflow error
		if(vertices.Count > maxVertices)
		{
			Debug.LogError("Reached max verticies");
			return;
		}
		
		//Create empty vectors so mesh can be created, but won't render 
		if (vertices == null || vertices.Count < 2 || this.endWidth <= 0 || normal == Vector3.zero)
		{
			for (int i = 0; i < meshVertices.Length; ++i)
				meshVertices[i] = Vector3.zero;

			mesh.vertices = meshVertices;
			return;
		}
		
		Vector3 crossDir = normal.normalized;
		Vector3 xDir = transform.up;
		Vector3 yDir;
		
		bool flipStartCap = false;
		
		//Determine on which side of the start point to construct the line
		if(tongueStartPoint != null)
		{
			xDir = tongueStartPoint.up;
			yDir = Vector3.Cross(xDir, crossDir).normalized;
			Vector3 tongueDir = vertices[1] - vertices[0];
			tongueDir = tongueDir.normalized;

			float dotProduct = Vector3.Dot(tongueDir, xDir);
			
			if(dotProduct < 0)
			{
				baseVertices[0] = vertices[0] + yDir * startWidth * 0.5f;
				baseVertices[1] = vertices[0] - yDir * startWidth * 0.5f;
			}
			else
			{
				baseVertices[0] = vertices[0] - yDir * startWidth * 0.5f;
				baseVertices[1] = vertices[0] + yDir * startWidth * 0.5f;
				flipStartCap = true;
			}
			
		}
		else
		{	
			xDir = transform.up;
			yDir = Vector3.Cross(xDir, crossDir).normalized;
			baseVertices[0] = vertices[0] + yDir * startWidth * 0.5f;
			baseVertices[1] = vertices[0] - yDir * startWidth * 0.5f;
		}

		xDir = vertices[1] - vertices[0];
		xDir.Normalize();
		yDir = Vector3.Cross(xDir, crossDir).normalized;
		Vector3 crossDirTemp = crossDir;


		// Lengths use only x and y. For points (0,0), (1,0) and (3,0) the total is 3, so point 1
		// sits at 1/3, and with widths 0.1 and 1.0 its width is 0.4.
		float totalLength = GetTotalLength(vertices);
		float currentDist = 0.0f;

		int target = vertices.Count - 1;

		if(!rebuildAll)
		{
			target = Mathf.Clamp(8, 0, vertices.Count -1);

		}

		for (int i = 1; i < target; ++i)
		{
			Vector3 zDir = vertices[i + 1] - vertices[i];
			zDir.Normalize();
			Vector3 xDirNext = Vector3.Cross(zDir, crossDirTemp).normalized;

			// If the next side direction is zero, or exactly opposite the previous one, the
			// previous side is reused and the working normal is flipped for the rest of the line.
			if ( xDirNext == Vector3.zero || (xDirNext + yDir).magnitude < epsilon)
			{
				xDirNext = yDir;
				crossDirTemp *= -1;
			}

			var distance = Vector2.Distance(vertices[i - 1], vertices[i]);

			currentDist += distance;
			var pos = currentDist / totalLength;
			

			// The side offset runs along the bisector of the incoming and outgoing side directions
			// and is divided by the sine of its angle to the incoming direction. On a straight run
			// that angle is 90 degrees and w equals width; at a right-angle turn it is 45 degrees
			// and w is about 1.41 times width.
			float width = Mathf.Lerp(startWidth, endWidth, pos);
			Vector3 dirDiffHalf = (yDir + xDirNext).normalized;
			float w = width / Mathf.Sin(Vector3.Angle(xDir, dirDiffHalf) * Mathf.PI / 180.0f);

			baseVertices[2 * i] = vertices[i] - dirDiffHalf * w * 0.5f;
			baseVertices[2 * i + 1] = vertices[i] + dirDiffHalf * w * 0.5f;

			xDir = zDir;
			yDir = xDirNext;
		}

		//Determine if it should rebuild just part of the mesh or all of it
		if(rebuildAll)
		{
			baseVertices[2 * (vertices.Count - 1)] = vertices[vertices.Count - 1] - yDir * endWidth * 0.5f;
			baseVertices[2 * (vertices.Count - 1) + 1] = vertices[vertices.Count - 1] + yDir * endWidth * 0.5f;
		}
		
		BuildMesh(mesh, vertices.Count - 1);
		
		//Draw caps

		if(startCap && tongueStartPoint)
		{
			// Points are in this object's local space, like the mesh vertices, so the first point
			// is used directly as the cap's local position.
			startCap.localPosition = vertices[0];
			if(flipStartCap)
			{
				startCap.up = -tongueStartPoint.up;
			}
			else
			{
				startCap.up = tongueStartPoint.up;
			}
		}
		
		// The end cap sits endCapYOffset back from the last point toward the one before it, with
		// its up axis turned about z to point back along the last segment. If the last two points
		// coincide and there are at least four points, the third-last point gives the direction.
		// Adding transform.position and subtracting it again cancels out, so the position stays
		// local.
		if(endCap)
		{
			Vector3 secondToLastElement = this.vertices[this.vertices.Count-2] + transform.position;
			Vector3 lastElement = this.vertices[this.vertices.Count-1] + transform.position;
			
			if(lastElement == secondToLastElement && this.vertices.Count - 3 > 0)
			{
				secondToLastElement = this.vertices[this.vertices.Count-3] + transform.position;
			}
			
			Vector3 diff = (secondToLastElement - lastElement).normalized;
			float rotation = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 90;

			endCap.localPosition = (lastElement + ((secondToLastElement - lastElement).normalized * this.endCapYOffset)) - transform.position;
			endCap.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);
		}
	}
	
	float GetTotalLength(List<Vector3> points)
	{
		float totalLength = 0;
		for (int i = 1; i < points.Count; i++)
		{
			totalLength += Vector2.Distance(points[i - 1], points[i]);
		}
		return totalLength;
	}
	
	/// <summary>
	/// Needs at least eight points already in the list, since index 7 is read. Only the first point
	/// moves: the six inserted points are respaced toward index 7, and a partial rebuild follows.
	/// </summary>
	public void UpdateStartSegment(Vector3 segmentPosition)
	{
		vertices[0] = segmentPosition;

		if(addSegmentsToStart)
		{	
			vertices[1] = Vector3.Lerp(vertices[0], vertices[7], 0.1f);
			vertices[2] = Vector3.Lerp(vertices[0], vertices[7], 0.2f);
			vertices[3] = Vector3.Lerp(vertices[0], vertices[7], 0.3f);
			vertices[4] = Vector3.Lerp(vertices[0], vertices[7], 0.4f);
			vertices[5] = Vector3.Lerp(vertices[0], vertices[7], 0.6f);
			vertices[6] = Vector3.Lerp(vertices[0], vertices[7], 0.8f);
		}
		
		Rebuild(false);
	}

	/// <summary>
	/// With updateUv, v grows by 0.3 per unit of length, so the texture tiles with distance:
	/// segments 2 and 1 long get v from 0 to 0.6 and from 0.6 to 0.9.
	/// </summary>
	private void BuildMesh(Mesh mesh, int segmentCount)
	{
		if(updateUv)
		{
			float distance = 0;
			int vIdx = 0;
			for(int i=0; i < vertices.Count - 1; ++i)
			{
				Vector2 topLeftUV = new Vector2(0, distance * 0.3f);
				Vector2 topRightUV = new Vector2(1, distance * 0.3f);
				distance += Vector2.Distance(vertices[i], vertices[i +1]);
				Vector2 bottomLeftUV = new Vector2(0, distance* 0.3f);
				Vector2 bottomRightUV = new Vector2(1, distance* 0.3f);
				meshUV[vIdx++] = topLeftUV;
				meshUV[vIdx++] = topRightUV;
				meshUV[vIdx++] = bottomLeftUV;
				meshUV[vIdx++] = bottomLeftUV;
				meshUV[vIdx++] = topRightUV;
				meshUV[vIdx++] = bottomRightUV;
			}
			mesh.uv = meshUV;
		}
		
		int idx = 0;
		// A segment's triangles are (A0, B0, A1) and (A1, B0, B1), where A and B are the two sides
		// of its start and end points.
		for (int i = 0; i < segmentCount; ++i)
		{
			meshVertices[idx++] = baseVertices[i * 2];
			meshVertices[idx++] = baseVertices[i * 2 + 1];
			meshVertices[idx++] = baseVertices[i * 2 + 2];

			meshVertices[idx++] = baseVertices[i * 2 + 2];
			meshVertices[idx++] = baseVertices[i * 2 + 1];
			meshVertices[idx++] = baseVertices[i * 2 + 3];
		}
		
		int lastTriangleIdx = idx;
		
		for (int i = idx; i < meshVertices.Length; ++i)
			meshVertices[i] = Vector3.zero;
		
		mesh.vertices = meshVertices;
		
		// Vertices 0 to 7 and 10 are every copy of points 0 and 1, so fadeFirstSegment makes the
		// line transparent up to point 1 and fades it in toward point 2. Indices lastTriangleIdx
		// minus 4, 3 and 1 are the copies of the final point, so fadeLastSegment fades out the
		// last segment; the last test also covers the zeroed vertices.
		if(fadeFirstSegment || fadeLastSegment)
		{
			for (int i = 0; i < meshVertices.Length; ++i)
			{
				if(i < 8 && this.fadeFirstSegment)
				{
					colors[i] = fadeColor;
				}
				else if(i == 10 && this.fadeFirstSegment)
				{
					colors[i] = fadeColor;
				}
				else if(i == lastTriangleIdx-4 && fadeLastSegment)
				{
					colors[i] = fadeColor;
				}
				else if(i == lastTriangleIdx-3 && fadeLastSegment)
				{
					colors[i] = fadeColor;
				}
				else if(i >= lastTriangleIdx-1 && fadeLastSegment)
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
	}
}
