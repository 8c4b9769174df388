/*
 * Shows one button per language, disabling the button for the current language and showing its
 * active sprite. Choosing another language switches it, updates the fonts and then refreshes the
 * buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_ChangeLanguage : MonoBehaviour 
{
	[System.Serializable]
	public class LanguageButton
	{
		public string languageCode;
		public UIButton button;
		public UISprite activeSprite;
	}
	public List<LanguageButton> languageButtons;

	private string currentLanguage;
	private Popup popup;
	private FontSwitcher fontSwitcher;

	#region MonoFunctions
	
	void Start ()
	{
		fontSwitcher = GameObject.Find("FontSwitcher").GetComponent<FontSwitcher>();
		popup = GetComponent<Popup>();
	}

	#endregion
	
	#region Public Functions

	public void OnClickClose()
	{
		popup.PopOut();
	}

	void OnEnable()
	{
		SetupButtons();
	}
	
	public void ClickLanguage(string languageCode)
	{
		Language.SwitchLanguage(languageCode);
		fontSwitcher.SetLanguageFont(false);
		SetupButtons ();
	}

	#endregion

	#region Private Functions

	private void SetupButtons()
	{
		currentLanguage = Language.CurrentLanguage().ToString();

		for(int i = 0; i < languageButtons.Count; i++)
		{
			// The match is an exact string comparison with the text of Language.CurrentLanguage().
			// If no code matches, every button stays clickable and no active sprite is shown.
			if(languageButtons[i].languageCode == currentLanguage)
			{
				languageButtons[i].button.isEnabled = false;
				languageButtons[i].activeSprite.enabled = true;
			}
			else
			{
				languageButtons[i].button.isEnabled = true;
				languageButtons[i].activeSprite.enabled = false;
			}
		}
	}

	#endregion
}
