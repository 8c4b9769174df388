/*
 * Holds inspector debug flags and exposes the most recently awoken instance through a static
 * property. Awake records whether the active scene is named UI and clears saveSolution.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugSettings : MonoBehaviour {

	public bool showDebugSettingsButton;
	public bool saveSolution;
	public bool saveMedalSolution;
	public bool forceSaveSolution;
	public bool hideIngameUI;

	private bool loadedFromStartup;

	public static DebugSettings Instance {
		get;
		private set;
	}

	void Awake() {
		Instance = this;
		if (SceneManager.GetActiveScene().name == "UI") {
			loadedFromStartup = true;
		}
		else {
			loadedFromStartup = false;
		}

		saveSolution = false;

		if (!loadedFromStartup) {
			saveSolution = false;
		}
	}
	
}
