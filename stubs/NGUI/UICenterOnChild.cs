// Stand-in for NGUI's UICenterOnChild, UIScrollView and UIDragScrollView: CenterOn springs the panel
// (the UIPanel on this object or above it) so that the child sits at the panel's centre, moving the
// panel's local position and its clip offset together as a dragged scroll view does.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	GameObject centered;
	UIPanel panel;
	Vector3 target;
	bool moving;

	public GameObject centeredObject => centered;

	public void CenterOn(Transform child)
	{
		if (!panel) panel = GetComponentInParent<UIPanel>();
		if (!panel || !child) return;
		Transform panelTransform = panel.transform;
		Vector3 offset = panelTransform.InverseTransformPoint(child.position) - (Vector3)panel.clipOffset;
		offset.z = 0f;
		target = (moving ? target : panelTransform.localPosition) - offset;
		centered = child.gameObject;
		moving = true;
	}

	void Update()
	{
		if (!moving || !panel) return;
		Transform panelTransform = panel.transform;
		Vector3 before = panelTransform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-springStrength * Time.unscaledDeltaTime));
		if ((after - target).sqrMagnitude < 0.0001f)
		{
			after = target;
			moving = false;
		}
		panelTransform.localPosition = after;
		panel.clipOffset -= (Vector2)(after - before);
	}
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
