/*
 * Swaps a menu element's default object for a seasonal asset from SeasonManager. The first check
 * runs on the first Update, and later checks run on each enable. When no theme is current, the
 * asset is attached under this transform; when the season changes or none is active, it is removed
 * and the default is restored.
 */
using UnityEngine;

public class SeasonMenuReskinn : MonoBehaviour 
{
	public SeasonManager.ResourcePlacement placement;
	public GameObject defaultAsset;
	private GameObject themeAsset;
	private string currentThemeId;
	private bool checkedOnStart = false;
	
	void Update()
	{
		if (!checkedOnStart){
			checkedOnStart = true;
			CheckSeason();
		}
	}
	
	void OnEnable()
	{
		if (checkedOnStart){
			CheckSeason();
		}
	}
	
	void CheckSeason()
	{
		if (SeasonManager.Instance){
			SeasonManager seasonManager = SeasonManager.Instance;
			if (seasonManager.IsAnySeasonActive()){
				SeasonManager.Season season = seasonManager.GetActiveSeason();
				// check for current theme asset
				if (string.IsNullOrEmpty(currentThemeId)){
					themeAsset = seasonManager.GetMenuAsset(placement);
					if (themeAsset != null){
						defaultAsset.SetActive(false);
						themeAsset.transform.parent = transform;
						themeAsset.transform.localScale = Vector3.one;
						// This sets the world position to the origin, not the local position.
						themeAsset.transform.position = Vector3.zero;
						currentThemeId = season.seasonId;
					}else{
						defaultAsset.SetActive(true);
					}
				}else{
					// A season change only removes the old asset. The new season's asset is
					// attached on the next check, at the next enable.
					if (season.seasonId != currentThemeId){
						// remove the old asset
						DestroyTheme();
					}
				}
			}else{
				if (themeAsset){
					DestroyTheme();
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing currentThemeId lets the next CheckSeason attach a fresh asset.
	/// </summary>
	private void DestroyTheme()
	{
		defaultAsset.SetActive(true);
		currentThemeId = string.Empty;
		if (themeAsset != null){
			Destroy(themeAsset);
			Resources.UnloadUnusedAssets();
		}
	}
}
