/*
 * Achievement whose progress is the Example counter, which unlocks its skin on validation.
 */
using UnityEngine;

public class ExampleAchievement : Achievement {

    public override int GetRealCurrentState()
    {
        // GetData prefers the temporary store and falls back to PlayerPrefs, defaulting to 0.
        return AchievementManager.instance.GetData(AchievementKeys.Example);
    }

    public override void OnValidation()
    {
        InventoryManager.instance.UnlockSkin(unlockableSkinId);
    }
}
