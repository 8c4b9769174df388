/*
 * Spider-pressed button: a Spider entering its trigger calls ButtonIn on the parent
 * ActivatorObject, lights onLight and plays the press sound, and leaving calls ButtonOut and
 * reverses both.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ActivatorButtonSpider : MonoBehaviour
{
	public GameObject onLight;

	string buttonInSound = "sfx_activator_button_in";
	string buttonOutSound = "sfx_activator_button_out";

	int spidersInTrigger;
	ActivatorObject activator;

	GameplayManager gameplayManager;
	bool usedOnce;

	void Start()
	{
		Messenger.AddListener<GameplayState>("Gameplay Event", OnGameEvent);

		GameObject gameplayManagerObj = GameObject.Find("_GameplayManager");
		if (gameplayManagerObj)
			gameplayManager = gameplayManagerObj.GetComponent<GameplayManager>();

		activator = transform.parent.GetComponent<ActivatorObject>();
		onLight.SetActive(false);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// Entries only count while the total is zero, so it never exceeds one and the first Spider
		// to leave releases the button.
		if (col.CompareTag("Spider") && spidersInTrigger <= 0)
		{
			spidersInTrigger++;
			activator.ButtonIn();

			// light
			onLight.SetActive(true);

			if (!usedOnce)
			{
				usedOnce = true;
				if (gameplayManager)
					gameplayManager.UsedButton();
			}

			MasterAudio.PlaySound(buttonInSound);
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.CompareTag("Spider"))
		{
			spidersInTrigger--;
			if (spidersInTrigger <= 0)
			{
				activator.ButtonOut();

				// light
				onLight.SetActive(false);

				MasterAudio.PlaySound(buttonOutSound);

				spidersInTrigger = 0;
			}
		}
	}

	void OnGameEvent(GameplayState state)
	{
		if (this == null)
			return;

		// Restart and death clear the count and the light without calling ButtonOut.
		switch (state)
		{
			case GameplayState.restart:
			case GameplayState.died:
			{
				spidersInTrigger = 0;
				usedOnce = false;
				onLight.SetActive(false);
			}
			break;
		}
	}
}
