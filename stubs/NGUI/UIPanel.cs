// Stand-in for NGUI's UIPanel and AnimatedAlpha: a panel holds its alpha and clip offset; AnimatedAlpha
// holds an animated alpha and applies it to the widget and the panel on its object after each Update.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
	float panelAlpha = 1f;

	public float alpha
	{
		get => panelAlpha;
		set => panelAlpha = Mathf.Clamp01(value);
	}

	// Marks the panel's draw calls for rebuilding; with nothing drawn there is nothing to rebuild.
	public void SetDirty()
	{
	}
}

public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;
	UIWidget widget;
	UIPanel panel;

	void OnEnable()
	{
		widget = GetComponent<UIWidget>();
		panel = GetComponent<UIPanel>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (widget) widget.alpha = alpha;
		if (panel) panel.alpha = alpha;
	}
}
