/*
 * Holds four edge transforms and maps an anchor choice onto their local positions, so other code
 * gets edge coordinates plus the width and height spanned between opposite edges. Start removes
 * the editor-only anchor components and the anchor camera's whole GameObject, so the edges keep
 * whatever local positions they had at that moment and the methods below read those fixed values.
 */
using UnityEngine;

public class AnchorHandler : MonoBehaviour
{

	public Camera anchorCamera;

	//Anchor Points
	public Transform leftPoint;
	public Transform rightPoint;
	public Transform topPoint;
	public Transform bottomPoint;

	public enum AnchorPoint
	{
		Top,
		Bottom,
		Left,
		Right,
		TopRight,
		TopLeft,
		BottomRight,
		BottomLeft,
		Center,
		None
	}

	void Start()
	{
		//Destroy the UIAnchor components because they only work in the editor
		Destroy(leftPoint.GetComponent<UIAnchor>());
		Destroy(rightPoint.GetComponent<UIAnchor>());
		Destroy(topPoint.GetComponent<UIAnchor>());
		Destroy(bottomPoint.GetComponent<UIAnchor>());
		Destroy(anchorCamera.gameObject);
	}

	/// <summary>
	/// Converts the given anchor point into screen space and return the position
	/// </summary>
	public Vector3 GetAnchorPoint(Vector3 currentPos, AnchorPoint anchorPoint)
	{
		// Starts from the caller's position, so z always passes through and None returns the input
		// unchanged; single-edge anchors zero the other axis, e.g. Left with leftPoint.x = -480
		// yields (-480, 0, z), and Center gives (0, 0, z).
		Vector3 newPosition = currentPos;
		
		if (anchorPoint == AnchorPoint.Bottom)
		{
			newPosition.y = bottomPoint.localPosition.y;
			newPosition.x = 0;
		}
		else if (anchorPoint == AnchorPoint.Top)
		{
			newPosition.y = topPoint.localPosition.y;
			newPosition.x = 0;
		}
		else if (anchorPoint == AnchorPoint.Left)
		{
			newPosition.x = leftPoint.localPosition.x;
			newPosition.y = 0;
		}
		else if (anchorPoint == AnchorPoint.Right)
		{
			newPosition.x = rightPoint.localPosition.x;
			newPosition.y = 0;
		}
		else if (anchorPoint == AnchorPoint.TopRight)
		{
			newPosition.y = topPoint.localPosition.y;
			newPosition.x = rightPoint.localPosition.x;
		}
		else if (anchorPoint == AnchorPoint.TopLeft)
		{
			newPosition.y = topPoint.localPosition.y;
			newPosition.x = leftPoint.localPosition.x;
		}
		else if (anchorPoint == AnchorPoint.BottomRight)
		{
			newPosition.y = bottomPoint.localPosition.y;
			newPosition.x = rightPoint.localPosition.x;
		}
		else if (anchorPoint == AnchorPoint.BottomLeft)
		{
			newPosition.y = bottomPoint.localPosition.y;
			newPosition.x = leftPoint.localPosition.x;
		}
		else if (anchorPoint == AnchorPoint.Center)
		{
			newPosition.y = 0;
			newPosition.x = 0;
		}
		return newPosition;
	}

	public float GetHorizontalResolution()
	{
		// Width is right x minus left x; with edges at 480 and -480 this gives 960.
		return rightPoint.localPosition.x + -leftPoint.localPosition.x;
	}

	public float GetVerticalResolution()
	{
		// Height is top y minus bottom y, computed the same way.
		return topPoint.localPosition.y + -bottomPoint.localPosition.y;
	}

}
