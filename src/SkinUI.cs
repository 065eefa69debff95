/*
 * Shows how many skins the player owns, out of the whole catalogue, as text and a fill bar. It
 * recomputes each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinUI : MonoBehaviour
{
    public Text skinProgressText;
    public Image skinProgressBar;

    // Use this for initialization
    void Start()
    {
        skinProgressText.text = InventoryManager.instance.GetPlayerSkinList().Count + " / " + InventoryManager.instance.GetSkinList().Count;
        // The float cast avoids integer division. Owning 3 of 12 gives 0.25, not 0.
        skinProgressBar.fillAmount = (float)InventoryManager.instance.GetPlayerSkinList().Count / InventoryManager.instance.GetSkinList().Count;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        skinProgressText.text = InventoryManager.instance.GetPlayerSkinList().Count + " / " + InventoryManager.instance.GetSkinList().Count;
        skinProgressBar.fillAmount = (float)InventoryManager.instance.GetPlayerSkinList().Count / InventoryManager.instance.GetSkinList().Count;
    }
}
