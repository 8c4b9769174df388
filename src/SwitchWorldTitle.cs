/*
 * Forwards SwitchTitle to the assigned Menu3D_WorldSelect.
 */
using UnityEngine;

public class SwitchWorldTitle : MonoBehaviour
{
    public Menu3D_WorldSelect worldSelect;

    public void SwitchTitle()
    {
        worldSelect.SwitchWorldTitle();
    }
}
