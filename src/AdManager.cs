/*
 * Connects the game to an Android host activity for ads, payments and quitting, and looks up
 * per-level wait times and rewards in a serialized world/level list. Outgoing requests go through
 * loadAd, pay and QuitGame, which call methods by name on the current UnityPlayer activity.
 * Results come back into the public On... methods as string ids. A rewarded video is paid out by
 * VideoWatched using the type stored by PlayVideoAd, so PlayVideoAd has to run before the success
 * callback arrives. Static helpers log or toggle objects in a hierarchy by name, and AddExMoney
 * credits purchases listed as comma-separated ids.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Heyzap;

/// <summary>
/// One instance is kept across scene loads, and the static Instance points at whichever object last
/// ran Awake.
/// </summary>
public class AdManager : MonoBehaviour {

    static AdManager instance;

    public static AdManager Instance
    {
        get { return instance; }
        // Only this class can assign Instance, and Awake is where it does so.
        private set { instance = value; }
    }
    
    /// <summary>
    /// The lookup methods search this list by worldId and then by levelId; if the list is empty,
    /// every lookup falls back to 10.
    /// </summary>
    public List<WorldItem> worldTimes = new List<WorldItem>();

    public enum RewardedVideoType { time, lightbulb }
    /// <summary>
    /// Last known reward amount, set in Awake and replaced by VideoWatched when a lookup returns a
    /// different nonzero value.
    /// </summary>
    float rewardAmount;
    string remoteDataJSON;

    bool showingRewardedAd;
    bool showingAd = true;
    RewardedVideoType currentRewardType = RewardedVideoType.time;
    public static bool isDebug = true;
    /// <summary>
    /// GetSucPayIds sets this before its Java call, so later calls return early even if that call
    /// threw.
    /// </summary>
    public static bool hasGetSucPayIds = false;

    /// <summary>
    /// pay returns at once while this is false.
    /// </summary>
    public static bool isPayAvail = false;

    void OnApplicationPause(bool paused)
    {
    }

    // Use this for initialization
    void Awake ()
    {
        // There is no check for an existing instance, so a second AdManager takes over Instance.
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // GetRewardAmount reads GameManager.Instance, so GameManager.Instance must already be set
        // when this Awake runs.
        rewardAmount = GetRewardAmount();
        // Logs the name of the GameObject that holds the On... callback methods.
        mLog("callback=" + gameObject.name);
    }

    void RequestVideoAd()
    {
    }

    void RequestInterstitial(string adTag)
    {
    }

    public void PlayVideoAd (RewardedVideoType type)
	{
        // This is stored first because VideoWatched, which runs later from OnShowAdSuccess,
        // branches on it.
        currentRewardType = type;
        // Any positive id, including 1, takes the rewarded-video branch in loadAd.
        loadAd(1);
    }

    public void VideoWatched()
    {
        if (currentRewardType == RewardedVideoType.time)
        {
            // This local hides the field and is looked up fresh for the current world and unlock
            // level. The value passed on is negated, so a reward of 10 sends -10 to
            // UpdateCurrentUnlockTime.
            float rewardAmount = GetRewardAmount();
            // Reward the user for watching the ad to completion.
            GameManager.Instance.UpdateCurrentUnlockTime(-rewardAmount);
            // Caches and saves a changed nonzero amount. For example, if the field holds 10 and
            // the lookup returns 15, the field becomes 15 and is saved; if the lookup returns 10
            // again, nothing is saved.
            if (rewardAmount != 0 && rewardAmount != this.rewardAmount)
            {
                this.rewardAmount = rewardAmount;
                ES2.Save(this.rewardAmount, "ads?tag=rewardAmount");
            }
        }
        else if (currentRewardType == RewardedVideoType.lightbulb)
        {
            // Reward the user for watching the ad.
            Unibiller.CreditBalance("solutions", 1);
            // Tells UI listeners to redraw the solution count after one solution is credited.
            Messenger.Broadcast<UIState>("UI Event", UIState.RefreshSolutionInventory);
        }
        showingRewardedAd = false;
    }

    public bool VideoAvailable()
    {
        return isAdAvai();
    }

    /// <summary>
    /// Shows the banner.
    /// </summary>
    /// <param name="options">Options.</param>
    public void ShowBanner(HZBannerShowOptions options)
    {
        // Id -1 sends loadAd to the activity's loadBannerAd.
        loadAd(-1);
    }
    public void HideBanner()
    {
    }

    public void ShowInterstitial(string tag)
    {
        // Id 0 sends loadAd to the activity's loadInterstitialAd.
        loadAd(0);
    }

    public bool InterstitialAvailable(string tag)
    {
        return isAdAvai();
    }

    public bool ShowingRewardedAd()
    {
        return false;
    }

    #region ======================================= [Server-side behavior]
    
    /// <summary>
    /// Finds the current world, then the level whose unlock timer is running, and returns that
    /// level's timeReward. The first matching pair wins, and 10 is returned when nothing matches.
    /// </summary>
    public float GetRewardAmount()
    {
        string worldId = GameManager.Instance.currentWorldID;
        string problemId = GameManager.Instance.unlockTimeLevelID;
        SetupRemoteData();
        for (int i = 0; i < worldTimes.Count; i++)
        {
            if (worldTimes[i].worldId == worldId)
            {
                for (int j = 0; j < worldTimes[i].levels.Count; j++)
                {
                    if (worldTimes[i].levels[j].levelId == problemId)
                    {
                        return worldTimes[i].levels[j].timeReward;
                    }
                }
            }
        }
        return 10f;
    }

    /// <summary>
    /// Uses the same two-level search as GetRewardAmount, but with ids passed in and returning
    /// waitTime. For example, world "w1" and level "l3" with a matching entry whose waitTime is 30
    /// returns 30; otherwise the result is 10.
    /// </summary>
    public float GetWaitTime(string worldId, string levelId)
    {
        SetupRemoteData();
        for (int i = 0; i < worldTimes.Count; i++)
        {
            if (worldTimes[i].worldId == worldId)
            {
                for (int j = 0; j < worldTimes[i].levels.Count; j++)
                {
                    if (worldTimes[i].levels[j].levelId == levelId)
                    {
                        return worldTimes[i].levels[j].waitTime;
                    }
                }
            }
        }
        return 10f;
    }

    /// <summary>
    /// This overload takes the current world and unlock level from GameManager, and unlike the
    /// other overload it logs when it falls back to 10.
    /// </summary>
    public float GetWaitTime()
    {
        SetupRemoteData();
        string worldId = GameManager.Instance.currentWorldID;
        string problemId = GameManager.Instance.unlockTimeLevelID;
        for (int i = 0; i < worldTimes.Count; i++)
        {
            if (worldTimes[i].worldId == worldId) {
                for (int j = 0; j < worldTimes[i].levels.Count; j++) {
                    if (worldTimes[i].levels[j].levelId == problemId)
                    {
                        return worldTimes[i].levels[j].waitTime;
                    }
                }
            }
        }
        Debug.Log("AdManager: Returned default wait time");
        return 10f;
    }

    private void SetupRemoteData()
    {
    }

    public string GetRemoteData()
    {
        return "";
    }
    #endregion
    /// <summary>
    /// Serializable so Unity can store these entries in the worldTimes list on this component.
    /// </summary>
    [Serializable]
    public class WorldItem {
        public string worldId;
        public List<LevelItem> levels;
    }
    [Serializable]
    public class LevelItem {
        public string levelId;
        public float waitTime;
        public float timeReward;
    }
    
    /// <summary>
    /// Logs the full slash-separated path of the object and of every descendant, inactive ones
    /// included. The count is taken once and the component array is fetched again for each index.
    /// </summary>
    public static void GetTransform(GameObject gameObject)
    {
        string rootName = gameObject.name;
        mLog(rootName + " GetTransform begin -----------------------------------");
        int childCount = gameObject.GetComponentsInChildren<Transform>(true).Length;
        for (int i = 0; i < childCount; i++)
        {
            Transform t = gameObject.GetComponentsInChildren<Transform>(true)[i].transform;
            string path = t.name;
            // Climbs all the way to the scene root, so each path also includes the ancestors of
            // gameObject.
            while (t.parent != null)
            {
                t = t.parent;
                path = t.name + "/" + path;
            }
            mLog(path);
        }
        mLog(rootName + " GetTransform end -----------------------------------");
    }

    /// <summary>
    /// Walks paths the same way as GetTransform, but only for UILabel components, and logs each
    /// label's text before its path.
    /// </summary>
    public static void GetUITextHave(GameObject gameObject)
    {
        string rootName = gameObject.name;
        mLog(rootName + " GetUITextHave----------------------- begin");
        int labelCount = gameObject.GetComponentsInChildren<UILabel>(true).Length;
        for (int i = 0; i < labelCount; i++)
        {
            Transform t = gameObject.GetComponentsInChildren<UILabel>(true)[i].transform;
            string path = t.name;
            while (t.parent != null)
            {
                t = t.parent;
                path = t.name + "/" + path;
            }
            mLog(gameObject.GetComponentsInChildren<UILabel>(true)[i].text + "--" + path);
        }
        mLog(rootName + " GetUITextHave--------------------- end");
    }

    /// <summary>
    /// Returns parent itself when its name matches, whatever the index. Otherwise it returns the
    /// index-th descendant with exactly that name (0-based, inactive ones included, in
    /// GetComponentsInChildren order), or null. For example, with three children named "Btn", index
    /// 1 returns the second one.
    /// </summary>
    public static GameObject FindGameObject(GameObject parent,string name,int index)
    {
        if (parent.name == name)
        {
            return parent;
        }
        int childCount = parent.GetComponentsInChildren<Transform>(true).Length;
        int curIndex = 0;
        for (int i = 0; i < childCount; i++)
        {
            Transform t = parent.GetComponentsInChildren<Transform>(true)[i].transform;
            if (t.name.Equals(name))
            {
                if (curIndex == index)
                {
                    return t.gameObject;
                }
                curIndex++;
            }
        }
        return null;
    }

    /// <summary>
    /// With the default arguments, the first match is hidden; if nothing matches, the call does
    /// nothing.
    /// </summary>
    public static void SetGameObjectActive(GameObject parent, string name,int index = 0, bool active = false)
    {
        GameObject target = FindGameObject(parent, name, index);
        if (target != null)
        {
            target.SetActive(active);
        }
    }

    /// <summary>
    /// Sets every object in the tree with that name, parent included. Because inactive objects are
    /// included, the array keeps its length as objects are toggled, so the indices stay valid
    /// during the loop.
    /// </summary>
    public static void SetGameObjectActiveCircle(GameObject parent, string name, bool active)
    {
        int childCount = parent.GetComponentsInChildren<Transform>(true).Length;
        for (int i = 0; i < childCount; i++)
        {
            Transform t = parent.GetComponentsInChildren<Transform>(true)[i].transform;
            if (t.name.Equals(name))
            {
                t.gameObject.SetActive(active);
            }
        }
    }

    public static void HideGameObject (GameObject gameObject)
    {
        gameObject.SetActive(false);
    }

    /////////////////////////////////////
    // 此下为提供给java使用

    public void OnShowAdSuccess(string   adId)
    {
        mLog("OnShowAdSuccess------------" + adId);
        // Only id "1", the rewarded-video id, grants a reward; other successes are only logged.
        if (adId == "1")
        {
            VideoWatched();
        }
    }

    public void OnShowAdFail(string adId )
    {
        mLog("OnShowAdFail------------" + adId);
    }

    public void OnBannerClosed(string adId)
    {}

    /// <summary>
    /// Maps the id to an activity method: -1 to the banner, 0 to the interstitial, and any other
    /// value to the rewarded video; the id is passed along in each case. Exceptions from the Java
    /// call are caught and logged, so the caller never sees an error.
    /// </summary>
    public static void loadAd(int adId)
    {
        mLog("ggad:loadAd-" + adId + isAdAvai().ToString());
        // When ads are unavailable, only positive (rewarded) requests show the player a toast.
        if (!isAdAvai())
        {
            if (adId > 0)
            {
                try
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    jo.Call("toast", "暂无广告");
                }
                catch (Exception e)
                {
                    mLog("toast ERROR");
                }
            }
            return;
        }
        try
        { 
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (adId == -1)
            {
                jo.Call("loadBannerAd", adId);
            }else if (adId == 0)
            {

                jo.Call("loadInterstitialAd", adId);
            }
            else
            {
                jo.Call("loadRewardVideoAd", adId);
            }
        }
        catch (Exception e)
        {
            mLog("loadad ERROR");
        }
    }

    public void OnPaySuccess(string payId)
    {
        mLog("OnPaySuccess=" + payId);
        // payId must parse as an int, or int.Parse throws FormatException; the number is then
        // mapped to a product id before the purchase is reported.
        TransactionManager.Instance.onPurchased(TransactionManager.GetProductId(int.Parse(payId)));
    }

    public void OnPayFail(string payId)
    {
        mLog("OnPayFail=" + payId);
        TransactionManager.Instance.onPurchaseFailed();
    }

    public void OnPayCancel(string payId)
    {
        mLog("OnPayCancel=" + payId);
        // A cancel is reported to TransactionManager the same way as a failure.
        TransactionManager.Instance.onPurchaseFailed();
    }

    public static void pay(int payId)
    {
        if(!isPayAvail){
            return;
        }
        // Exceptions from the activity call are logged and swallowed.
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("pay", payId);
        }
        catch (Exception e)
        {
            mLog("pay ERROR");
        }
    }

    public static bool isAdAvai(){
        return true;
    }

    public static bool needGameExitPopup()
    {
        return false;
    }

    public static bool isShowSupport()
    {
        return false;
    }

    public static string GetSupport()
    {
        return "客服邮箱：support@contact.example";
    }

    public static void QuitGame()
    {
        // If the activity call throws, for example outside Android, the game falls back to
        // Application.Quit.
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("exitGame");
        }
        catch (Exception e)
        {
            mLog("exitGame error");
            Application.Quit();
        }
    }

    public static void mLog(string s)
    {
        // The "ggad:" prefix groups all of this class's messages in the log.
        Debug.Log("ggad:" + s);
    }

    /// <summary>
    /// Runs at most once per process, because the flag is set before the Java call.
    /// </summary>
    public static void GetSucPayIds() {
        if (hasGetSucPayIds) {
            return;
        }
        hasGetSucPayIds = true;

        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The activity returns a comma-separated string of ids, and AddExMoney splits it.
            AddExMoney(jo.Call<string>("getSucPayIds"));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Grants each listed purchase. For example, "3,,5" splits into "3", "" and "5", and the empty
    /// entry is skipped. Each id is mapped to a product id and tested in this order: solutions,
    /// hats, premium, unlock-all, then a single world. A non-numeric id makes int.Parse throw.
    /// </summary>
    public static void AddExMoney(string payIds) {
        if (string.IsNullOrEmpty(payIds))
        {return;}

        mLog("AddExMoney payIds:" + payIds);
        string[] ss = payIds.Split(',');
        foreach (string s in ss)
        {
            mLog("AddExMoney:" + s);
            if (!string.IsNullOrEmpty(s))
            {
                string productId = TransactionManager.GetProductId(int.Parse(s));
                if (productId.Contains("solution"))
                {
                    // Credits the number of solutions that the currency definition maps to this
                    // product.
                    decimal value = Unibiller.biller.InventoryDatabase.getCurrency("solutions").mappings[productId];
                    Unibiller.CreditBalance("solutions", value);
                }
                else if (productId.Contains("hat"))
                {
                    CustomizationManager.Instance.ItemPurchased(productId);
                }
                else if (productId == TransactionManager.Instance.uniqueID + "premium")
                {
                    GameManager.Instance.premiumPurchased = true;
                }
                else if (productId == TransactionManager.Instance.uniqueID + "unlockallworlds")
                {
                    // Unlocks every world from index 0 and also sets the premium flag.
                    for (int i = 0; i < GameManager.Instance.worlds.Count; i++) {
                        GameManager.Instance.UnlockWorld(i,false);
                    }
                    GameManager.Instance.premiumPurchased = true;
                }
                else
                {
                    // Index 0 is never matched here; a product ending in "world3" unlocks index 2,
                    // and the loop stops at the first match.
                    for (int i = 1; i < GameManager.Instance.worlds.Count; i++) {
                        if (TransactionManager.Instance.uniqueID + "world" + (i + 1) == productId)
                        {
                            GameManager.Instance.UnlockWorld(i,false);
                            break;
                        }
                    }
                }
            }
        }
    }
}
