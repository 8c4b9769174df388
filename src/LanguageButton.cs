/*
 * Holds a languageCode string set in the inspector and has no behavior of its own.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour {

	public string languageCode;
}
