// Stand-in for NGUI's UIAtlas and UISpriteData: an atlas holds its material, sprite list and pixel size;
// a reference atlas with a replacement set hands all of these over to the replacement.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> sprites = new List<UISpriteData>();
	[SerializeField] float size = 1f;
	[SerializeField] UIAtlas replacementAtlas;

	public UIAtlas replacement
	{
		get => replacementAtlas;
		set
		{
			// an atlas that would end up replacing itself keeps no replacement
			for (UIAtlas a = value; a; a = a.replacementAtlas)
				if (a == this) { value = null; break; }
			replacementAtlas = value;
		}
	}

	public Material spriteMaterial
	{
		get => replacementAtlas ? replacementAtlas.spriteMaterial : material;
		set { if (replacementAtlas) replacementAtlas.spriteMaterial = value; else material = value; }
	}

	public List<UISpriteData> spriteList
	{
		get => replacementAtlas ? replacementAtlas.spriteList : sprites;
		set { if (replacementAtlas) replacementAtlas.spriteList = value; else sprites = value; }
	}

	public float pixelSize
	{
		get => replacementAtlas ? replacementAtlas.pixelSize : size;
		set { if (replacementAtlas) replacementAtlas.pixelSize = value; else size = value; }
	}

	public Texture texture => spriteMaterial ? spriteMaterial.mainTexture : null;

	// Tells the sprites drawn from this atlas to rebuild; sprites here hold only the atlas reference,
	// which already answers through the replacement, so there is nothing to rebuild.
	public void MarkAsChanged()
	{
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
	public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}
