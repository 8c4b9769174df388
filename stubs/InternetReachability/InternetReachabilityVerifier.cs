// Stand-in for the Internet Reachability Verifier component: there is no network here. The scripts
// only find this component (GameManager.Awake); none reads its status or hears its events, and
// GameManager.isConnectionVerified() answers true without asking it, so the stand-in holds no status.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
}
