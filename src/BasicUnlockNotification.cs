using UnityEngine;

using DG.Tweening;

using UnityEngine.UI;

public class BasicUnlockNotification : MonoBehaviour {

    public Image IconRenderer;
    public Text Description;

    /// <summary>
    /// Fails when no achievement unlocks this skin, because GetAchievementForSkin then returns
    /// null.
    /// </summary>
    public void Set(SkinParameter.Skin skin)
    {
        IconRenderer.sprite = skin.icon;
        Description.text = AchievementManager.instance.GetAchievementForSkin(skin.id).GetDescription();
    }
}
