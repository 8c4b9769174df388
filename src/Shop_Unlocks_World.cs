/*
 * Holds the widgets and product id of one world-unlock row, filled in by Shop_Unlocks.
 */
using UnityEngine;

public class Shop_Unlocks_World : MonoBehaviour
{
    public GameObject purchaseButton;
    public GameObject unlockedLabel;
    public UILabel worldNameLabel;
    public UILabel costLabel;
    public UITexture worldIcon;
    public string purchaseId;
}
