using UnityEngine;

/// <summary>
/// Unlock handler that passes each unlocked skin to InventoryManager's display logic.
/// </summary>
public class ExampleUnlocker : InventoryUnlock {
    public override void SkinUnlocked(SkinParameter.Skin skin)
    {
        InventoryManager.instance.SkinUnlocked(skin);
    }
}
