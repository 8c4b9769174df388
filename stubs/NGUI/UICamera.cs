// Stand-in for NGUI's UICamera, UIStretch, UIAnchor and NGUITools.screenSize: the event camera is a
// component the game switches on and off (the host sends OnClick/OnPress itself), UIStretch holds the
// camera it stretches to, UIAnchor is only removed at run time, and screenSize is the screen in pixels.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}

public class UIStretch : MonoBehaviour
{
	public Camera uiCamera;
}

public class UIAnchor : MonoBehaviour
{
}

public static class NGUITools
{
	public static Vector2 screenSize => new Vector2(Screen.width, Screen.height);
}
