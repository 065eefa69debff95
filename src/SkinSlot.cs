/*
 * One wardrobe slot. It shows a tick on the selected skin and selects its own skin when allowed.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class SkinSlot : MonoBehaviour
{
    public SkinParameter.Skin skin;

    public GameObject Tick;

    public void Refresh()
    {
        // Matches by id against GetCurrentSkin, which falls back to the default or "CUBE" skin.
        if (skin.id == InventoryManager.instance.GetCurrentSkin().id)
        {
            Tick.SetActive(true);
        }
        else
        {
            Tick.SetActive(false);
        }
    }

    public void UseSkin()
    {
        // The UnlockSkins setting lets locked skins be chosen too.
        if (skin.unlocked || GameManager.instance.UnlockSkins)
        {
            InventoryManager.instance.UseSkin(skin.id);
            // Every slot under the parent SkinList is refreshed, so only the newly selected one
            // keeps its tick.
            transform.parent.GetComponent<SkinList>().List.ForEach(s => s.Refresh());
        }
    }

    int GetLevel()
    {
        int lvl = InventoryManager.instance.GetSkinList().IndexOf(skin);
        // Level is the 1-based catalogue index: the first skin is 1, and a skin not in the list
        // gives 0.
        return lvl + 1;
    }
}
