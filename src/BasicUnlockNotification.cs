using UnityEngine;

using DG.Tweening;

using UnityEngine.UI;

public class BasicUnlockNotification : MonoBehaviour {

    public Image IconRenderer;
    public Text Description;

    /// <summary>
    /// A skin that no achievement unlocks shows no description.
    /// </summary>
    public void Set(SkinParameter.Skin skin)
    {
        IconRenderer.sprite = skin.icon;
        Achievement achievement = AchievementManager.instance.GetAchievementForSkin(skin.id);
        Description.text = achievement != null ? achievement.GetDescription() : string.Empty;
    }
}
