// Stand-in for NGUI's UIButtonColor and UIButton: a button state, an enabled flag, and the onClick
// delegates that run when the host sends the object an OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state { get; set; } = State.Normal;
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool buttonEnabled = true;

	public bool isEnabled
	{
		get => enabled && buttonEnabled;
		set
		{
			buttonEnabled = value;
			state = value ? State.Normal : State.Disabled;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
