/*
 * Rebuilds a grid of skin slots listing owned skins first and locked skins after. With coins
 * enabled, both groups are sorted by ascending price. For example, prices A 30, B 10, C 20 with B
 * and C owned give the order B, C, A. Init runs from Start and on each later enable, always
 * destroying the previous slots before creating new ones, so the grid follows unlocks and
 * selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinList : MonoBehaviour
{
    public SkinCarousel Carousel;
    public SkinSlot skinSlotPrefab;

    private bool _started = false;

    void Start()
    {
        // OnEnable runs before Start on the first enable, so this flag keeps Init from running
        // before Start.
        _started = true;
        Init();
    }

    List<SkinSlot> slotList = new List<SkinSlot>();
    public List<SkinSlot> List { get { return slotList; } }

    public void Init()
    {
        foreach (var s in slotList)
        {
            Destroy(s.gameObject);
        }
        slotList.Clear();
        List<SkinParameter.Skin> skinList = InventoryManager.instance.GetSkinList();
        if (GameManager.instance.EnableCoins)
        {
            skinList = skinList.OrderBy(x => x.price).ToList();
        }
        List<SkinParameter.Skin> playerSkinList = InventoryManager.instance.GetPlayerSkinList();

        if (GameManager.instance.EnableCoins)
        {
            playerSkinList = playerSkinList.OrderBy(x => x.price).ToList();
        }
        // List to create that will allow us to display unlocked skin first
        List<SkinParameter.Skin> finalList = new List<SkinParameter.Skin>();
        // first add unlocked skins
        foreach (SkinParameter.Skin skin in playerSkinList)
        {
            finalList.Add(skin);
        }

        // Then add other skins
        foreach (SkinParameter.Skin skin in skinList)
        {
            // Contains skips skins already added from the owned list, so each skin appears once.
            if (!playerSkinList.Contains(skin))
            {
                finalList.Add(skin);
            }
        }

        foreach (SkinParameter.Skin skin in finalList)
        {
            SkinSlot slot = Instantiate(skinSlotPrefab);
            slot.transform.SetParent(transform);
            // Setting the world position and then forcing the anchored z to 0 keeps the slot flat
            // in the layout, whatever the parent's transform.
            slot.transform.position = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            var rect = slot.GetComponent<RectTransform>();
            rect.anchoredPosition3D = new Vector3(rect.anchoredPosition3D.x, rect.anchoredPosition3D.y, 0);
            slot.skin = skin;
            slotList.Add(slot);
            // Refresh shows the tick on the slot that matches the current skin.
            slot.Refresh();
        }
    }

    void OnEnable()
    {
        if (_started) Init();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
