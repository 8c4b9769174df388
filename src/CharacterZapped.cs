/*
 * Drives the character's electrocution look: a swapped texture on the character mesh, a glow, a
 * spark at the tongue base, and a second curve mesh that copies the tongue's shape. Start finds
 * sibling renderers by fixed child paths and hides the effects. StartZapp turns the effects on,
 * and EndZapp turns them off and plays dust and steam. Reset starts a per-frame fade of
 * _BurnDegree, which calls Restart when it reaches zero; a restart gameplay event calls Restart
 * directly.
 */
using UnityEngine;

public class CharacterZapped : MonoBehaviour {
	
	private SpriteRenderer startCap;
	private SpriteRenderer endCap;
	private Renderer tongueRenderer;

	private Texture defaultTexture;
	public Texture zappedTexture;
	public Color tongueColor;

	public GameObject glowParticle;
	public GameObject tongueSparkParticle;
	public GameObject steamObject;
	public ParticleSystem dustParticle;
	
	private Transform tongueStart;
	
	private bool fadeOut;
	
	private CurveLineRenderer zappedTongue, tongueCord;
	
	private SkinnedMeshRenderer characterRenderer;
	public Material[] characterMaterials = new Material[2];

	// Use this for initialization
	void Start () {

		Messenger.AddListener<GameplayState>( "Gameplay Event", OnGameEvent);

		// These Find paths tie the component to a fixed hierarchy: a sibling Animator/Mesh, a
		// sibling Tongue with TongueStart, StartCap and EndCap children, and a child ZappedTongue.
		// If one is missing, the lookup throws here.
		characterRenderer = this.transform.parent.Find("Animator/Mesh").GetComponent<SkinnedMeshRenderer>();
		zappedTongue = this.transform.Find("ZappedTongue").GetComponent<CurveLineRenderer>();
		tongueCord = this.transform.parent.Find("Tongue").GetComponent<CurveLineRenderer>();
		
		// Reading Renderer.materials gives this renderer its own material instances, so the later
		// texture and float changes affect only this character. The default texture is captured
		// once from the first material.
		characterMaterials = characterRenderer.materials;
		defaultTexture = characterMaterials[0].GetTexture("_MainTex");
		
		tongueStart = this.transform.parent.Find("Tongue/TongueStart").transform;
		
		startCap = this.transform.parent.Find("Tongue/StartCap").GetComponent<SpriteRenderer>();
		endCap = this.transform.parent.Find("Tongue/EndCap").GetComponent<SpriteRenderer>();
		tongueRenderer = this.transform.parent.Find("Tongue").GetComponent<Renderer>();
		
		glowParticle.SetActive(false);
		tongueSparkParticle.SetActive(false);
		zappedTongue.gameObject.SetActive(false);
		steamObject.SetActive(false);
	
	}
	
	// Update is called once per frame
	void Update () {

		if(tongueSparkParticle.activeSelf)
		{
			this.tongueSparkParticle.transform.position = tongueStart.position;
		}
		
		// ClearVertices must run before SetVertices, which appends, so the copy is rebuilt from
		// the tongue cord's current points each frame.
		if(zappedTongue.gameObject.activeSelf)
		{
			zappedTongue.ClearVertices();
			zappedTongue.SetVertices(tongueCord.GetVerticies());
			zappedTongue.Rebuild(true);
		}
		
		if(fadeOut)
		{
			// Subtracting the frame time each frame takes a burn degree of 1, as set by EndZapp,
			// down to 0 in about one second. At that point the fade stops and Restart restores the
			// default look.
			float currentBurnDegree = characterRenderer.materials[0].GetFloat("_BurnDegree");
			currentBurnDegree = Mathf.Clamp01(currentBurnDegree - Time.deltaTime);
			characterRenderer.materials[0].SetFloat("_BurnDegree", currentBurnDegree);
			characterRenderer.materials[1].SetFloat("_BurnDegree", currentBurnDegree);
			
			if(currentBurnDegree == 0f)
			{
				fadeOut = false;
				Restart();
			}
		}
	}
	
	public void StartZapp()
	{
		glowParticle.SetActive(true);
		this.tongueSparkParticle.SetActive(true);
		this.zappedTongue.gameObject.SetActive(true);

		TransitionManager.Instance.StartZapp();
		
		// The copy is also built here, so it matches the tongue in the same frame it appears.
		zappedTongue.ClearVertices();
		zappedTongue.SetVertices(tongueCord.GetVerticies());
		zappedTongue.Rebuild(true);
		
		characterRenderer.materials[0].SetTexture("_MainTex", zappedTexture);
		characterRenderer.materials[1].SetTexture("_MainTex", zappedTexture);
		
		characterRenderer.materials[0].SetFloat("_Blend", 10f);
		characterRenderer.materials[1].SetFloat("_Blend", 10f);

		characterRenderer.materials[0].SetFloat("_BurnDegree", 0f);
		characterRenderer.materials[1].SetFloat("_BurnDegree", 0f);
		
		// The caps and tongue body change their sharedMaterial, so the blend color reaches every
		// renderer that uses those materials, not just this character.
		startCap.sharedMaterial.SetColor("_BlendColor", tongueColor);
		endCap.sharedMaterial.SetColor("_BlendColor", tongueColor);
		tongueRenderer.sharedMaterial.SetColor("_BlendColor", tongueColor);
	}
	
	public void EndZapp()
	{
		glowParticle.SetActive(false);
		this.tongueSparkParticle.SetActive(false);
		this.zappedTongue.gameObject.SetActive(false);

		TransitionManager.Instance.EndZapp();
		
		characterRenderer.materials[0].SetTexture("_MainTex", defaultTexture);
		characterRenderer.materials[1].SetTexture("_MainTex", defaultTexture);

		// EndZapp leaves fadeOut false, so the burn degree stays at 1 until Reset starts the fade.
		characterRenderer.materials[0].SetFloat("_BurnDegree", 1f);
		characterRenderer.materials[1].SetFloat("_BurnDegree", 1f);
		
		startCap.sharedMaterial.SetColor("_BlendColor", Color.white);
		endCap.sharedMaterial.SetColor("_BlendColor", Color.white);
		tongueRenderer.sharedMaterial.SetColor("_BlendColor", Color.white);
		
		this.dustParticle.gameObject.SetActive(true);
		this.dustParticle.Play();
		this.steamObject.SetActive(true);
	}
	
	public void Reset()
	{
		fadeOut = true;		
	}
	
	void OnGameEvent(GameplayState state)
	{
		//is the character still alive?
		if(this == null) return;
		if(state == GameplayState.restart)
		{
			Restart();
		}
	}

	void Restart()
	{
		// Restart is reached both from the finished fade and from the restart event. Clearing
		// fadeOut stops an unfinished fade from calling it a second time.
		fadeOut = false;
		glowParticle.SetActive(false);
		this.tongueSparkParticle.SetActive(false);
		this.zappedTongue.gameObject.SetActive(false);
		this.steamObject.SetActive(false);
		
		this.dustParticle.Stop();
		this.dustParticle.gameObject.SetActive(false);
		
		characterRenderer.materials[0].SetTexture("_MainTex", defaultTexture);
		characterRenderer.materials[1].SetTexture("_MainTex", defaultTexture);
		characterRenderer.materials[0].SetFloat("_BurnDegree", 0f);
		characterRenderer.materials[1].SetFloat("_BurnDegree", 0f);
		
		startCap.sharedMaterial.SetColor("_BlendColor", Color.white);
		endCap.sharedMaterial.SetColor("_BlendColor", Color.white);
		tongueRenderer.sharedMaterial.SetColor("_BlendColor", Color.white);
	}
}
