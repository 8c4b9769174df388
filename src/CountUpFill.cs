// Fills a sprite from empty up to a target amount over time, e.g. a world's progress towards unlocking.
using UnityEngine;

public class CountUpFill : MonoBehaviour
{
	public UISprite fillSprite;
	public float speed = 1f;

	float fill;
	float target;

	//Start again from empty and count up to progress01 (0 to 1)
	public void CountUpToTarget(float progress01)
	{
		if (!fillSprite)
		{
			fillSprite = GetComponent<UISprite>();
		}
		target = Mathf.Clamp01(progress01);
		fill = 0f;
		fillSprite.fillAmount = fill;
	}

	void Update()
	{
		if (fill < target)
		{
			fill = Mathf.MoveTowards(fill, target, Time.deltaTime * speed);
			fillSprite.fillAmount = fill;
		}
	}
}
