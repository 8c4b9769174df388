/*
 * Places and sizes a UI element from the AnchorHandler once, at start. It moves the element to the
 * chosen anchor point plus an offset, then can stretch its width and height to the handler's
 * resolution plus padding. When stretchCollider is set, stretching changes the BoxCollider size;
 * otherwise it changes the local scale.
 */
using UnityEngine;

public class LocalAnchor : MonoBehaviour {

	public AnchorHandler.AnchorPoint anchorPoint;
	public bool stretchCollider;
	public bool stretchHorizontal;
	public float horizontalPadding;
	public bool stretchVertical;
	public float verticalPadding;
	public Vector2 offset;

	private AnchorHandler anchorHandler;
	private BoxCollider boxCollider;

	void Start() {
		// The handler is looked up by object name, so an object called AnchorHandler must exist.
		anchorHandler = GameObject.Find("AnchorHandler").GetComponent<AnchorHandler>();

		if (stretchCollider) {
			boxCollider = GetComponent<BoxCollider>();
		}

		// An anchor point of None leaves the position untouched.
		if (anchorPoint != AnchorHandler.AnchorPoint.None) {
			transform.localPosition = anchorHandler.GetAnchorPoint(transform.localPosition, anchorPoint) + (Vector3)offset;
		}
		
		if (stretchHorizontal) {
			if (stretchCollider) {
				Vector3 boxSize = boxCollider.size;
				// The width becomes the resolution plus padding, so a horizontal resolution of
				// 1024 with padding 20 gives 1044.
				boxSize.x = anchorHandler.GetHorizontalResolution() + horizontalPadding;
				boxCollider.size = boxSize;
			}
			else {
				Vector3 objectScale = transform.localScale;
				objectScale.x = anchorHandler.GetHorizontalResolution() + horizontalPadding;
				transform.localScale = objectScale;
			}
		}

		if (stretchVertical) {
			if (stretchCollider) {
				Vector3 boxSize = boxCollider.size;
				boxSize.y = anchorHandler.GetVerticalResolution() + verticalPadding;
				boxCollider.size = boxSize;
			}
			else {
				Vector3 objectScale = transform.localScale;
				objectScale.y = anchorHandler.GetVerticalResolution() + verticalPadding;
				transform.localScale = objectScale;
			}
		}
	}
}
