// A level button on level select: shows the level's number, lock, timed lock, stars and medal, and opens the level on click.
using UnityEngine;
using System.Collections.Generic;
using System;

public class Button_LevelLoad : MonoBehaviour
{
    public List<UISprite> stars;
    public UILabel levelNumberLabel;
    public UISprite lockSprite;
    public UISprite timeLockSprite;
    public UILabel medalsNeededLabel;
    public UISprite medalSprite;
    public UISprite medalCollectedSprite;

    string levelID;
    bool unlocked;
    bool medalLocked;
    bool timeLocked;
    DateTime unlockTimeStamp;

    string collectedStarSprite = "Icon_CollectedStar";
    string notCollectedStarSprite = "Icon_NotCollectedStar";

    public void SetupButton(bool unlocked, int collectedStars, bool hasMedal, bool medalCollected, string levelNumber, string levelID, int? medalsNeededToUnlock, DateTime unlockTimeStamp)
    {
        this.levelID = levelID;
        this.unlocked = unlocked;
        this.unlockTimeStamp = unlockTimeStamp;
        // A level counts as medal locked only when it is locked and a medal count is given. Such a
        // level still passes the check in OnClick, so level select gets the click and decides what
        // to do.
        medalLocked = !unlocked && medalsNeededToUnlock.HasValue;
        // Only an unlocked level can be time locked. While it is, the number is hidden and the
        // clock sprite shows; Update clears this once UTC time passes unlockTimeStamp.
        timeLocked = unlocked && !GameManager.Instance.IsLevelTimeUnlocked(levelID);

        levelNumberLabel.text = levelNumber;
        levelNumberLabel.enabled = unlocked && !timeLocked;
        lockSprite.enabled = !unlocked;
        timeLockSprite.enabled = timeLocked;

        medalsNeededLabel.enabled = medalLocked;
        if (medalLocked)
            medalsNeededLabel.text = medalsNeededToUnlock.Value.ToString();

        for (int i = 0; i < stars.Count; i++)
        {
            // Stars below collectedStars show as collected. For example, with three stars and
            // collectedStars 2, stars 0 and 1 are collected and star 2 is not. A count above
            // stars.Count marks every star.
            stars[i].spriteName = i < collectedStars ? collectedStarSprite : notCollectedStarSprite;
            stars[i].enabled = unlocked;
        }

        medalSprite.enabled = unlocked && hasMedal;
        // The collected medal sprite needs every condition of the medal sprite plus
        // medalCollected.
        medalCollectedSprite.enabled = unlocked && hasMedal && medalCollected;
    }

    void Update()
    {
        //A timed unlock that runs out while the button is shown
        if (timeLocked && DateTime.UtcNow > unlockTimeStamp)
        {
            // Clearing the flag stops this check from running again each frame.
            timeLocked = false;
            levelNumberLabel.enabled = true;
            timeLockSprite.enabled = false;
        }
    }

    //Sent by NGUI when the button is clicked
    void OnClick()
    {
        // A time-locked level keeps unlocked true, so its click also goes through.
        if (unlocked || medalLocked)
            GetComponentInParent<Menu3D_LevelSelect>().OnClickLevel(levelID);
    }
}
