/*
 * Keeps the runtime skin catalogue and the player's owned skins, persisting unlocks and the
 * selected skin in PlayerPrefs. UnlockSkin records a skin and passes it to the Unlocker, which by
 * default calls SkinUnlocked. That method either opens the unlock pop-up, if the player is on the
 * menu, or slides in a notification during play. Two queues, unlockedSkinList for pop-ups and
 * toShowSkinList for notifications, hold the rest until the current display closes.
 * HideUnlockPopUp and the end of each notification tween pull the next entry.
 */
#pragma warning disable 618

using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager instance;

    public SkinParameter SkinParameter;

    List<SkinParameter.Skin> skinList;
    List<SkinParameter.Skin> playerSkinList;

    string defaultSkin;

    //Skins datas
    public static string UNLOCKED_SKIN = "UNLOCKED_SKIN_";
    public static string CURRENT_SKIN = "CURRENT_SKIN";

    //Skins unlocking datas
    public InventoryUnlock Unlocker;
    public bool UseDefaultSkinUnlockHandler;
    bool showingSkinUnlock = false;

    List<SkinParameter.Skin> unlockedSkinList = new List<SkinParameter.Skin>();
    List<SkinParameter.Skin> toShowSkinList = new List<SkinParameter.Skin>();

    public Vector3 SkinUnlockStartPosition;
    public Vector3 SkinUnlockEndPosition;
    public BasicPopUp SkinUnlockPopUp;

    public BasicUnlockNotification SkinUnlockNotification;
    public Vector3 NotificationStartPosition;
    public Vector3 NotificationEndPosition;

    public bool UseDefaultSkinHelpHandler;
    public BasicPopUp SkinHelpPopUp;
    public Vector3 SkinHelpStartPosition;
    public Vector3 SkinHelpEndPosition;

    bool showingUnlockPopUp = false;
    bool isOnMenu = true;
    /// <summary>
    /// Every assignment, whatever the value, first calls CheckUnlock, which may open the oldest
    /// queued pop-up.
    /// </summary>
    public bool IsOnMenu
    {
        get { return isOnMenu; }
        set {
            CheckUnlock();
            isOnMenu = value;
        }
    }

    private void Awake()
    {
        // The first instance loads the player data and survives scene loads. Later instances
        // destroy themselves.
        if (!instance)
        {
            InitializePlayerDatas();
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The default handlers start off at their start positions, ready to tween in.
        if (UseDefaultSkinUnlockHandler)
        {
            SkinUnlockPopUp.GetComponent<RectTransform>().anchoredPosition = SkinUnlockStartPosition;
            SkinUnlockNotification.GetComponent<RectTransform>().anchoredPosition = NotificationStartPosition;
        }

        if (UseDefaultSkinHelpHandler)
        {
            SkinHelpPopUp.GetComponent<RectTransform>().anchoredPosition = SkinHelpStartPosition;
        }
    }

    private void InitializePlayerDatas()
    {
        skinList = new List<SkinParameter.Skin>();
        playerSkinList = new List<SkinParameter.Skin>();
        foreach (var t in SkinParameter.skins)
        {
            // Each entry is copied, so later changes to unlocked affect the copy and not the
            // asset's template.
            SkinParameter.Skin nSkin = new SkinParameter.Skin(t);
            skinList.Add(nSkin);
            if (PlayerPrefs.HasKey(UNLOCKED_SKIN + nSkin.id) || nSkin.unlocked || nSkin.defaultSkin)
            {
                if (nSkin.defaultSkin)
                {
                    defaultSkin = nSkin.id;
                }
                nSkin.unlocked = true;
                playerSkinList.Add(nSkin);
                // Skins owned through the unlocked or defaultSkin flags are also written to
                // PlayerPrefs, so they stay owned from then on.
                PlayerPrefs.SetInt(UNLOCKED_SKIN + t.id, 1);
            }
            else
            {
                nSkin.unlocked = false;
            }
        }
        if (defaultSkin == null || defaultSkin == string.Empty)
        {
            // With no skin flagged as default, the first skin in the asset becomes the default.
            defaultSkin = skinList[0].id;
        }
    }

    public List<SkinParameter.Skin> GetSkinList()
    {
        return skinList;
    }

    public SkinParameter.Skin GetRandomSkin()
    {
        // Random.Range's int upper bound is exclusive, so the index runs from 1 to Count - 1 and
        // the first skin is never picked.
        return skinList[Random.Range(1, skinList.Count)];
    }

    public List<SkinParameter.Skin> GetPlayerSkinList()
    {
        return playerSkinList;
    }

    public bool HasSkin(string skinId)
    {
        if (GameManager.instance.UnlockSkins) return true;
        SkinParameter.Skin skin = GetSkin(skinId);
        // GetSkin returns the object held in skinList, the same object that playerSkinList holds
        // for owned skins.
        return playerSkinList.Contains(skin);
    }

    public void UnlockSkin(string id)
    {
        SkinParameter.Skin skin = null;
        // The loop does not stop at a match, so with duplicate ids the last one wins. An unknown
        // id changes nothing.
        foreach (SkinParameter.Skin t in skinList)
        {
            if (t.id == id)
            {
                skin = t;
            }
        }

        if (skin != null)
        {
            skin.unlocked = true;
            if (!playerSkinList.Contains(skin))
            {
                playerSkinList.Add(skin);
            }

            PlayerPrefs.SetInt(UNLOCKED_SKIN + skin.id, 1);

            if (Unlocker)
            {
                Unlocker.SkinUnlocked(skin);
            }
        }
    }

    /// <summary>
    /// Ids matching no skin are ignored and the stored selection stays.
    /// </summary>
    public void UseSkin(string id)
    {
        foreach (SkinParameter.Skin t in skinList)
        {
            if (t.id == id)
            {
                PlayerPrefs.SetString(CURRENT_SKIN, id);
                UIManager.Instance.DisplayHomeSelectedSkin();
            }
        }
    }

    public SkinParameter.Skin GetCurrentSkin()
    {
        // With nothing stored, this uses defaultSkin. If the stored id matches no skin, the lookup
        // falls back to the "CUBE" id.
        SkinParameter.Skin skin = GetSkin(PlayerPrefs.GetString(CURRENT_SKIN, defaultSkin));
        if (skin == null)
        {
            return GetSkin("CUBE");
        }

        return skin;
    }

    public SkinParameter.Skin GetSkin(string id)
    {
        foreach (SkinParameter.Skin skin in skinList)
        {
            if (skin.id == id)
            {
                return skin;
            }
        }
        return null;
    }

    public void SkinUnlocked(SkinParameter.Skin skin)
    {
        // With coins enabled, no unlock pop-up or notification is shown.
        if (GameManager.instance.EnableCoins)
            return;

        if (IsOnMenu)
        {
            // Remove any other to display skin
            toShowSkinList.Clear();

            // While a pop-up is open, the skin waits in unlockedSkinList. CheckUnlock shows it
            // later.
            if (showingUnlockPopUp)
            {
                unlockedSkinList.Add(skin);
            }
            else
            {
                ShowUnlockPopup(skin);
            }
        }
        else
        {
            // During play the skin is also queued as a pop-up, so it appears again once the player
            // is back on the menu.
            unlockedSkinList.Add(skin);

            if (!showingSkinUnlock)
            {
                ShowNotification(skin);
            }
            else
            {
                // Waits in toShowSkinList until the current notification finishes.
                toShowSkinList.Add(skin);
            }
        }
    }

    public void SkinHelp(SkinParameter.Skin skin)
    {
        // Resets to the start position before tweening, so each call slides in from the same spot.
        SkinHelpPopUp.GetComponent<RectTransform>().anchoredPosition = SkinHelpStartPosition;

        SkinHelpPopUp.Set(skin, false);

        SkinHelpPopUp.gameObject.SetActive(true);

        SkinHelpPopUp.GetComponent<RectTransform>().DOAnchorPos(SkinHelpEndPosition, 0.3f).SetEase(Ease.OutBack);
    }

    public void HideHelpPopUp()
    {
        // The pop-up is deactivated only after it has slid back.
        SkinHelpPopUp.GetComponent<RectTransform>().DOAnchorPos(SkinHelpStartPosition, 0.3f).SetEase(Ease.OutBack).OnComplete(()=>
        {
            SkinHelpPopUp.gameObject.SetActive(false);
        });
    }

    void CheckUnlock()
    {
        // Shows only the oldest queued skin. Later ones follow, one per HideUnlockPopUp while on
        // the menu.
        if(unlockedSkinList.Count > 0 && !showingUnlockPopUp)
        {
            ShowUnlockPopup(unlockedSkinList[0]);
            unlockedSkinList.RemoveAt(0);
        }
    }

    void ShowNotification(SkinParameter.Skin skin)
    {
        //Skin UnlockNotif
        SkinUnlockNotification.gameObject.SetActive(true);
        SkinUnlockNotification.GetComponent<RectTransform>().anchoredPosition = NotificationStartPosition;
        //Show Skin if no onther one is displayed
        if (!showingSkinUnlock)
        {
            showingSkinUnlock = true;
            SkinUnlockNotification.Set(skin);

            Sequence SkinUnlockNotifSequence = DOTween.Sequence();
            // 0.3 s slide in, a 2 s hold and a 0.3 s slide out make 2.6 s per notification.
            SkinUnlockNotifSequence.Append(SkinUnlockNotification.GetComponent<RectTransform>().DOAnchorPos(NotificationEndPosition, 0.3f)).
                AppendInterval(2).
                Append(SkinUnlockNotification.GetComponent<RectTransform>().DOAnchorPos(NotificationStartPosition, 0.3f))
                .OnComplete(()=>
                {
                    showingSkinUnlock = false;
                    //Hide Skin UnlockNotif
                    SkinUnlockNotification.gameObject.SetActive(false);
                    // Check if we have to display another skin notif
                    if (toShowSkinList.Count > 0 && !isOnMenu)
                    {
                        ShowNotification(toShowSkinList[0]);
                        toShowSkinList.RemoveAt(0);
                    }
                });
        }
    }

    void ShowUnlockPopup(SkinParameter.Skin skin)
    {
        UIManager.Instance.SkinNotif = true;
        SkinUnlockPopUp.gameObject.SetActive(true);
        // This flag makes later unlocks queue instead of replacing the shown skin.
        showingUnlockPopUp = true;
        SkinUnlockPopUp.Set(skin, true);
    }

    /// <summary>
    /// Called from BasicPopUp.Close. It clears the flag before CheckUnlock, which would otherwise
    /// refuse to show the next skin.
    /// </summary>
    public void HideUnlockPopUp()
    {
        SkinUnlockPopUp.gameObject.SetActive(false);
        showingUnlockPopUp = false;
        if(isOnMenu)
        {
            CheckUnlock();
        }
    }
}
