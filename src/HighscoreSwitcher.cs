// Switches the end screen's score label back and forth between the new score and the older best score.
using UnityEngine;

public class HighscoreSwitcher : MonoBehaviour
{
    public UILabel scoreLabel;
    public float switchTime = 1.5f;
    /// <summary>
    /// Index 0 holds the new score and index 1 the old best; shownScore picks the one on the label.
    /// </summary>
    private int[] scores = new int[2];
    private int shownScore;
    private float timer;
    private bool toggling;

    public void StartToggle(int oldBest, int newScore)
    {
        if (!this.scoreLabel)
        {
            this.scoreLabel = base.GetComponent<UILabel>();
        }
        this.scores[0] = newScore;
        this.scores[1] = oldBest;
        this.shownScore = 0;
        // The new score stays up for a full switchTime before the first switch.
        this.timer = this.switchTime;
        this.toggling = true;
        this.scoreLabel.text = string.Empty + newScore;
    }

    private void Update()
    {
        if (this.toggling)
        {
            this.timer -= Time.deltaTime;
            if (this.timer <= 0f)
            {
                // Subtracting from 1 flips between 0 and 1, so the label alternates new, old, new.
                // The timer is reset rather than added to, so a frame's overshoot is dropped.
                this.shownScore = 1 - this.shownScore;
                this.scoreLabel.text = string.Empty + this.scores[this.shownScore];
                this.timer = this.switchTime;
            }
        }
    }

    private void OnDisable()
    {
        // Toggling stays off after re-enabling until StartToggle is called again.
        this.toggling = false;
    }
}
