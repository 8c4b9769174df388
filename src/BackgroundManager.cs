/*
 * Moves the background camera toward named positions collected from the children of positionRoot,
 * or places it there instantly. Update eases the camera to the target, records the name of the
 * reached position, and turns on the logo animation near MainMenu. The logo animator is chosen by
 * language. On the first move to MainMenu an interstitial is shown. Cross-promotion sessions start
 * when the app resumes, and a creative is shown one second after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Noodle.Gdpr;

public class BackgroundManager : MonoBehaviour {

	public Transform backgroundCamera;
	public Transform positionRoot;

	public Animator defaultLogoAnimator;
	public Animator chineseLogoAnimator;

	private bool tokenSent = false;

	public float speed = 0.2f;

	public List<BackgroundPosition> backgroundPositions = new List<BackgroundPosition>();

	string m_activePositionName;
	public string activePositionName {
		get {
			return m_activePositionName;
		}
		set {
			m_activePositionName = value;
		}
	}
	public bool movingToTarget;

	bool m_move;
	/// <summary>
	/// Writing this also sets the public movingToTarget, so the two fields stay in step.
	/// </summary>
	bool move
	{
		get {
			return m_move;
		}
		set {
			movingToTarget = value;
			m_move = value;
		}
	}

	bool hasShownAd = false;

	Animator activeAnimator;

	Vector3 target;


	void Awake () {

		if (GameManager.Instance) {
			GameManager.Instance.backgroundManager = this;
		}

		// The result includes positionRoot itself, which is skipped, and nested descendants. Each
		// child's name is used as a position name.
		Transform[] allTransforms = positionRoot.GetComponentsInChildren<Transform> ();
		foreach (Transform t in allTransforms){
			if(t != positionRoot) {
				var newPos = new BackgroundPosition();
				newPos.name = t.name;
				newPos.transform = t;
				backgroundPositions.Add(newPos);
			}
		}
		// If no child is named Startup, the camera stays where it is.
		TeleportToPosition ("Startup");
	}

	void Start() {

		SetupLogos (Language.CurrentLanguage (), false);
		StartCoroutine(ShowNoodleNewsCreative());
	}
	void Update(){

		if (move) {
			float mag = (target - backgroundCamera.position).magnitude;

			// The step scales with the remaining distance, so the camera slows as it arrives. For
			// example, with speed 0.2, a distance of 10 and deltaTime 0.02, the camera moves 0.04.
			backgroundCamera.position = Vector3.MoveTowards (backgroundCamera.position, target, speed * Time.deltaTime  * mag);

			float distance = Vector3.Distance(backgroundCamera.position, target);

			if (distance <= 0.001f) {
				activePositionName = GetTargetName (target);
				move = false;
			} else if (distance <= 0.05f && !UIManager.Instance.camerasEnabled) {
				activePositionName = GetTargetName (target);
				movingToTarget = false;
				UIManager.Instance.UnblockAll ();
			}

			// The logo becomes active once the camera is within 0.2 of MainMenu.
			if(!activeAnimator.GetBool("Active") && GetTargetName(target) == "MainMenu" && distance <= 0.2f){
				activeAnimator.SetBool("Active", true);
			}
		}
	}


	public void MoveToPosition(string positionName){
		
		// The loop does not break, so with duplicate names the last match wins.
		for (int i = 0; i < backgroundPositions.Count; i++) {
			if (positionName == backgroundPositions [i].name) {
				target = GetPos( backgroundPositions [i].transform.position);
				move = true;

				// hasShownAd limits the interstitial to one per instance.
				if (positionName == "MainMenu" && !hasShownAd) {
					AdManager.Instance.ShowInterstitial ("main-menu");
					hasShownAd = true;
				}
			}
		}
	}

	public void TeleportToPosition(string positionName){
		for (int i = 0; i < backgroundPositions.Count; i++) {
			if (positionName == backgroundPositions [i].name) {
				Vector3 pos = GetPos( backgroundPositions [i].transform.position);
				activePositionName = backgroundPositions[i].name;
				backgroundCamera.position = pos;
				move = false;
			}
		}
	}


	public void ChangedLanguage(LanguageCode code){
		SetupLogos (code, true);
	}

	void SetupLogos(LanguageCode code, bool setToIdle){
		if (code == LanguageCode.ZH)
			activeAnimator = chineseLogoAnimator;
		else
			activeAnimator = defaultLogoAnimator;

		// Only the chosen language's logo is shown.
		chineseLogoAnimator.gameObject.SetActive (activeAnimator == chineseLogoAnimator);
		defaultLogoAnimator.gameObject.SetActive (activeAnimator == defaultLogoAnimator);
	}
		
	Vector3 GetPos(Vector3 position){
		// The camera's own z is kept, so only x and y change.
		Vector3 pos = new Vector3 (position.x, position.y, backgroundCamera.transform.position.z);
		return pos;
	}

	string GetTargetName(Vector3 targetPosition){

		for (int i = 0; i < backgroundPositions.Count; i++) {
			// This matches targets built by GetPos, using Unity's approximate Vector3 equality. It
			// returns null if no position matches.
			if (targetPosition == GetPos (backgroundPositions [i].transform.position)) {
				return backgroundPositions [i].name;
			}
		}
		return null;
	}

   

	void OnApplicationPause(bool paused)
	{
		try {
			if(!paused){
				// This runs on resume only. Any exception is logged instead of being thrown.
				NoodleNewsClient.StartSession("google" ,Gdpr.IsTrackingAllowed);
			}
		} 
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	IEnumerator ShowNoodleNewsCreative()
	{
        yield return new WaitForSeconds(1f);
        bool didShowPush = NoodleNewsClient.ShowPushCampaign();
        // The creative is shown only if no push campaign was shown.
        if (!didShowPush) {
            NoodleNewsClient.ShowCreative();
        }
    }

	IEnumerator CheckNotifications()
	{
		for (;;)
		{
			yield return new WaitForSeconds (5f);
		}
	}

	[System.Serializable]
	public class BackgroundPosition {

		public Transform transform;
		public string name;

	}


}
