/*
 * Drives the level's medal-goal bar, which shows up to three goal badges (stars, score, time, or
 * counts of buttons, sliders, gums, balloons, spiders and wheels), sizes its frame and shows the
 * medal in one of three states. Setup reads the medal goals from GameManager, sizes the frame with
 * SetupFrameSize, shows or hides each badge and sets its label with SetupGoals, then spreads the
 * active badges evenly around the centre. Setup stores whether the medal was collected for the
 * first time, and ShowMedalIfCollected reads that flag later to play the collect animation.
 * GetGoalAmount is the shared goal count that the frame size, the plus signs and the badge
 * positions all depend on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MedalBar : MonoBehaviour
{
    /// <summary>
    /// Scene references and layout numbers for the bar, filled in the inspector; every goal badge
    /// has its own small holder type with a root transform to move or hide and a label to fill.
    /// </summary>
    [Serializable]
    public class MedalInfo
    {
        public GameObject root;
        public UISprite frame;
        /// <summary>
        /// Horizontal spacing unit for badges: two goals sit at plus and minus this value, three
        /// goals at twice it on each side plus the centre.
        /// </summary>
        public float goalOffset;
        /// <summary>
        /// Indexed by goal count minus one, so entry 0 is for one goal, entry 1 for two and entry 2
        /// for three.
        /// </summary>
        public List<FrameSizes> sizes;
        public GameObject twoGoalPluses;
        public GameObject threeGoalPluses;
        public Transform infoRoot;
        public Transform medalRoot;
        public Transform medalNotCollectedRoot;
        public Animation medalAnimation;
        public Transform medalFrame;
        public TimeInfo timeGoal;
        public ScoreInfo scoreGoal;
        public SliderInfo sliderGoal;
        public GumInfo gumGoal;
        public ButtonInfo buttonGoal;
        public BalloonInfo balloonGoal;
        public SpiderInfo spiderGoal;
        public WheelInfo wheelGoal;
        /// <summary>
        /// Indexed by the medal's starGoal value; only that entry is shown and placed.
        /// </summary>
        public List<Transform> starGoals;
    }
    [Serializable]
    public class TimeInfo
    {
        public Transform timeRoot;
        public UILabel timeLabel;
    }
    [Serializable]
    public class ScoreInfo
    {
        public Transform scoreRoot;
        public UILabel scoreLabel;
    }
    [Serializable]
    public class SliderInfo
    {
        public Transform sliderRoot;
        public UILabel sliderLabel;
    }
    [Serializable]
    public class GumInfo
    {
        public Transform gumRoot;
        public UILabel gumLabel;
    }
    [Serializable]
    public class ButtonInfo
    {
        public Transform buttonRoot;
        public UILabel buttonLabel;
    }
    [Serializable]
    public class BalloonInfo
    {
        public Transform balloonRoot;
        public UILabel balloonLabel;
    }
    [Serializable]
    public class SpiderInfo
    {
        public Transform spiderRoot;
        public UILabel spiderLabel;
    }
    [Serializable]
    public class WheelInfo
    {
        public Transform wheelRoot;
        public UILabel wheelLabel;
    }
    /// <summary>
    /// Layout for one goal count: the frame width in pixels and the x offset that puts the info
    /// block on the right and the medal on the left.
    /// </summary>
    [Serializable]
    public class FrameSizes
    {
        public int frameSize;
        public float badgeOffsets;
    }
    public MedalBar.MedalInfo medalInfo;
    /// <summary>
    /// Set by Setup only when the medal is collected in this run but not before, and read by
    /// ShowMedalIfCollected to decide whether to play the collect animation.
    /// </summary>
    private bool playMedalCollectedAnimation;
    /// <summary>
    /// medalCollected means the medal was earned in this run and medalCollectedBefore that it was
    /// already owned; the pair picks whether the medal is hidden, shown at once or left at scale
    /// zero for the collect animation.
    /// </summary>
    public void Setup(bool medalCollected, bool medalCollectedBefore)
    {
        GameManager.Medal medal = GameManager.Instance.GetMedalGoals();
        // With no medal data nothing is changed, so the bar keeps whatever state it had.
        if (medal != null)
        {
            if (medal.hasMedal)
            {
                this.medalInfo.root.SetActive(true);
                this.SetupFrameSize(medal);
                this.SetupGoals(medal);
                // The count is clamped to 1 to 3 so one of the three layouts below is always
                // built; with four goals SetupFrameSize has already logged a warning and returned.
                int goalCount = Mathf.Clamp(this.GetGoalAmount(medal), 1, 3);
                List<Vector3> goalPositions = new List<Vector3>(3);
                // Example with goalOffset 100: one goal sits at x 0, two at 100 and -100, three at
                // 200, 0 and -200.
                if (goalCount == 1)
                {
                    goalPositions.Add(Vector3.zero);
                }
                else if (goalCount == 2)
                {
                    goalPositions.Add(new Vector3(this.medalInfo.goalOffset, 0f, 0f));
                    goalPositions.Add(new Vector3(-this.medalInfo.goalOffset, 0f, 0f));
                }
                else if (goalCount >= 3)
                {
                    goalPositions.Add(new Vector3(this.medalInfo.goalOffset * 2f, 0f, 0f));
                    goalPositions.Add(Vector3.zero);
                    goalPositions.Add(new Vector3(-this.medalInfo.goalOffset * 2f, 0f, 0f));
                }
                // Badges take slots in this fixed order (stars, score, time, buttons, sliders,
                // gums, balloons, spiders, wheels), so the first active goal gets the rightmost
                // slot.
                int goalIndex = 0;
                if (medal.starsAsGoal)
                {
                    this.medalInfo.starGoals[medal.starGoal].localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.scoreAsGoal)
                {
                    this.medalInfo.scoreGoal.scoreRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.timeAsGoal)
                {
                    this.medalInfo.timeGoal.timeRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useButtons)
                {
                    this.medalInfo.buttonGoal.buttonRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useSliders)
                {
                    this.medalInfo.sliderGoal.sliderRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useGums)
                {
                    this.medalInfo.gumGoal.gumRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useBalloons)
                {
                    this.medalInfo.balloonGoal.balloonRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useSpiders)
                {
                    this.medalInfo.spiderGoal.spiderRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (medal.useWheels)
                {
                    this.medalInfo.wheelGoal.wheelRoot.localPosition = goalPositions[goalIndex];
                    goalIndex++;
                }
                if (this.medalInfo.medalFrame)
                {
                    // The medal frame starts collapsed; other code or an animation is left to grow
                    // it.
                    this.medalInfo.medalFrame.localScale = Vector3.zero;
                }
                // First collection in this run: the medal starts at zero scale and is flagged so
                // ShowMedalIfCollected can play its animation.
                if (!medalCollectedBefore && medalCollected)
                {
                    this.medalInfo.medalRoot.transform.localScale = Vector3.zero;
                    this.playMedalCollectedAnimation = true;
                    this.medalInfo.medalRoot.gameObject.SetActive(true);
                }
                else if (medalCollectedBefore)
                {
                    this.medalInfo.medalRoot.transform.localScale = Vector3.one;
                    this.playMedalCollectedAnimation = false;
                    this.medalInfo.medalRoot.gameObject.SetActive(true);
                }
                else
                {
                    // Not collected: the medal is hidden and the not-collected marker stays
                    // visible.
                    this.playMedalCollectedAnimation = false;
                    this.medalInfo.medalRoot.gameObject.SetActive(false);
                }
            }
            else
            {
                this.medalInfo.root.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Plays only when the stored medal status is true and Setup saw a first-time collection, so a
    /// medal that was already owned never replays the animation.
    /// </summary>
    public void ShowMedalIfCollected()
    {
        if (GameManager.Instance.GetMedalStatus() && this.playMedalCollectedAnimation)
        {
            this.medalInfo.medalAnimation.Play();
        }
    }
    public void OnClickMedalGoal()
    {
        UIManager.Instance.PopIn("MedalGoal", false);
    }
    /// <summary>
    /// Counts the same nine flags that Setup uses to take position slots; the two lists must stay
    /// in step, or Setup reads past the end of its position list.
    /// </summary>
    private int GetGoalAmount(GameManager.Medal medal)
    {
        int goalAmount = 0;
        if (medal.starsAsGoal)
        {
            goalAmount++;
        }
        if (medal.scoreAsGoal)
        {
            goalAmount++;
        }
        if (medal.timeAsGoal)
        {
            goalAmount++;
        }
        if (medal.useSliders)
        {
            goalAmount++;
        }
        if (medal.useButtons)
        {
            goalAmount++;
        }
        if (medal.useGums)
        {
            goalAmount++;
        }
        if (medal.useBalloons)
        {
            goalAmount++;
        }
        if (medal.useSpiders)
        {
            goalAmount++;
        }
        if (medal.useWheels)
        {
            goalAmount++;
        }
        return goalAmount;
    }
    /// <summary>
    /// Sizes the frame from GetGoalAmount: the plus-sign groups show only for two or three goals,
    /// and the width and badge offsets come from sizes[goalAmount - 1].
    /// </summary>
    private void SetupFrameSize(GameManager.Medal medal)
    {
        int goalAmount = this.GetGoalAmount(medal);
        if (goalAmount > 3)
        {
            Debug.LogWarning("Medal goals set to more than 3, not supported");
            return;
        }
        this.medalInfo.twoGoalPluses.SetActive(goalAmount == 2);
        this.medalInfo.threeGoalPluses.SetActive(goalAmount == 3);
        // The current frame height is kept, so only the width changes.
        int frameHeight = (int)this.medalInfo.frame.localSize.y;
        int hiddenInfoWidth = 0;
        // When an info block exists but is switched off, 150 pixels are taken from the frame width
        // to close the gap it would fill.
        if (this.medalInfo.infoRoot && !this.medalInfo.infoRoot.gameObject.activeSelf)
        {
            hiddenInfoWidth = 150;
        }
        // Example: two goals with sizes[1].frameSize 600 and the info block hidden gives a width
        // of 450.
        this.medalInfo.frame.SetDimensions(this.medalInfo.sizes[goalAmount - 1].frameSize - hiddenInfoWidth, frameHeight);
        if (this.medalInfo.infoRoot != null)
        {
            this.medalInfo.infoRoot.localPosition = new Vector3(this.medalInfo.sizes[goalAmount - 1].badgeOffsets, -17f, 0f);
        }
        // The medal sits at the negative badge offset, mirroring the info block, and the
        // not-collected marker is moved to the same spot so the two states line up.
        this.medalInfo.medalRoot.localPosition = new Vector3(-this.medalInfo.sizes[goalAmount - 1].badgeOffsets, 0f, 0f);
        if (this.medalInfo.medalNotCollectedRoot)
        {
            this.medalInfo.medalNotCollectedRoot.localPosition = this.medalInfo.medalRoot.localPosition;
        }
    }
    /// <summary>
    /// Shows the time target as minutes and zero-padded seconds; for example 75.5 gives minutes 1
    /// and seconds floor(15.5) = 15, shown as "1:15".
    /// </summary>
    private void SetupTimeGoal(GameManager.Medal medal)
    {
        if (medal.timeAsGoal)
        {
            this.medalInfo.timeGoal.timeRoot.gameObject.SetActive(true);
            int minutes = Mathf.FloorToInt(medal.timeGoal / 60f);
            int seconds = Mathf.FloorToInt(medal.timeGoal - minutes * 60);
            this.medalInfo.timeGoal.timeLabel.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        }
        else
        {
            this.medalInfo.timeGoal.timeRoot.gameObject.SetActive(false);
        }
    }
    private void SetupScoreGoal(GameManager.Medal medal)
    {
        if (medal.scoreAsGoal)
        {
            this.medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(true);
            // Concatenating with an empty string turns the numeric score goal into label text.
            this.medalInfo.scoreGoal.scoreLabel.text = string.Empty + medal.scoreGoal;
        }
        else
        {
            this.medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(false);
        }
    }
    private void SetupGumGoal(GameManager.Medal medal)
    {
        if (medal.useGums)
        {
            this.medalInfo.gumGoal.gumRoot.gameObject.SetActive(true);
            // Count goals read as "x" followed by the number, for example "x 3".
            this.medalInfo.gumGoal.gumLabel.text = "x " + medal.gums;
        }
        else
        {
            this.medalInfo.gumGoal.gumRoot.gameObject.SetActive(false);
        }
    }
    private void SetupSliderGoal(GameManager.Medal medal)
    {
        if (medal.useSliders)
        {
            this.medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(true);
            this.medalInfo.sliderGoal.sliderLabel.text = "x " + medal.sliders;
        }
        else
        {
            this.medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(false);
        }
    }
    private void SetupButtonGoal(GameManager.Medal medal)
    {
        if (medal.useButtons)
        {
            this.medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(true);
            this.medalInfo.buttonGoal.buttonLabel.text = "x " + medal.buttons;
        }
        else
        {
            this.medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(false);
        }
    }
    private void SetupBalloonGoal(GameManager.Medal medal)
    {
        if (medal.useBalloons)
        {
            this.medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(true);
            this.medalInfo.balloonGoal.balloonLabel.text = "x " + medal.balloons;
        }
        else
        {
            this.medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(false);
        }
    }
    private void SetupSpiderGoal(GameManager.Medal medal)
    {
        if (medal.useSpiders)
        {
            this.medalInfo.spiderGoal.spiderRoot.gameObject.SetActive(true);
            this.medalInfo.spiderGoal.spiderLabel.text = "x " + medal.spiders;
        }
        else
        {
            this.medalInfo.spiderGoal.spiderRoot.gameObject.SetActive(false);
        }
    }
    private void SetupWheelGoal(GameManager.Medal medal)
    {
        if (medal.useWheels)
        {
            this.medalInfo.wheelGoal.wheelRoot.gameObject.SetActive(true);
            this.medalInfo.wheelGoal.wheelLabel.text = "x " + medal.wheels;
        }
        else
        {
            this.medalInfo.wheelGoal.wheelRoot.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only the star badge whose index equals starGoal is shown, and only when stars are a goal;
    /// with stars off, every star badge is hidden.
    /// </summary>
    private void SetupStarsGoal(GameManager.Medal medal)
    {
        for (int i = 0; i < this.medalInfo.starGoals.Count; i++)
        {
            this.medalInfo.starGoals[i].gameObject.SetActive(medal.starGoal == i && medal.starsAsGoal);
        }
    }
    /// <summary>
    /// Each helper shows or hides its own badge and fills its label; the order here has no effect
    /// on layout, which Setup decides later.
    /// </summary>
    private void SetupGoals(GameManager.Medal medal)
    {
        this.SetupTimeGoal(medal);
        this.SetupStarsGoal(medal);
        this.SetupScoreGoal(medal);
        this.SetupSliderGoal(medal);
        this.SetupButtonGoal(medal);
        this.SetupGumGoal(medal);
        this.SetupBalloonGoal(medal);
        this.SetupSpiderGoal(medal);
        this.SetupWheelGoal(medal);
    }
}
