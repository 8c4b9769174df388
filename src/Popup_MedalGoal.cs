/*
 * Fills the medal goal popup each time it is enabled, from the goals and collected status that
 * GameManager reports. SetupGoals shows or hides each goal widget and writes its label. SetupPopup
 * then counts the enabled goal kinds, activates the layout at goalInfo index count minus one, and
 * moves each shown widget onto that layout's positions. Widgets are placed in a fixed order:
 * stars, score, time, sliders, gums, buttons, balloons, spiders, wheels. The nested serializable
 * classes hold inspector-set references to those widgets and layouts.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_MedalGoal : MonoBehaviour 
{
	public UILabel title;
	public MedalInfo medalInfo;
	public GameObject medalCollectedFrame;

	/// <summary>
	/// Assigned in Start; OnClickClose depends on it.
	/// </summary>
	private Popup popup;
	private bool initialized = false;
	
	void Start()
	{
		popup = GetComponent<Popup>();
	}
	
	void OnEnable()
	{
		// Rebuilt on every enable so that the popup reflects the current medal goals each time it
		// is shown.
		SetupPopup();
	}
	
	public void OnClickClose()
	{
		popup.PopOut();
	}
	
	void SetupPopup()
	{
		GameManager.Medal _medalGoals = GameManager.Instance.GetMedalGoals();
		// With no goals, the labels, title and layout keep whatever the previous showing left.
		if (_medalGoals == null){
			return;
		}
		
		SetupGoals(_medalGoals);
		// Both the title text and the collected frame follow this one flag.
		bool medalCollected = GameManager.Instance.GetMedalStatus();
		
		if (medalCollected){
			title.text = Language.Get("POPUP_MEDALGOAL_UNLOCKED");	
		}else{
			title.text = Language.Get("POPUP_MEDALGOAL");
		}
		medalCollectedFrame.SetActive(medalCollected);
		
		// figure out which goals to use
		int noOfGoals = 0;
		if (_medalGoals.starsAsGoal) noOfGoals++;
		if (_medalGoals.scoreAsGoal) noOfGoals++;
		if (_medalGoals.timeAsGoal) noOfGoals++;
		if (_medalGoals.useSliders) noOfGoals++;
		if (_medalGoals.useGums) noOfGoals++;
		if (_medalGoals.useButtons) noOfGoals++;
		if (_medalGoals.useBalloons) noOfGoals++;
		if (_medalGoals.useSpiders) noOfGoals++;
		if (_medalGoals.useWheels) noOfGoals++;
		
		// This only logs a warning. The code below still indexes goalInfo at noOfGoals - 1, so
		// goalInfo needs a layout entry for that count.
		if (noOfGoals > 3){
			Debug.LogWarning("More goals than 3 added, not supported.");
		}
		
		// turn on the right stars goal
		for (int i = 0; i < medalInfo.goalInfo.Count; i++){
			if (i == noOfGoals - 1){
				medalInfo.goalInfo[i].root.SetActive(true);	
			}else{
				medalInfo.goalInfo[i].root.SetActive(false);	
			}	
		}
		// These flags mark goal kinds that already have a position, so each kind takes only one.
		bool starGoalPos = false;
		bool scoreGoalPos = false;
		bool timeGoalPos = false;
		bool sliderGoalPos = false;
		bool gumGoalPos = false;
		bool buttonGoalPos = false;
		bool balloonGoalPos = false;
		bool spiderGoalPos = false;
		bool wheelGoalPos = false;
		// Each position goes to the first enabled, not yet placed kind in the if-chain order.
		// Example: with score and gums enabled and layout positions A and B, A goes to the score
		// root and B to the gum root. Positions beyond the number of enabled kinds match no branch
		// and are ignored.
		for (int i = 0; i < medalInfo.goalInfo[noOfGoals-1].positions.Count; i++){
			// The layout positions are Vector2, so the assignment to Vector3 gives z = 0.
			Vector3 pos = medalInfo.goalInfo[noOfGoals-1].positions[i];
			if (_medalGoals.starsAsGoal && !starGoalPos){
				// Only the star widget at index starGoal is moved, the same one SetupStarsGoal
				// left active.
				for (int j = 0; j < medalInfo.starGoals.Count; j++){
					if (j == _medalGoals.starGoal){
						medalInfo.starGoals[j].localPosition = pos;
						starGoalPos = true;
					}
				}
			}else if (_medalGoals.scoreAsGoal && !scoreGoalPos){
				medalInfo.scoreGoal.scoreRoot.localPosition = pos;
				scoreGoalPos = true;
			}else if (_medalGoals.timeAsGoal && !timeGoalPos){
				medalInfo.timeGoal.timeRoot.localPosition = pos;
				timeGoalPos = true;
			}else if (_medalGoals.useSliders && !sliderGoalPos){
				medalInfo.sliderGoal.sliderRoot.localPosition = pos;
				sliderGoalPos = true;
			}else if (_medalGoals.useGums && !gumGoalPos){
				medalInfo.gumGoal.gumRoot.localPosition = pos;
				gumGoalPos = true;
			}else if (_medalGoals.useButtons && !buttonGoalPos){
				medalInfo.buttonGoal.buttonRoot.localPosition = pos;
				buttonGoalPos = true;
			}else if (_medalGoals.useBalloons && !balloonGoalPos){
				medalInfo.balloonGoal.balloonRoot.localPosition = pos;
				balloonGoalPos = true;
			}else if (_medalGoals.useSpiders && !spiderGoalPos){
				medalInfo.spiderGoal.spiderRoot.localPosition = pos;
				spiderGoalPos = true;
			}else if (_medalGoals.useWheels && !wheelGoalPos){
				medalInfo.wheelGoal.wheelRoot.localPosition = pos;
				wheelGoalPos = true;
			}
		}
	}
	
	/// <summary>
	/// Formats seconds as m:ss. Example: timeGoal 125 gives minutes 2 and seconds 5, shown as
	/// "2:05" because {1:00} pads the seconds to two digits.
	/// </summary>
	void SetupTimeGoal(GameManager.Medal medal)
	{
		if (medal.timeAsGoal){
			medalInfo.timeGoal.timeRoot.gameObject.SetActive(true);
			// Convert to Minutes and Seconds
			int minutes = Mathf.FloorToInt(medal.timeGoal / 60f);
			// Flooring after subtracting the whole minutes drops any fraction of a second.
			int seconds = Mathf.FloorToInt(medal.timeGoal - minutes * 60);
			medalInfo.timeGoal.timeLabel.text = string.Format("{0:0}:{1:00}", minutes, seconds);
		}else{
			medalInfo.timeGoal.timeRoot.gameObject.SetActive(false);
		}
	}
	
	void SetupScoreGoal(GameManager.Medal medal)
	{
		if (medal.scoreAsGoal){
			medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(true);
			medalInfo.scoreGoal.scoreLabel.text = string.Empty + medal.scoreGoal;
		}else{
			medalInfo.scoreGoal.scoreRoot.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each special goal kind picks localized text by count (0, 1 or more) and puts the count in
	/// place of "&lt;AMOUNT&gt;". For example, sliders = 3 selects the plural text and inserts "3".
	/// </summary>
	void SetupSpecialGoals(GameManager.Medal medal)
	{
		// Sliders
		if (medal.useSliders){
			medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(true);
			string amount;
			if (medal.sliders == 0){
				amount = Language.Get("POPUP_MEDALGOAL_SLIDER_NONE");	
			}else if (medal.sliders == 1){
				amount = Language.Get("POPUP_MEDALGOAL_SLIDER_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_SLIDER_PLURAL");
			}
			medalInfo.sliderGoal.sliderLabel.text = amount.Replace("<AMOUNT>", medal.sliders.ToString());
		}else{
			medalInfo.sliderGoal.sliderRoot.gameObject.SetActive(false);
		}

		// Buttons
		if (medal.useButtons){
			medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(true);
			string amount;
			if (medal.buttons == 0){
				amount = Language.Get("POPUP_MEDALGOAL_BUTTON_NONE");	
			}else if (medal.buttons == 1){
				amount = Language.Get("POPUP_MEDALGOAL_BUTTON_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_BUTTON_PLURAL");
			}
			medalInfo.buttonGoal.buttonLabel.text = amount.Replace("<AMOUNT>", medal.buttons.ToString());
		}else{
			medalInfo.buttonGoal.buttonRoot.gameObject.SetActive(false);
		}
		
		// Gums
		if (medal.useGums){
			medalInfo.gumGoal.gumRoot.gameObject.SetActive(true);
			string amount;
			if (medal.gums == 0){
				amount = Language.Get("POPUP_MEDALGOAL_GUM_NONE");	
			}else if (medal.gums == 1){
				amount = Language.Get("POPUP_MEDALGOAL_GUM_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_GUM_PLURAL");
			}
			medalInfo.gumGoal.gumLabel.text = amount.Replace("<AMOUNT>", medal.gums.ToString());
		}else{
			medalInfo.gumGoal.gumRoot.gameObject.SetActive(false);
		}
		
		// Baloons
		if (medal.useBalloons){
			medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(true);
			string amount;
			if (medal.balloons == 0){
				amount = Language.Get("POPUP_MEDALGOAL_BALLOON_NONE");	
			}else if (medal.balloons == 1){
				amount = Language.Get("POPUP_MEDALGOAL_BALLOON_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_BALLOON_PLURAL");
			}
			medalInfo.balloonGoal.balloonLabel.text = amount.Replace("<AMOUNT>", medal.balloons.ToString());
		}else{
			medalInfo.balloonGoal.balloonRoot.gameObject.SetActive(false);
		}
		
		// Spiders
		if (medal.useSpiders){
			medalInfo.spiderGoal.spiderRoot.gameObject.SetActive(true);
			string amount;
			if (medal.spiders == 0){
				amount = Language.Get("POPUP_MEDALGOAL_SPIDER_NONE");	
			}else if (medal.spiders == 1){
				amount = Language.Get("POPUP_MEDALGOAL_SPIDER_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_SPIDER_PLURAL");
			}
			medalInfo.spiderGoal.spiderLabel.text = amount.Replace("<AMOUNT>", medal.spiders.ToString());
		}else{
			medalInfo.spiderGoal.spiderRoot.gameObject.SetActive(false);
		}
		
		// Wheels
		if (medal.useWheels){
			medalInfo.wheelGoal.wheelRoot.gameObject.SetActive(true);
			string amount;
			if (medal.wheels == 0){
				amount = Language.Get("POPUP_MEDALGOAL_WHEEL_NONE");	
			}else if (medal.wheels == 1){
				amount = Language.Get("POPUP_MEDALGOAL_WHEEL_SINGULAR");
			}else{
				amount = Language.Get("POPUP_MEDALGOAL_WHEEL_PLURAL");
			}
			medalInfo.wheelGoal.wheelLabel.text = amount.Replace("<AMOUNT>", medal.wheels.ToString());
		}else{
			medalInfo.wheelGoal.wheelRoot.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Activates only the star widget whose index equals starGoal, and none when stars are not a
	/// goal.
	/// </summary>
	void SetupStarsGoal(GameManager.Medal medal)
	{
		for (int i = 0; i < medalInfo.starGoals.Count; i++){
			medalInfo.starGoals[i].gameObject.SetActive(medal.starGoal == i && medal.starsAsGoal);
		}
	}
	
	/// <summary>
	/// Sets the visibility and text of every goal kind; SetupPopup positions the visible widgets
	/// afterwards.
	/// </summary>
	void SetupGoals(GameManager.Medal medal)
	{
		SetupTimeGoal(medal);
		SetupStarsGoal(medal);
		SetupScoreGoal(medal);
		SetupSpecialGoals(medal);
	}
	
	[System.Serializable]
	public class MedalInfo{
		/// <summary>
		/// Layouts indexed by the number of enabled goal kinds minus one.
		/// </summary>
		public List<GoalInfo> goalInfo;
		public TimeInfo timeGoal;
		public ScoreInfo scoreGoal;
		/// <summary>
		/// Indexed by the medal's starGoal value.
		/// </summary>
		public List<Transform> starGoals;
		public SliderInfo sliderGoal;
		public GumInfo gumGoal;
		public ButtonInfo buttonGoal;
		public BalloonInfo balloonGoal;
		public SpiderInfo spiderGoal;
		public WheelInfo wheelGoal;
	}
	
	[System.Serializable]
	public class TimeInfo{
		public Transform timeRoot;
		public UILabel timeLabel;
	}
	
	[System.Serializable]
	public class ScoreInfo{
		public Transform scoreRoot;
		public UILabel scoreLabel;
	}
	
	[System.Serializable]
	public class GoalInfo{
		public GameObject root;
		public List<Vector2> positions;
	}
	
	[System.Serializable]
	public class SliderInfo{
		public Transform sliderRoot;
		public UILabel sliderLabel;
	}
	
	[System.Serializable]
	public class GumInfo{
		public Transform gumRoot;
		public UILabel gumLabel;
	}
	
	[System.Serializable]
	public class BalloonInfo{
		public Transform balloonRoot;
		public UILabel balloonLabel;
	}

	[System.Serializable]
	public class ButtonInfo{
		public Transform buttonRoot;
		public UILabel buttonLabel;
	}
	
	[System.Serializable]
	public class SpiderInfo{
		public Transform spiderRoot;
		public UILabel spiderLabel;
	}
	
	[System.Serializable]
	public class WheelInfo{
		public Transform wheelRoot;
		public UILabel wheelLabel;
	}
}
