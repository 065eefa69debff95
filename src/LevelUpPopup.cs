using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up panel that equips the skin held in _skinId and resets its level label when closed.
/// </summary>
public class LevelUpPopup : MonoBehaviour
{
    public Text Level;
    public Image Icon;

    private string _skinId;

    public void SetDatas()
    {
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);

        // The translated text is used when the key resolves. Otherwise the English placeholder is
        // used.
        string s = LeanLocalization.GetTranslationText("_LEVLE_UP_LVL_TXT");
        if (s != null)
        {
            Level.text = s;
        }
        else
        {
            Level.text = "Level {X}";
        }
    }

    public void Equip()
    {
        // UseSkin ignores an id that matches no skin.
        InventoryManager.instance.UseSkin(_skinId);
        Dismiss();
    }
}
