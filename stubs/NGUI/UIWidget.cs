// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture): components that hold what they
// would draw (size, depth, colour and alpha, text, sprite, fill, texture). Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get => color.a;
		set => color.a = Mathf.Clamp01(value);
	}

	public Vector2 localSize => new Vector2(width, height);

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	public UIAtlas atlas;
	public string spriteName;
	public Type type;
	float fill = 1f;

	public float fillAmount
	{
		get => fill;
		set => fill = Mathf.Clamp01(value);
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
