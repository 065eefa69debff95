/*
 * Asset holding the skin templates. InventoryManager copies each entry at startup and changes only
 * the copies.
 */
using UnityEngine;

public class SkinParameter : ScriptableObject
{
    /// <summary>
    /// The first element becomes the default skin when none is flagged as default.
    /// </summary>
    public Skin[] skins;

    [System.Serializable]
    public class Skin
    {
        public bool defaultSkin;
        public bool unlocked;
        public string id;//id
        public GameObject skinGo;//prefab of the skin
        public Sprite icon;//Icon of the skin to be displayed in the wardrobe generator

        public float crownOffset;
        public int price;

        /// <summary>
        /// Copies field by field. skinGo and icon still refer to the same prefab and sprite as the
        /// template.
        /// </summary>
        public Skin(Skin other)
        {
            defaultSkin = other.defaultSkin;
            unlocked = other.unlocked;
            id = other.id;
            skinGo = other.skinGo;
            icon = other.icon;
            crownOffset = other.crownOffset;
            price = other.price;
        }
        public Skin(bool newDefaultSkin, bool newUnlocked, string newId, GameObject newGo, Sprite newIcon, float newCrownOffset, int newPrice)
        {
            defaultSkin = newDefaultSkin;
            unlocked = newUnlocked;
            id = newId;
            skinGo = newGo;
            icon = newIcon;
            crownOffset = newCrownOffset;
            price = newPrice;
        }
    }

}
