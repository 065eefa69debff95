/*
 * Default unlock handler, called by InventoryManager.UnlockSkin when an Unlocker is assigned.
 */
using UnityEngine;

public class InventoryUnlock : MonoBehaviour
{
    public virtual void SkinUnlocked(SkinParameter.Skin skin)
    {
        InventoryManager.instance.SkinUnlocked(skin);
    }
}
