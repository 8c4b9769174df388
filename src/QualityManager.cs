/*
 * Picks HD or SD art at startup and points NGUI reference atlases at the matching resource
 * versions. Awake derives the suffix stored in quality and backgroundQuality from the device's
 * texture limit, stencil support and screen height. It keeps the object across scene loads and
 * calls SetupAtlases, which loads each atlas under Resources/Atlas with that suffix and then loads
 * the main menu texture. GoToIngame unloads that texture and GoToMainMenu loads it again, so the
 * two bracket gameplay. SetupLowAtlasData, run from the component's context menu, rebuilds each SD
 * atlas from its HD counterpart at half size.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualityManager : MonoBehaviour {

    public static QualityManager Instance { get; private set; }

    /// <summary>
    /// Suffix appended to atlas names when loading, "_HD" or "_SD"; set in Awake.
    /// </summary>
    public string quality;
    public string backgroundQuality;

    public enum ResolutionType
    {
        High,
        Low
    }
    public ResolutionType currentResolution;

    [System.Serializable]
    public class AtlasSetting
    {
        /*
         * Name of atlas
         * 
         * for example:
         * MainMenu will result in:
         * MainMenu_HD and
         * MainMenu_SD
         * 
         * both intances of the same atlas
         * 
         * all atlases must follow this conentionm
         */
        public string name;
        /// <summary>
        /// The atlas widgets reference; its replacement is swapped to the loaded HD or SD atlas.
        /// </summary>
        public UIAtlas referenceAtlas;
    }

    public List<AtlasSetting> atlases;

    /// <summary>
    /// When set in the Inspector, HD is chosen even on devices that would otherwise get SD.
    /// </summary>
    public bool forceHighRes;

	// Use this for initialization
	void Awake () 
    {
        Instance = this;

        DontDestroyOnLoad(this);

        int screenSizeLimit = 1024;

        bool forceLowres = false;
        bool darwinHighress = false;

        // Devices limited to 2048-pixel textures or lacking stencil support are pushed to SD
        // unless forceHighRes is set.
        if (SystemInfo.maxTextureSize <= 2048 || SystemInfo.supportsStencil == 0)
        {
            forceLowres = true;
        }

        // This is the limit the comparison below uses; the screen height must be strictly greater,
        // so 1536 gives HD on a capable device while exactly 1280 gives SD.
        screenSizeLimit = 1280;

        //force highres is highest priority
        if (forceHighRes)
        {
            currentResolution = ResolutionType.High;
            quality = "_HD";
            backgroundQuality = "_HD";
        }
        else if (NGUITools.screenSize.y > screenSizeLimit && !forceLowres)
        {
            currentResolution = ResolutionType.High;
            quality = "_HD";

            if (darwinHighress)
            {
                backgroundQuality = "_SD";
            }
            else
            {
                backgroundQuality = "_HD";
            }            
        }
        else
        {
            currentResolution = ResolutionType.Low;
            quality = "_SD";
            backgroundQuality = "_SD";
        }

        if (string.IsNullOrEmpty(quality))
        {
            quality = "_HD";
        }

        if (string.IsNullOrEmpty(backgroundQuality))
        {
            backgroundQuality = "_HD";
        }

        SetupAtlases(currentResolution == ResolutionType.High);
	}



    /*
     * go through all atlases and replace them with the HD or the SD version
     * depending on the given device resolution
     * 
     */
    public void SetupAtlases(bool highres)
    {
        for(int i = 0; i < atlases.Count; i++)
        {
            // Resolves to Atlas/<name>_HD or Atlas/<name>_SD, so each atlas's resources must
            // follow that naming.
            UIAtlas newAtlasVersion = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + quality, typeof(UIAtlas));

            atlases[i].referenceAtlas.replacement = newAtlasVersion;
            // Tells NGUI the atlas changed so widgets using the reference redraw with the new one.
            atlases[i].referenceAtlas.MarkAsChanged();
        }

        GoToMainMenu();
    }

    public void GoToMainMenu()
    {
        for (int i = 0; i < atlases.Count; i++)
        {
            if(atlases[i].name == "MainMenu")
            {
                atlases[i].referenceAtlas.spriteMaterial.mainTexture = (Texture)Resources.Load("Atlas/MainMenu" + quality, typeof(Texture));
            }
        }
    }

    public void GoToIngame()
    {
        for (int i = 0; i < atlases.Count; i++)
        {
            if (atlases[i].name == "MainMenu")
            {
                // Frees the menu texture while in game; until GoToMainMenu runs again the MainMenu
                // atlas has no texture.
                Resources.UnloadAsset(atlases[i].referenceAtlas.spriteMaterial.mainTexture);
                atlases[i].referenceAtlas.spriteMaterial.mainTexture = null;
            }
        }
    }

    [ContextMenu("Setup Lowres Data")]
    public void SetupLowAtlasData()
    {
        for (int i = 0; i < atlases.Count; i++)
        {
            UIAtlas lowres = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + "_SD", typeof(UIAtlas));
            UIAtlas highres = (UIAtlas)Resources.Load("Atlas/" + atlases[i].name + "_HD", typeof(UIAtlas));

            // Works on a copy so the loaded HD texture itself is not resized.
            Texture2D copy = Instantiate(highres.texture) as Texture2D;
            TextureScale.Bilinear(copy, (int)(copy.width * 0.5f), (int)(copy.height * 0.5f));

            // Written into the project's Resources/Atlas folder beside the HD file, overwriting
            // any earlier SD image of that name.
            ES2.SaveImage(copy, Application.dataPath + "/Resources/Atlas/" + atlases[i].name + "_SD.png");

            lowres.pixelSize = 1.0f;
            
            List<UISpriteData> sprites = new List<UISpriteData>();

            for (int n = 0; n < highres.spriteList.Count; n++)
            {
                UISpriteData d = new UISpriteData();

                d.name = highres.spriteList[n].name;
                // Each value is halved and rounded up, so a width of 75 becomes 38 and an x of 101
                // becomes 51.
                d.width = Mathf.CeilToInt(highres.spriteList[n].width * 0.5f);
                d.height = Mathf.CeilToInt(highres.spriteList[n].height * 0.5f);
                d.x = Mathf.CeilToInt(highres.spriteList[n].x * 0.5f);
                d.y = Mathf.CeilToInt(highres.spriteList[n].y * 0.5f);
                d.borderBottom = Mathf.CeilToInt(highres.spriteList[n].borderBottom * 0.5f);
                d.borderLeft = Mathf.CeilToInt(highres.spriteList[n].borderLeft * 0.5f);
                d.borderRight = Mathf.CeilToInt(highres.spriteList[n].borderRight * 0.5f);
                d.borderTop = Mathf.CeilToInt(highres.spriteList[n].borderTop * 0.5f);


                d.paddingBottom = Mathf.CeilToInt(highres.spriteList[n].paddingBottom * 0.5f);
                d.paddingLeft = Mathf.CeilToInt(highres.spriteList[n].paddingLeft * 0.5f);
                d.paddingRight = Mathf.CeilToInt(highres.spriteList[n].paddingRight * 0.5f);
                d.paddingTop = Mathf.CeilToInt(highres.spriteList[n].paddingTop * 0.5f);

                sprites.Add(d);
            }
            

            lowres.spriteList.Clear();
            lowres.spriteList = sprites;

            // A pixel size of 2 draws the half-size sprites at double scale, so they cover the
            // same screen area as the HD ones.
            lowres.pixelSize = 2.0f;
        }
    }
}
