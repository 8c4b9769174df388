// On the object "FontSwitcher": points the labels' reference font atlas at the font that the current language needs (e.g. ZH).
using UnityEngine;
using System.Collections.Generic;

public class FontSwitcher : MonoBehaviour
{
	public UIAtlas referenceFontAtlas;
	public UIAtlas defaultFontAtlas;
	public UIAtlas languageFontAtlas;
	public List<LanguageCode> languagesWithOwnFont = new List<LanguageCode>() { LanguageCode.ZH };

	private UIAtlas currentFontAtlas;

	void Start()
	{
		SetLanguageFont(true);
	}

	//Swap the font for the current language; force applies it even if the font is already the right one
	public void SetLanguageFont(bool force)
	{
		UIAtlas fontAtlas = defaultFontAtlas;
		if (languagesWithOwnFont.Contains(Language.CurrentLanguage()))
		{
			fontAtlas = languageFontAtlas;
		}

		if ((fontAtlas == currentFontAtlas && !force) || !referenceFontAtlas)
			return;

		currentFontAtlas = fontAtlas;
		referenceFontAtlas.replacement = fontAtlas;
		referenceFontAtlas.MarkAsChanged();
	}
}
