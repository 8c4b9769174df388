/*
 * Offers premium while a timed unlock from GameManager is pending. It shows a countdown and a
 * filling lock sprite, plus a rewarded video of the time type whose reward is shown as a duration.
 * Each frame Update refreshes the countdown and the video button, and the reward label is rebuilt
 * whenever AdManager reports a different amount. Play now loads the time-unlocked level from the
 * menu, or advances the end screen in game.
 */
using UnityEngine;

public class Popup_GetPremium : MonoBehaviour 
{
	public UILabel title;
	public UILabel timeLabel;
	public UILabel videoButtonTitleLabel;
	public UILabel videoButtonLabel;
	public UILabel noVideosAvailableLabel;
	public UISprite videoButtonSprite;
	public BoxCollider videoButton;
	public UILabel premiumButtonLabel;
	public UISprite lockFill;

    public Animator waitingAnimator;
    public Animator showAdAnimator;

	private System.DateTime unlockTimestamp;
	private System.DateTime timeNow;

	private string premiumID;
	/// <summary>
	/// Caches the reward last shown on the video button, so SetupVideoButton can notice when the
	/// amount changes.
	/// </summary>
	private float videoReward;
	public Menu_EndScreen endScreen;

	private Popup popup;  
	private string timeHourID = "POPUP_GETPREMIUM_HOURS";
	private string timeMinuteID = "POPUP_GETPREMIUM_MINUTES";
	private string timeSecondID = "POPUP_GETPREMIUM_SECONDS";
	private string hourTag = "<HOURS>";
	private string minuteTag = "<MINUTES>";
	private string secondTag = "<SECONDS>";
	
	#region MonoFunctions
	
	void Start ()
	{
		popup = GetComponent<Popup>();
		// The listener is registered once in Start, so it also receives events while the popup is
		// disabled.
		Messenger.AddListener<UIState> ("UI Event", OnUIEvent);
	}
	
	void OnEnable ()
	{
        if (waitingAnimator)
        {
            waitingAnimator.SetBool("Waiting", true);
            waitingAnimator.Play("Waiting");
        }

		if(GameManager.Instance)
		{
			if(GameManager.Instance.inMainMenu)
			{
				title.text = Language.Get("POPUP_GETPREMIUM_MENUTITLE");
			}
			else
			{
				title.text = Language.Get("POPUP_GETPREMIUM_INGAMETITLE");
			}
		}

		if(AdManager.Instance && TransactionManager.Instance)
		{
			SetupTimeButton();
			// The product id is TransactionManager's uniqueID followed by "premium". The price is
			// fetched only after Unibiller is initialised; otherwise the label keeps its old text.
			premiumID = TransactionManager.Instance.uniqueID + "premium";
			if(Unibiller.Initialised)
			{
				premiumButtonLabel.text = TransactionManager.GetPriceStr(premiumID); 
			}
		}
	}

	void Update ()
	{
		UpdateTime();
		SetupVideoButton();
	}
	
	#endregion

	#region Private Functions
	
	void SetupVideoButton()
	{
		if(!AdManager.Instance)
			return;

		// A ready video with no ad playing gives an active white button. A rewarded ad in progress
		// keeps the button enabled but grey and plays ShowingAd. Otherwise the button is disabled
		// and the no-videos label appears.
		if(AdManager.Instance.VideoAvailable() && !AdManager.Instance.ShowingRewardedAd())
		{
			showAdAnimator.SetBool("ShowingAd", false);
			noVideosAvailableLabel.enabled = false;
			
			videoButton.enabled = true;
			videoButtonLabel.enabled = true;
			videoButtonTitleLabel.enabled = true;
			videoButtonSprite.color = UnityEngine.Color.white;
        }
        else if (AdManager.Instance.ShowingRewardedAd())
        {
            showAdAnimator.SetBool("ShowingAd", true);
            noVideosAvailableLabel.enabled = false;

            videoButton.enabled = true;
            videoButtonLabel.enabled = true;
            videoButtonTitleLabel.enabled = true;
            videoButtonSprite.color = UnityEngine.Color.grey;
        }
		else
		{
            showAdAnimator.SetBool("ShowingAd", false);
            noVideosAvailableLabel.enabled = true;

			videoButton.enabled = false;
			videoButtonLabel.enabled = false;
			videoButtonTitleLabel.enabled = false;
			videoButtonSprite.color = UnityEngine.Color.grey;
		}

		if(AdManager.Instance.GetRewardAmount() != videoReward)
		{
			SetupTimeButton();
		}
	}

	void SetupTimeButton()
	{
		videoReward = AdManager.Instance.GetRewardAmount();
		float rewardAmount = videoReward;

		// The amount is treated as minutes: below 1 is shown as seconds, from 1 to below 60 as
		// minutes, and 60 or more as hours. For example, 0.5 gives 30 seconds and 90 gives 1.5
		// hours.
		bool seconds = (rewardAmount < 1);
		bool minutes = (rewardAmount >= 1 && rewardAmount < 60);

		string time;
		if(seconds)
		{
			rewardAmount = rewardAmount * 60;
			time = Language.Get("POPUP_GETPREMIUM_SECONDS");
			time = time.Replace("<SECONDS>", ""+rewardAmount);
		}
		else if (minutes)
		{
			time = Language.Get("POPUP_GETPREMIUM_MINUTES");
			time = time.Replace("<MINUTES>", ""+rewardAmount);
		}
		else
		{
			rewardAmount = rewardAmount / 60;
			time = Language.Get("POPUP_GETPREMIUM_HOURS");
			time = time.Replace("<HOURS>", ""+rewardAmount);
		}

		videoButtonLabel.text = Language.Get("POPUP_GETPREMIUM_VIDEO_TIME");
		videoButtonLabel.text = videoButtonLabel.text.Replace("<TIME>", time);
	}

	void UpdateTime()
	{
		if(!GameManager.Instance || !AdManager.Instance)
			return;
		System.DateTime timeNow = System.DateTime.UtcNow;
		unlockTimestamp = GameManager.Instance.GetCurrentUnlockTime();
		float totalTime = AdManager.Instance.GetWaitTime();

		if(unlockTimestamp > timeNow)
		{
			System.TimeSpan timeLeft = unlockTimestamp - timeNow;
			// InverseLerp from totalTime to 0 grows the fill as the wait runs out. With totalTime
			// 60 and 15 minutes left, the fill is 0.75; values outside that range clamp to 0 or 1.
			lockFill.fillAmount = Mathf.InverseLerp(totalTime, 0, (float)timeLeft.TotalMinutes);

			// Truncated TotalHours keeps waits longer than a day whole, so 26h 5m 30s gives 26, 5
			// and 30.
			int hours = (int)timeLeft.TotalHours;
			int minutes = timeLeft.Minutes;
			int seconds = timeLeft.Seconds;
			
			string time = Language.Get(timeHourID);
			string time2 = Language.Get(timeMinuteID);
			string time3 = Language.Get(timeSecondID);
			time = time.Replace(hourTag, hours.ToString());
			time2 = time2.Replace(minuteTag, minutes.ToString());
			time3 = time3.Replace(secondTag, seconds.ToString());

			// With hours left, it shows hours and minutes, or hours alone when minutes are zero.
			// Under an hour, it shows minutes and seconds, or seconds alone.
			if(hours > 0 && minutes != 0)
			{
				timeLabel.text = time + " " + time2;
			}
			else if(hours > 0 && minutes == 0)
			{
				timeLabel.text = time;
			}
			else if (minutes > 0)
			{
				timeLabel.text = time2 + " " + time3;
			}
			else
			{
				timeLabel.text = time3;
			}
		}
        else
        {
            // Once the unlock time has passed, the waiting animation is switched off.
            if (waitingAnimator && waitingAnimator.GetBool("Waiting"))
            {
                waitingAnimator.SetBool("Waiting", false);
            }
        }
	}

	void OnUIEvent (UIState purchaseState)
	{
		// Unity's equality treats a destroyed component as null, so events that arrive after
		// destruction are ignored.
		if(this == null)
			return;

		if (purchaseState == UIState.BoughtPremium)
		{
			waitingAnimator.SetBool("Waiting", false);
		}
	}

	#endregion

	#region Public Functions
	
	public void OnClickClose()
	{
		popup.PopOut();
	}

	public void OnClickBuy ()
	{
		TransactionManager.Instance.InitiatePurchase(premiumID);
	}

	public void OnClickPlayNow ()
	{
		popup.PopOut();
		if(GameManager.Instance.inMainMenu)
		{
			string unlocktimeLevelID = GameManager.Instance.unlockTimeLevelID;
			// The level loads only if its time unlock has passed; otherwise the popup just closes.
			if(GameManager.Instance.IsLevelTimeUnlocked(unlocktimeLevelID))
			{
				GameManager.Instance.currentLevelID = unlocktimeLevelID;
				GameManager.Instance.LoadLevel();
			}
		}
		else 
		{
			endScreen.OnClickNext();		
		}
	}

	public void OnClickWatchVideo ()
	{
		AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.time);
	}

	#endregion
}
