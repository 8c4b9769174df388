/*
 * Forwards load screen transition events to the LevelManager found on the "_LevelManager" object:
 * moved in starts loading, moved out completes it.
 */
using UnityEngine;
public class Menu_LoadScreen : MonoBehaviour
{
    private LevelManager levelManager;
    private void Start()
    {
        this.levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
    }
    public void MovedIn()
    {
        this.levelManager.StartLoading();
    }
    public void MovedOut()
    {
        this.levelManager.LoadCompleted();
    }
}
