// A speech bubble beside the in-game solution button that shows for a few seconds to hint that help is there.
using UnityEngine;

public class HintBubble : MonoBehaviour
{
    public GameObject bubble;
    public float showTime = 4f;
    private float timer;

    public void ShowHint()
    {
        this.bubble.SetActive(true);
        this.timer = this.showTime;
    }

    private void Update()
    {
        if (this.timer > 0f)
        {
            this.timer -= Time.deltaTime;
            if (this.timer <= 0f)
            {
                this.bubble.SetActive(false);
            }
        }
    }
}
