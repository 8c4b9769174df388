// Stand-in for the spline package's Spline and SplineNode components: a Catmull-Rom curve through the
// Spline's child transforms (in sibling order, read live each call), with the parameter 0..1 spread
// over the whole curve by arc length (sampled), and a custom value per node taken from SplineNode.
using System;
using UnityEngine;

public class Spline : MonoBehaviour
{
	const int Steps = 16; // arc-length samples per segment

	[NonSerialized] Vector3[] nodes = new Vector3[0];
	[NonSerialized] float[] arc = { 0f }; // arc length up to each sample
	[NonSerialized] bool cached;

	/// <summary>The curve's length in world units.</summary>
	public float Length { get { Refresh(); return arc[arc.Length - 1]; } }

	public Vector3 GetPositionOnSpline(float param)
	{
		Refresh();
		if (nodes.Length == 0) return transform.position;
		if (nodes.Length == 1) return nodes[0];
		Locate(param, out int seg, out float u);
		Segment(seg, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	/// <summary>The unit direction of travel at the parameter.</summary>
	public Vector3 GetTangentToSpline(float param)
	{
		Refresh();
		if (nodes.Length < 2) return transform.forward;
		Locate(param, out int seg, out float u);
		Segment(seg, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
		Vector3 d = 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * u) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * u * u));
		if (d.sqrMagnitude < 1e-12f) d = p2 - p1;
		return d.sqrMagnitude < 1e-12f ? transform.forward : d.normalized;
	}

	/// <summary>Looks along the tangent, with up blended between the two nodes' up vectors.</summary>
	public Quaternion GetOrientationOnSpline(float param)
	{
		Vector3 tangent = GetTangentToSpline(param);
		Vector3 up = transform.up;
		if (nodes.Length >= 2)
		{
			Locate(param, out int seg, out float u);
			up = Vector3.Lerp(transform.GetChild(seg).up, transform.GetChild(seg + 1).up, u);
		}
		if (Vector3.Cross(up, tangent).sqrMagnitude < 1e-8f) up = Mathf.Abs(Vector3.Dot(tangent, Vector3.back)) < 0.99f ? Vector3.back : Vector3.up;
		return Quaternion.LookRotation(tangent, up);
	}

	/// <summary>The up vector of the orientation at the parameter, square to the tangent.</summary>
	public Vector3 GetNormalToSpline(float param) => GetOrientationOnSpline(param) * Vector3.up;

	/// <summary>The nodes' SplineNode.customValue (0 where a node has none), blended linearly between nodes.</summary>
	public float GetCustomValueOnSpline(float param)
	{
		Refresh();
		if (nodes.Length == 0) return 0f;
		if (nodes.Length == 1) return CustomValue(0);
		Locate(param, out int seg, out float u);
		return Mathf.Lerp(CustomValue(seg), CustomValue(seg + 1), u);
	}

	/// <summary>The parameter of the curve point nearest the point: a sampled search, then iterations of halving refinement.</summary>
	public float GetClosestPointParam(Vector3 point, int iterations = 5)
	{
		Refresh();
		if (nodes.Length < 2) return 0f;
		int count = (nodes.Length - 1) * Steps;
		float best = 0f, bestDist = float.MaxValue;
		for (int i = 0; i <= count; i++)
		{
			float t = i / (float)count, d = (GetPositionOnSpline(t) - point).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		float step = 1f / count;
		for (int i = 0; i < iterations; i++)
		{
			step *= 0.5f;
			foreach (float t in new[] { Mathf.Clamp01(best - step), Mathf.Clamp01(best + step) })
			{
				float d = (GetPositionOnSpline(t) - point).sqrMagnitude;
				if (d < bestDist) { bestDist = d; best = t; }
			}
		}
		return best;
	}

	float CustomValue(int index)
	{
		SplineNode node = transform.GetChild(index).GetComponent<SplineNode>();
		return node != null ? node.customValue : 0f;
	}

	// re-reads the node positions and rebuilds the arc-length table when one moved
	void Refresh()
	{
		int n = transform.childCount;
		bool changed = !cached || nodes.Length != n;
		if (nodes.Length != n) nodes = new Vector3[n];
		for (int i = 0; i < n; i++)
		{
			Vector3 p = transform.GetChild(i).position;
			if (p.x != nodes[i].x || p.y != nodes[i].y || p.z != nodes[i].z) { nodes[i] = p; changed = true; }
		}
		if (!changed) return;
		cached = true;
		int segments = Math.Max(n - 1, 0);
		arc = new float[segments * Steps + 1];
		if (segments == 0) return;
		Vector3 prev = nodes[0];
		for (int i = 1; i < arc.Length; i++)
		{
			int seg = Math.Min((i - 1) / Steps, segments - 1);
			Segment(seg, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3);
			float u = i / (float)Steps - seg;
			Vector3 p = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
			arc[i] = arc[i - 1] + (p - prev).magnitude;
			prev = p;
		}
	}

	// the segment and its local parameter u (0..1) at the arc-length fraction param
	void Locate(float param, out int seg, out float u)
	{
		int segments = nodes.Length - 1;
		float total = arc[arc.Length - 1], s;
		if (total <= 0f) s = Mathf.Clamp01(param) * segments;
		else
		{
			float d = Mathf.Clamp01(param) * total;
			int lo = 0, hi = arc.Length - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (arc[mid] <= d) lo = mid; else hi = mid;
			}
			float span = arc[hi] - arc[lo];
			s = (lo + (span > 0f ? (d - arc[lo]) / span : 0f)) / Steps;
		}
		seg = Math.Min((int)s, segments - 1);
		u = s - seg;
	}

	// Catmull-Rom control points of a segment; the ends are mirrored so the curve starts and ends on the nodes
	void Segment(int seg, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
	{
		p1 = nodes[seg];
		p2 = nodes[seg + 1];
		p0 = seg > 0 ? nodes[seg - 1] : 2f * p1 - p2;
		p3 = seg + 2 < nodes.Length ? nodes[seg + 2] : 2f * p2 - p1;
	}
}

/// <summary>A spline node's extra data: the value GetCustomValueOnSpline blends.</summary>
public class SplineNode : MonoBehaviour
{
	public float customValue;
}
