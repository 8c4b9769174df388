/*
 * Shows the name and picture of the most recently unlocked world when enabled. The picture is
 * loaded from Resources with a quality suffix and unloaded on disable. "Go there" stops the
 * particles, moves the end screen character and medal out, hides the banner, closes the popup and
 * loads world select; "Close" only closes the popup.
 */
using UnityEngine;

public class Popup_WorldUnlocked : MonoBehaviour 
{
	public UILabel worldNameLabel;
	public UITexture worldSprite;
	public ParticleSystem glowParticle;
	public ParticleSystem poffParticle;
	public EndscreenMedal endscreenMedal;
	
	private EndScreenCamera endScreenCamera;
	private Texture currentTexture;
	private Popup popup;
	
	void Start()
	{
		popup = GetComponent<Popup>();	
	}
	
	void OnDisable()
	{
		if (currentTexture){
			Resources.UnloadAsset(currentTexture);	
		}
	}
	
	void OnEnable()
	{
		// Looked up by name on each enable. If no object is found, endScreenCamera keeps its
		// earlier value.
		GameObject endScreenCam = GameObject.Find("EndScreenCamera");
		if (endScreenCam != null){
			endScreenCamera = endScreenCam.GetComponent<EndScreenCamera>();
		}
		
		// make sure particles are off
		glowParticle.Stop();	
		poffParticle.Stop();	
		
		int worldIndex = GameManager.Instance.GetLastUnlockedWorld();
		GameManager.World world = GameManager.Instance.GetWorld(worldIndex);
		// For index 0, the label and picture are left unchanged.
		if (worldIndex > 0){
			worldNameLabel.text = Language.Get(world.worldID.ToUpper());
			string quality = QualityManager.Instance.quality;
			// The path is "WorldSprites/" followed by the world's sprite name, with the quality
			// string appended directly and no separator.
			string spritePath = "WorldSprites/" + GameManager.Instance.worlds[GameManager.Instance.GetLastUnlockedWorld()].worldSprite + quality;
			worldSprite.mainTexture = Resources.Load(spritePath) as Texture;
			currentTexture = worldSprite.mainTexture;
		}
	}
	
	public void OnClickGoThere()
	{
		if (endScreenCamera){
			endScreenCamera.MoveOutCharacter();	
		}
		if (endscreenMedal){
			endscreenMedal.MoveOut(false);	
		}
		AdManager.Instance.HideBanner();
		glowParticle.Stop();	
		poffParticle.Stop();	
		popup.PopOut();
		GameManager.Instance.worldUnlocked = true;
		GameManager.Instance.LoadWorldSelect();
	}
	
	public void OnClickClose()
	{
		popup.PopOut();
	}
}
