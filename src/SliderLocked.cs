/*
 * Draws a slider's locked overlay as two end pieces and a row of middle sections stretched between
 * two caps, and animates it in and out. SetLength places and turns the pieces along the line
 * between the caps, hides them when the caps are too close or too far apart, and calls
 * UpdateMiddles. UpdateMiddles fits as many middle sections as the length allows and staggers the
 * tween delays. Lock and Unlock set the public `locked` flag that SliderHandle reads each frame,
 * play a sound unless instant, and run every tween in reverse or forward.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class SliderLocked : MonoBehaviour
{
    [System.Serializable]
    public class Middle
    {
        /// <summary>
        /// Root is placed along the line; sectionLeft and sectionRight are then moved onto
        /// sectionMiddleL and sectionMiddleR, so they follow the scaled middle.
        /// </summary>
        public Transform root;
        public Transform sectionMiddle;
        public Transform sectionMiddleR;
        public Transform sectionMiddleL;
        public Transform sectionRight;
        public Transform sectionLeft;
        public TweenScale tween;
    }

    public bool locked = false;

    public Transform rightEnd;
    public TweenScale rightTween;
    public Transform leftEnd;
    public TweenScale leftTween;
    public Transform middlesRoot;
    /// <summary>
    /// Entries past the computed count are disabled, so the count shown is capped by this list's
    /// length.
    /// </summary>
    public List<Middle> middles = new List<Middle>(10);

    public Transform rightEdge;
    public Transform leftEdge;

    /// <summary>
    /// Lets SetLength re-enable the pieces only on the change from hidden to shown.
    /// </summary>
    private bool isActive = false;
    private string lockedSound = "sfx_slider_locked";
    private string unlockedSound = "sfx_slider_unlocked";

    private float sectionLength = .7f;

    private void UpdateMiddles()
    {
        // Each point lies 0.58 from one edge toward the other: rightEdgePos sits near leftEdge and
        // leftEdgePos near rightEdge.
        Vector3 rightEdgePos = leftEdge.position - (leftEdge.position - rightEdge.position).normalized * .58f;
        Vector3 leftEdgePos = rightEdge.position - (rightEdge.position - leftEdge.position).normalized * .58f;

        // Example: edges 3.0 apart give 3.0 - 1.16 = 1.84, floor(1.84 / 0.7) = 2 middles, gapSize
        // 0.05, gapLerp 1/3, middleScale (1.84 - 0.05) / 2 = 0.895 and trim 0.58 - 0.4475 + 0.05 =
        // 0.1825.
        float length = Vector2.Distance(rightEdgePos, leftEdgePos);
        int howManyMiddles = Mathf.FloorToInt(length / sectionLength);
        float gapSize = .025f * howManyMiddles;

        float gapLerp = 1f / (howManyMiddles + 1);
        float middleScale = 0f;

        // With zero middles the scale stays 0 and no division by zero happens.
        if (howManyMiddles != 0)
        {
            middleScale = (length - gapSize) / howManyMiddles;
        }

        float trim = .58f - (middleScale / 2f) + gapSize;

        // The edges are inset again by trim; the middles are placed between these points.
        rightEdgePos = leftEdge.position - (leftEdge.position - rightEdge.position).normalized * trim;
        leftEdgePos = rightEdge.position - (rightEdge.position - leftEdge.position).normalized * trim;

        float delay = 0f;
        // The right end's tween starts at once, each shown middle 0.1 later than the one before,
        // and the left end last; e.g. 2 middles give 0, 0.1, 0.2 and 0.3 for the left end.
        rightTween.delay = 0f;

        // Counting from 1 makes gapLerp * i land on interior fractions, 1/(n+1) up to n/(n+1),
        // never on the end points.
        for (int i = 1; i <= middles.Count; i++)
        {
            if (i <= howManyMiddles)
            {
                delay += .1f;
                middles[i - 1].tween.delay = delay;
                middles[i - 1].root.gameObject.SetActive(true);
                middles[i - 1].root.position = Vector3.Lerp(leftEdgePos, rightEdgePos, gapLerp * i);
                middles[i - 1].sectionMiddle.localScale = new Vector3(middleScale, 1f, 1f);
                middles[i - 1].sectionLeft.position = middles[i - 1].sectionMiddleL.position;
                middles[i - 1].sectionRight.position = middles[i - 1].sectionMiddleR.position;
            }
            else
            {
                middles[i - 1].root.gameObject.SetActive(false);
            }
        }

        delay += .1f;
        leftTween.delay = delay;

        // An even count, zero included, flips the left end on Y; an odd count leaves it unflipped.
        if (howManyMiddles % 2 == 0 || howManyMiddles == 0)
        {
            leftEnd.localScale = new Vector3(1f, -1f, 1f);
        }
        else
        {
            leftEnd.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void SetLength(Vector3 rightCap, Vector3 leftCap)
    {
        float distance = Vector2.Distance(rightCap, leftCap);

        // Outside 0.85–8.5 the pieces are hidden, but they are still positioned and refit below.
        if (distance < .85f || distance > 8.5f)
        {
            rightEnd.gameObject.SetActive(false);
            leftEnd.gameObject.SetActive(false);
            middlesRoot.gameObject.SetActive(false);

            isActive = false;
        }
        else
        {
            if (!isActive)
            {
                rightEnd.gameObject.SetActive(true);
                leftEnd.gameObject.SetActive(true);
                middlesRoot.gameObject.SetActive(true);

                isActive = true;
            }
        }

        rightEnd.position = rightCap;
        leftEnd.position = leftCap;

        middlesRoot.position = Vector3.Lerp(rightCap, leftCap, .5f);

        // Each end's up axis points at the other cap and is then turned 90° about Z in opposite
        // directions; the middles root takes the left end's orientation.
        rightEnd.rotation = Quaternion.LookRotation(Vector3.forward, leftCap - rightCap);
        rightEnd.Rotate(0f, 0f, -90f);

        leftEnd.rotation = Quaternion.LookRotation(Vector3.forward, rightCap - leftCap);
        leftEnd.Rotate(0f, 0f, 90f);

        middlesRoot.rotation = Quaternion.LookRotation(Vector3.forward, rightCap - leftCap);
        middlesRoot.Rotate(0f, 0f, 90f);

        UpdateMiddles();
    }

    public void Unlock(bool instant)
    {
        locked = false;

        // The sound is skipped for instant changes, which SliderHandle requests for the first
        // transition after a reset.
        if (!instant)
        {
            MasterAudio.PlaySound(unlockedSound);
        }

        rightTween.PlayForward();
        leftTween.PlayForward();

        // For an instant change, each tween gets ResetToBeginning right after it is started.
        if (instant)
        {
            rightTween.ResetToBeginning();
            leftTween.ResetToBeginning();
        }

        for (int i = 0; i < middles.Count; i++)
        {
            middles[i].tween.PlayForward();

            if (instant)
            {
                middles[i].tween.ResetToBeginning();
            }
        }
    }

    /// <summary>
    /// Mirrors Unlock, with reverse playback and the locked sound.
    /// </summary>
    public void Lock(bool instant)
    {
        locked = true;

        if (!instant)
        {
            MasterAudio.PlaySound(lockedSound);
        }

        rightTween.PlayReverse();
        leftTween.PlayReverse();

        if (instant)
        {
            rightTween.ResetToBeginning();
            leftTween.ResetToBeginning();
        }

        for (int i = 0; i < middles.Count; i++)
        {
            middles[i].tween.PlayReverse();

            if (instant)
            {
                middles[i].tween.ResetToBeginning();
            }
        }
    }
}
