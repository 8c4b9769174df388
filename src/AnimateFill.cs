using UnityEngine;

[ExecuteInEditMode]
public class AnimateFill : MonoBehaviour 
{
	public float fill;

	UISprite sprite;

	void Start()
	{
		sprite = GetComponent<UISprite>();
	}

	//Reset fill when enabling, just to make sure it properly animates in if it's meant to
	void OnEnable()
	{
		fill = 0f;
	}

	void Update () 
	{
		if (sprite)
		{
			sprite.fillAmount = fill;
		}

		fill = Mathf.Clamp(fill, 0f, 1f);
	}
}
