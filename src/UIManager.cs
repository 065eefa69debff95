using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class UIManager : MonoBehaviour
{
    [SerializeField] public EditorReferences references = new EditorReferences();
    public static UIManager Instance;

    private bool _zoneLargerThanTaller;
    private Player _victoryPlayer;
    private bool _iPhoneX;
    private bool _skinNotif;

    private ScreenshotItems _screenItems = new ScreenshotItems();
    public bool SkinNotif
    {
        get { return _skinNotif; }
        set
        {
            _skinNotif = value;
            if (GameManager.instance.EnableSkins && !GameManager.instance.EnableCoins) references.SkinButtonNotif.SetActive(_skinNotif);
        }
    }
    
    private List<LevelListSlot> _levelListSlots = new List<LevelListSlot>();

    public int MaxScreenshotNumber = 100;

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }

        references.DebugMode.SetActive(true);
    }
    
    // Use this for initialization
    void Start()
    {
        VoodooSauce.RequestGdprApplicability(ShowGDPRButton);
        references.MapsBtn.SetActive(GameManager.instance.EnableMaps);
        references.MapsBtnShadow.SetActive(GameManager.instance.EnableMaps);
        references.PokedexBtn.SetActive(GameManager.instance.EnablePokedex);
        references.PokedexBtnShadow.SetActive(GameManager.instance.EnablePokedex);
        references.VictoryFX.SetActive(false);
         _screenItems.ScreenshotPaths = new List<string>();
        if (PlayerPrefs.HasKey("screenshotPaths"))
        {
            _screenItems = JsonUtility.FromJson<ScreenshotItems>(PlayerPrefs.GetString("screenshotPaths"));
        }

        if (Camera.main.aspect < 0.5f)
        {
            references.NameField.GetComponent<RectTransform>().DOAnchorPosX(-56, 0);
            references.BestContainer.DOAnchorPosX(56, 0);
            references.BaseBestBarFill = 0.285f;
            references.Logo.transform.localScale = Vector3.one * .25f;
            references.LogoBackground.sizeDelta = new Vector2(references.LogoBackground.sizeDelta.x, 120);
            references.Game.GetComponent<RectTransform>().offsetMax = new Vector2(references.Game.GetComponent<RectTransform>().offsetMax.x, -30);
            references.PlayButton.transform.localPosition += Vector3.up * 25;
            references.PlayButtonShadow.transform.localPosition += Vector3.up * 25;
            _iPhoneX = true;
        }
#if UNITY_IOS
        if (UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneX)
        {
            references.NameField.GetComponent<RectTransform>().DOAnchorPosX(-56, 0);
            references.BestContainer.DOAnchorPosX(56, 0);
            references.BaseBestBarFill = 0.285f;
            references.Logo.transform.localScale = Vector3.one * .25f;
            references.LogoBackground.sizeDelta = new Vector2(references.LogoBackground.sizeDelta.x, 120);
            references.Game.GetComponent<RectTransform>().offsetMax = new Vector2(references.Game.GetComponent<RectTransform>().offsetMax.x, -30);
            references.PlayButton.transform.localPosition += Vector3.up * 25;
            references.PlayButtonShadow.transform.localPosition += Vector3.up * 25;
            _iPhoneX = true;
        }
#endif

        PopulateLevelList();
    }

    public void PopulateLevelList()
    {
        int i = 0;
        List<LevelData> levels = new List<LevelData>(LevelManager.Instance.GetLevelList());
        foreach (var level in levels)
        {
            var instantiatedLevel = Instantiate(references.LevelSlot);
            instantiatedLevel.transform.SetParent(references.LevelListContent);
            instantiatedLevel.transform.localPosition = Vector3.zero;
            instantiatedLevel.transform.localScale = Vector3.one;
            instantiatedLevel.Level = level;
            instantiatedLevel.Index = i;
            instantiatedLevel.SetData();
            _levelListSlots.Add(instantiatedLevel);
            i++;
        }
    }

    public void ShowGame()
    {
        InventoryManager.instance.IsOnMenu = false;
        references.SettingsBar.HideSettings();
        VoodooSauce.HideCrossPromo();
        references.Home.SetActive(false);
        references.Game.SetActive(true);
        references.GameOver.SetActive(false);
        references.GameCamera.SetActive(true);
        references.GameLight.SetActive(true);
        references.HomeCamera.SetActive(false);
        references.HomeLight.SetActive(false);
        references.GameOverCamera.SetActive(false);
        if (InventoryManager.instance.GetCurrentSkin().defaultSkin)
        {
            references.GameBestBar.color = ColorManager.Instance.GetColorForIndex(ColorManager.Instance.PlayerColorIndex);
            references.GameBestBarshadow.color = ColorManager.Instance.GetShadowColorForIndex(ColorManager.Instance.PlayerColorIndex);
            references.GameBestBar.GetComponent<Shadow>().effectColor = ColorManager.Instance.GetShadowColorForIndex(ColorManager.Instance.PlayerColorIndex);
            references.GameScoreText.color = ColorManager.Instance.GetScoreColorForIndex(ColorManager.Instance.PlayerColorIndex);
        }
        else
        {
            references.GameBestBar.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneColor;
            references.GameBestBarshadow.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneShadowColor;
            references.GameBestBar.GetComponent<Shadow>().effectColor = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneShadowColor;
            references.GameScoreText.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneShadowColor;
        }

        if (GameManager.instance.HideUI)
        {
            references.Leaderboard.SetActive(false);
            references.GameBar.SetActive(false);
            references.GameKillIcon.SetActive(false);
            references.GameBestScore.gameObject.SetActive(false);
        }
    }

    public void ShowGameOver(bool screenshotZone, Player victoryPlayer = null)
    {
        references.Home.SetActive(false);
        references.Game.SetActive(false);
        references.GameOver.SetActive(true);
        references.GameOverCamera.SetActive(true);
        if (GameManager.instance.EnableCoins)
        {
            references.GameOverScoreText = references.CoinsGameOverScoreText;
            references.GameOverScoreShadowText = references.CoinsGameOverScoreShadowText;
            references.GameOverScoreBarContent = references.CoinsGameOverScoreBarContent;
            references.GameOverScoreBar = references.CoinsGameOverScoreBar;
            references.GameOverScoreBarShadow = references.CoinsGameOverScoreBarShadow;
            references.GameOverKillText = references.CoinsGameOverKillText;

            references.WithCoins.SetActive(true);
            references.WithoutCoins.SetActive(false);
        }
        else
        {
            references.WithCoins.SetActive(false);
            references.WithoutCoins.SetActive(true);
        }


        if (InventoryManager.instance.GetCurrentSkin().defaultSkin)
        {
            references.GameOverScoreBar.color = ColorManager.Instance.GetColorForIndex(ColorManager.Instance.PlayerColorIndex);
            references.GameOverScoreBar.GetComponent<Shadow>().effectColor = ColorManager.Instance.GetShadowColorForIndex(ColorManager.Instance.PlayerColorIndex);
            references.GameOverScoreBarShadow.color = ColorManager.Instance.GetShadowColorForIndex(ColorManager.Instance.PlayerColorIndex);
            
        }
        else
        {
            references.GameOverScoreBar.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneColor;
            references.GameOverScoreBar.GetComponent<Shadow>().effectColor = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneShadowColor;
            references.GameOverScoreBarShadow.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ZoneShadowColor;
        }

        references.GameOverKillText.text = references.KillText.text;
        if (GameManager.instance.EnableCoins)
        {
            references.GameOverKillText.text = references.GameOverKillText.text.Replace("x", string.Empty);
        }
        
        references.GameOverContent.SetActive(false);
        if (screenshotZone && GameManager.instance.EnablePokedex)
        {
            TakeEndShapeScreenshot();
        }
        
        references.GameOverContent.SetActive(true);
        if (victoryPlayer != null)
        {
            _victoryPlayer = victoryPlayer;
            references.GameOverScoreBarContent.SetActive(false);
            references.GameOverScoreBar.gameObject.SetActive(false);
            references.CoinsGameOverScoreBar.gameObject.SetActive(false);
            references.GameOverScoreBarShadow.gameObject.SetActive(false);
            references.GameOverScoreText.transform.localScale = Vector3.one * .25f;
            references.GameOverScoreText.transform.DOScale(1.5f, .35f).SetEase(Ease.OutBack);
            references.GameOverScoreShadowText.transform.localScale = Vector3.one * .25f;
            references.GameOverScoreShadowText.transform.DOScale(1.5f, .35f).SetEase(Ease.OutBack);
        }
        
        Invoke("ReturnHome", 5f);
    }

    public void Home()
    {
        if (_victoryPlayer != null)
        {
            _victoryPlayer.CheckBestScore();
            _victoryPlayer.KillPlayer(false, true);
            _victoryPlayer.Die(true);
            references.VictoryFX.SetActive(false);
            references.GameOverScoreBarContent.SetActive(true);
            references.GameOverScoreBar.gameObject.SetActive(true);
            references.GameOverScoreBarShadow.gameObject.SetActive(true);
            _victoryPlayer = null;
        }

        if (GameManager.instance.EnableCoins)
        {
            references.CoinsCounterContainer.SetActive(true);
        }
        else
        {
            references.CoinsCounterContainer.SetActive(false);
        }

        if (GameManager.instance.EnableSkins)
        {
            references.SkinButton.SetActive(true);
        }
        else
        {
            references.SkinButton.SetActive(false);
        }

        InventoryManager.instance.IsOnMenu = true;
        references.Home.SetActive(true);
        references.Game.SetActive(false);
        references.GameOver.SetActive(false);
        references.GameOverCamera.SetActive(false);
        SetBestScore(GameManager.instance.BestScore);
        ColorManager.Instance.SetPlayerColor();
        references.HomeCamera.SetActive(true);
        references.HomeLight.SetActive(true);
        references.GameCamera.SetActive(false);
        references.GameLight.SetActive(false);
        if (VoodooSauce.IsPremium())
            references.BottomElements.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16f);
        DisplayHomeSelectedSkin();
        references.HomeSpotLight.color = ColorManager.Instance.GetColorForIndex(ColorManager.Instance.PlayerColorIndex);
        if (InventoryManager.instance.GetCurrentSkin().id != "CUBE")
        {
            references.HomeSpotLight.color = InventoryManager.instance.GetCurrentSkin().skinGo.GetComponent<Skin>().ExplosionColor;
        }
        if (references.EndZone != null)
        {
            Destroy(references.EndZone);
        }

        if (LevelManager.Instance.NextLevel != null)
        {
            ShowMapUnlock(LevelManager.Instance.NextLevel);
        }
        
        VoodooSauce.ShowCrossPromo();
        references.NameField.text = NameManager.Instance.GetPlayerName();
    }

    public void DisplayHomeSelectedSkin()
    {
        foreach (Transform child in references.SkinContainer.transform)
        {
            Destroy(child.gameObject);
        }

        SkinParameter.Skin currentSkin = InventoryManager.instance.GetCurrentSkin();
        GameObject skin = Instantiate(currentSkin.skinGo, references.SkinContainer.transform);
        Rotate rotate = skin.AddComponent<Rotate>();
        rotate.speed = 50;
        rotate.eulerAngles = new Vector3(0, 1, 0);

        if (currentSkin.id == "CUBE")
            skin.GetComponent<Skin>().Renderers[0].material.color =
                ColorManager.Instance.GetColorForIndex(ColorManager.Instance.PlayerColorIndex);
    }

    public void ShowRVPanel()
    {
        references.AcceptRVButton.interactable = false;
        references.RefuseRVButton.interactable = false;

        references.RvPopUp.DOScale(0, 0);
        references.RVPanel.SetActive(true);
        references.RvPopUp.DOScale(1, .3f).SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                references.AcceptRVButton.interactable = true;
                references.RefuseRVButton.interactable = true;
            });
        references.RVPanel.GetComponent<RVPanel>().StartTimer();
    }

    public void HideRvPanel()
    {
        references.AcceptRVButton.interactable = false;
        references.RefuseRVButton.interactable = false;
        references.RvPopUp.DOScale(0, .3f).SetEase(Ease.InBack)
            .OnComplete(() => { references.RVPanel.SetActive(false); });
    }

    public void ReturnHome()
    {
        CancelInvoke("ReturnHome");
        VoodooSauce.ShowInterstitial(Home);
    }

    public void SetNewHome()
    {
        if (!GameManager.instance.EnableNewHome) return;
        if (VoodooSauce.IsPremium()) return;

    }

    public void UpdateHomeCubeColor()
    {
        if (InventoryManager.instance.GetCurrentSkin().defaultSkin)
        {
            if (references.SkinContainer.transform.GetChild(0) != null &&
                references.SkinContainer.transform.GetChild(0).GetComponent<MeshRenderer>() != null)
            {
                references.SkinContainer.transform.GetChild(0).GetComponent<MeshRenderer>().material.color =
                    ColorManager.Instance.GetColorForIndex(ColorManager.Instance.PlayerColorIndex);
            }
        }
    }

    public void ShowGDPRButton(bool show)
    {
        references.SettingsBar.references.PolicyButton.interactable = show;
        references.SettingsBar.references.PolicyImage.enabled = show;
    }

    private void SetFirstPlayerName()
    {
        references.NameField.text = NameManager.Instance.GetPlayerName();
    }

    public void SetPlayerName(string name)
    {
        NameManager.Instance.SetPlayerName(name);
        DebugManager.Instance.CheckCheatCode(name);
    }

    public void EndEditPlayerName(string name)
    {
        if (name == string.Empty)
        {
            name = LeanLocalization.GetTranslationText("PLAYER");
            references.NameField.text = name;
            NameManager.Instance.SetPlayerName(name);
            DebugManager.Instance.CheckCheatCode(name);
        }
    }



    #region Best Score / Bar

    public void SetBestScore(float bestScore)
    {
        references.BestScoreText.text = bestScore.ToString("F2") + "%";
        float remainingFill = 1 - references.BaseBestBarFill;
        references.BestBar.fillAmount = references.BaseBestBarFill + (bestScore / 100 * remainingFill);
        references.BestBarShadow.fillAmount = references.BaseBestBarFill + (bestScore / 100 * remainingFill);
    }

    #endregion

    #region Pokedex/Score

    public void ShowPokedex()
    {
        references.Pokedex.SetActive(true);
        for (int i = 0; i < references.PokedexContent.childCount; i++)
        {
            DestroyPokedexSlot(references.PokedexContent.GetChild(i).gameObject);
        }

        var reverseList = new List<string>(_screenItems.ScreenshotPaths);
        reverseList.Reverse();
        foreach (string path in reverseList)
        {
            GameObject instantiatedItem = Instantiate(references.PokedexSlot);
            instantiatedItem.transform.SetParent(references.PokedexContent);
            instantiatedItem.transform.localPosition = new Vector3(instantiatedItem.transform.localPosition.x, instantiatedItem.transform.localPosition.y, 0);
            instantiatedItem.transform.localScale = Vector3.one;
            instantiatedItem.transform.GetChild(0).GetComponent<Image>().sprite = LoadSprite(path);
        }
    }

    private Sprite LoadSprite(string path)
    {
        path = Application.persistentDataPath + path;
        if (string.IsNullOrEmpty(path))
            return null;
        
        if (System.IO.File.Exists(path))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            Texture2D source = new Texture2D(1, 1);
            source.LoadImage(bytes);
            return Sprite.Create(source, new Rect(0.0f, 0.0f, source.width, source.height), new Vector2(0.5f, 0.5f));
        }
        return null;
    }

    /// <summary>
    /// Destroys a collection slot with the sprite and texture that LoadSprite made for its picture.
    /// </summary>
    private void DestroyPokedexSlot(GameObject slot)
    {
        Sprite sprite = slot.transform.GetChild(0).GetComponent<Image>().sprite;
        if (sprite)
        {
            Destroy(sprite.texture);
            Destroy(sprite);
        }
        Destroy(slot);
    }

    public void HidePokedex()
    {
        references.Pokedex.SetActive(false);
        for (int i = 0; i < references.PokedexContent.childCount; i++)
        {
            DestroyPokedexSlot(references.PokedexContent.GetChild(i).gameObject);
        }
    }

    #endregion

    #region Levels/Maps
    

    public void ShowLevelList()
    {
        UpdateSelectedLevel();

        references.LevelList.SetActive(true);
    }

    public void HideLevelList()
    {
        references.LevelList.SetActive(false);
    }

    public void UpdateSelectedLevel()
    {
        int i = 0;
        foreach (var slot in _levelListSlots)
        {
            if (i == 0 || LevelManager.Instance.GetBestForLevel(i-1)>=25)
            {
                slot.Unlocked = true;
            }
            else
            {
                slot.Unlocked = false;
            }
            slot.UpdateData();
            i++;
        }
    }


    public void ShowMapUnlock(LevelData level)
    {
        references.MapUnlockPanel.SetActive(true);
        references.MapUnlockPopUp.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(references.MapUnlockPopUp.GetComponent<RectTransform>().anchoredPosition.x, -450);
        references.MapUnlockLogo.sprite = level.m_LevelIcon;
        references.MapUnlockButton.interactable = false;
        references.MapUnlockPopUp.GetComponent<RectTransform>().DOAnchorPosY(0, .3f).SetEase(Ease.InBack)
            .OnComplete(() => { references.MapUnlockButton.interactable = true; });
        LevelManager.Instance.NextLevel = null;
    }

    public void HideMapUnlock()
    {
        references.MapUnlockButton.interactable = false;
        references.MapUnlockPopUp.GetComponent<RectTransform>().DOAnchorPosY(450, .3f).SetEase(Ease.InBack)
            .OnComplete(() => { references.MapUnlockPanel.SetActive(false); });
        LevelManager.Instance.SelectNextLevel();
    }

    public void SetSelectedLevelIcon(Sprite icon)
    {
        references.MapIcon.sprite = icon;
    }
    #endregion

    #region Skins

    private readonly Dictionary<Image, float> _playButtonAlphas = new Dictionary<Image, float>();

    public void ShowSkins()
    {
        VoodooSauce.HideCrossPromo();
        references.SkinMenu.SetActive(true);
        references.SkinButton.SetActive(false);
        references.SkinContainer.SetActive(false);
        references.CoinsCounterContainer.SetActive(false);
        references.LeftElements.GetComponent<RectTransform>().DOAnchorPosX(-150, .15f);
        references.RightElements.GetComponent<RectTransform>().DOAnchorPosX(150, .15f);
        foreach (var image in references.PlayButtonImages)
        {
            if (!_playButtonAlphas.ContainsKey(image))
            {
                _playButtonAlphas.Add(image, image.color.a);
            }

            image.DOFade(0f, .15f).OnComplete(() => { references.BottomElements.SetActive(false); });
        }
    }

    public void HideSkin()
    {
        VoodooSauce.ShowCrossPromo();
        references.SkinMenu.SetActive(false);
        references.BottomElements.SetActive(true);
        references.SkinButton.SetActive(true);
        references.SkinContainer.SetActive(true);
        if (GameManager.instance.EnableCoins)
        {
            references.CoinsCounterContainer.SetActive(true);
        }
        references.LeftElements.GetComponent<RectTransform>().DOAnchorPosX(0, .15f);
        references.RightElements.GetComponent<RectTransform>().DOAnchorPosX(0, .15f);
        foreach (var image in references.PlayButtonImages)
        {
            image.DOFade(_playButtonAlphas[image], .15f);
        }
    }

    #endregion

    #region Coins

    public void UpdateCoins(int nb)
    {
        references.CoinsCounter.text = nb.ToString();
    }

    #endregion

    #region Score

    public void UpdateRanking()
    {
        List<Player> players = ZoneManager.instance.GetSortedPlayerList();
        if (players.Count == 0)
            return;

        float firstPlayerPercent = players[0].ZonePercent;
        bool localPlayerInDisplayedList = false;
        for (int i = 0; i < references.rankingElements.Length && i < players.Count; i++)
        {
            Player p = players[i];
            references.rankingElements[i].SetDisplay(true);
            references.rankingElements[i].Set(p.ZonePercent, p.PlayerName, i + 1, p.ZonePercent / firstPlayerPercent -0.3f*i);
            references.rankingElements[i].SetBarColor(p.PlayerZone.Color, p.PlayerZone.ShadowColor, p.PlayerZone.ScoreColor);
            if (p.OwnerID == 1)
                localPlayerInDisplayedList = true;
        }

        for (int i = players.Count; i < references.rankingElements.Length; i++)
        {
            references.rankingElements[i].SetDisplay(false);
        }

        if (!localPlayerInDisplayedList)
        {
            for (int i = 0; i < players.Count; i++)
            {
                Player p = players[i];
                if (p.OwnerID == 1)
                {
                    references.localPlayerRanking.SetDisplay(true);
                    references.localPlayerRanking.Set(p.ZonePercent, p.PlayerName, i + 1, p.ZonePercent / firstPlayerPercent - 0.3f * i);
                    references.localPlayerRanking.SetBarColor(p.PlayerZone.Color, p.PlayerZone.ShadowColor, p.PlayerZone.ScoreColor);
                    break;
                }
            }
        }
        else
        {
            references.localPlayerRanking.SetDisplay(false);
        }
    }

    public void UpdateScore(float score)
    {
        references.GameScoreText.text = score.ToString("F2") + "%";
        if (GameManager.instance.BestScore <= 0)
        {
            references.GameBestBar.fillAmount = 1;
            references.GameBestBarshadow.fillAmount = 1;
            references.GameScoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            float remainingFill = 1 - references.GameBestBarFill;
            float barFill = Mathf.Max((score / GameManager.instance.BestScore), .35f) * remainingFill + references.GameBestBarFill;
            references.GameBestBar.DOFillAmount(barFill, .2f);
            references.GameBestBarshadow.DOFillAmount(barFill, .2f);
            references.GameScoreText.GetComponent<RectTransform>().DOAnchorPosX((-650 * (1 - Mathf.Min(barFill, 1)) - 5), .2f);
        }

        references.GameBestScore.text = LeanLocalization.GetTranslationText("BEST") + " " + GameManager.instance.BestScore.ToString("F2") + "%";
    }

    public void UpdateKillCount(int killCount)
    {
        references.KillText.text = "x" + killCount;
    }

    private readonly List<VisualFeedback> _visualFeedbacks = new List<VisualFeedback>();

    public void PlayFeedback(string text, Color color)
    {
        if (GameManager.instance.EnableFeedbacks)
        {
            var feedback = Instantiate(references.FeedbackPrefab, references.Game.transform);
            _visualFeedbacks.Add(feedback);
            feedback.Pop(text, color);
        }
    }

    public void RemoveFeedBack(VisualFeedback feedback)
    {
        if (_visualFeedbacks.Contains(feedback))
            _visualFeedbacks.Remove(feedback);
    }

    public void SetGameOverScore(float endScore, int kill)
    {
        if (GameManager.instance.EnableCoins)
        {
            references.GameOverScoreText = references.CoinsGameOverScoreText;
            references.GameOverScoreShadowText = references.CoinsGameOverScoreShadowText;
            references.GameOverScoreBar = references.CoinsGameOverScoreBar;
            references.GameOverScoreBarShadow = references.CoinsGameOverScoreBarShadow;

            int scoreCoins = GameManager.instance.GetCoinsRewardFromScore(endScore);
            int killCoins = GameManager.instance.GetCoinsRewardFromKill(kill);
            references.CoinsRewardScore.text = scoreCoins.ToString();
            references.CoinsRewardKill.text = killCoins.ToString();
            references.CoinsRewardTotal.text = (scoreCoins + killCoins).ToString();
            int coinsToOffer = scoreCoins + killCoins;
            GameManager.instance.AddCoins(coinsToOffer);
            references.CoinsGameOverScoreTextRecap.text = endScore.ToString("F2") + "%";
        }

        if (references.GameOverScoreText != null)
        {
            references.GameOverScoreText.text = endScore.ToString("F2") + "%";
            references.GameOverScoreShadowText.text = endScore.ToString("F2") + "%";
            references.GameOverBestScoreText.text = GameManager.instance.BestScore.ToString("F2") + "%";
            references.GameOverScoreBar.fillAmount = endScore / 100;
            references.GameOverScoreBarShadow.fillAmount = endScore / 100;
        }
    }

    public void SetEndZone()
    {
        if (references.EndZone != null)
        {
            references.EndZone.gameObject.layer = 8;
            references.EndZone.GetComponent<EndGameZone>().ShadowMesh.gameObject.layer = 8;
            references.EndZone.transform.SetParent(references.GameOverCamera.transform);
            references.EndZone.transform.localPosition = -references.EndZone.GetComponent<BoxCollider>().center +
                                                         Vector3.forward * 50;
            float colliderLargestSide = Mathf.Max(references.EndZone.GetComponent<BoxCollider>().size.x,
                references.EndZone.GetComponent<BoxCollider>().size.y);
            references.GameOverCamera.GetComponent<Camera>().orthographicSize = colliderLargestSide * 1.5f;
            if (references.EndZone.GetComponent<BoxCollider>().size.y >
                references.EndZone.GetComponent<BoxCollider>().size.x)
            {
                references.EndZone.transform.localPosition +=
                    Vector3.up * references.EndZone.GetComponent<BoxCollider>().size.y / 1.3f;
                _zoneLargerThanTaller = false;
            }
            else
            {
                references.EndZone.transform.localPosition +=
                    Vector3.up * references.EndZone.GetComponent<BoxCollider>().size.y;
                _zoneLargerThanTaller = true;
            }

            references.EndZone.transform.SetParent(null);
        }
    }

    [System.Serializable]
    public class ScreenshotItems
    {
        public List<string> ScreenshotPaths;
    }

    public static string ScreenShotName(int width, int height)
    {
        string strPath = string.Format("{0}/screenshots/screen_{1}x{2}_{3}.png",
                             Application.persistentDataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        
        string dirPath = string.Format("{0}/screenshots", Application.persistentDataPath);
        if (!System.IO.Directory.Exists(dirPath))
        {
            System.IO.Directory.CreateDirectory(dirPath);
        }
        return strPath;
    }

    public static string ScreenShotShortName(int width, int height)
    {
        string strPath = string.Format("/screenshots/screen_{0}x{1}_{2}.png",
            width, height,
            System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        return strPath;
    }

    public void TakeEndShapeScreenshot()
    {
        references.EndZone.transform.SetParent(references.GameOverCamera.transform);
        Vector3 localPosition = references.EndZone.transform.localPosition;
        references.EndZone.transform.localPosition =
            new Vector3(localPosition.x, -references.EndZone.GetComponent<BoxCollider>().center.y, localPosition.z);
        int width = Screen.width / 2;
        int height = Screen.height / 2;
        int cropWidth = width;
        int cropHeight = width;
        Camera camera = references.GameOverCamera.GetComponent<Camera>();
        RenderTexture rt = new RenderTexture(width, height, 24);
        camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(cropWidth, cropHeight, TextureFormat.RGB24, false);
        camera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, height / 2 - width / 2, cropWidth, cropHeight), 0,
            0); // take only middle part of the render texture
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        
        string path = ScreenShotName(cropWidth, cropHeight);
        System.IO.File.WriteAllBytes(path, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", path));

        string shortPath = path.Substring(Application.persistentDataPath.Length);
        _screenItems.ScreenshotPaths.Add(shortPath);

        if (_screenItems.ScreenshotPaths.Count > MaxScreenshotNumber)
        {
            if (!string.IsNullOrEmpty(Application.persistentDataPath+ _screenItems.ScreenshotPaths[0]) && System.IO.File.Exists(Application.persistentDataPath + _screenItems.ScreenshotPaths[0]))
            {
                System.IO.File.Delete(Application.persistentDataPath + _screenItems.ScreenshotPaths[0]);
            }
            _screenItems.ScreenshotPaths.RemoveAt(0);
        }

        PlayerPrefs.SetString("screenshotPaths", JsonUtility.ToJson(_screenItems));

        references.EndZone.transform.localPosition = localPosition;
        references.EndZone.transform.SetParent(null);
    }

    #endregion

    [System.Serializable]
    public class EditorReferences
    {
        public Canvas Canvas;
        
        public GameObject Game;
        public GameObject Home;
        public GameObject GameOver;
        
        [Header("Home")]
        public Image BestBar;
        public float BaseBestBarFill = 0.115f;
        public Image BestBarShadow;
        public Text BestScoreText;
        public InputField NameField;
        public Image PlayButtonShadow;
        public Button PlayButton;
        public Image PlayButtonImage;
        public Image PlayIcon;
        public GameObject HomeCamera;
        public GameObject SkinContainer;
        public GameObject HomeLight;
        public Light HomeSpotLight;
        public Light SkinSpotLight;
        public RectTransform BestContainer;
        public GameObject Logo;
        public RectTransform LogoBackground;
        public SettingsBar SettingsBar;
        public GameObject SkinMenu;
        public GameObject LeftElements;
        public GameObject RightElements;
        public GameObject BottomElements;
        
        public GameObject SkinButton;
        public GameObject SkinButtonNotif;
        public GameObject CameraSkinContainer;
        public Text CoinsCounter;
        public GameObject CoinsCounterContainer;
        public MeshRenderer BackgroundPlane;
        public Material LockedSkinMaterial;
        public Image[] PlayButtonImages;
        public RectTransform CrossPromo;
        public Transform PlayerHighLight;

        [Header("Feature")] 
        public GameObject Pokedex;
        public Transform PokedexContent;
        public GameObject PokedexSlot;
      
        public GameObject LevelList;
        public Transform LevelListContent;
        public LevelListSlot LevelSlot;
        public GameObject MapUnlockPanel;
        public Image MapUnlockPopUp;
        public Image MapUnlockLogo;
        public Button MapUnlockButton;
        public Image MapIcon;

        public GameObject PokedexBtn;
        public GameObject PokedexBtnShadow;
        public GameObject MapsBtn;
        public GameObject MapsBtnShadow;
        
        [Header("GameOver")] 

        public GameObject GameOverCamera;
        public GameObject GameOverContent;
        public GameObject VictoryFX;
        public Text GameOverScoreText;
        public Text GameOverScoreShadowText;
        public Text GameOverBestScoreText;
        public GameObject GameOverScoreBarContent;
        public Image GameOverScoreBar;
        public Image GameOverScoreBarShadow;
        public Button OkButton;
        public Image OkButtonImage;
        public Text OkButtonText;
        public Text GameOverKillText;
        public Text GameOverShadowKillText;
        public GameObject EndZone;
        public Text CoinsGameOverScoreText;
        public Text CoinsGameOverScoreShadowText;
        public Text CoinsGameOverScoreTextRecap;
        public GameObject CoinsGameOverScoreBarContent;
        public Image CoinsGameOverScoreBar;
        public Image CoinsGameOverScoreBarShadow;
        public Text CoinsGameOverKillText;
        public Text CoinsRewardScore;
        public Text CoinsRewardKill;
        public Text CoinsRewardTotal;
        public GameObject WithCoins;
        public GameObject WithoutCoins;
        
        [Header("Game")]
        public UIRealTimeRankingElement[] rankingElements;
        public UIRealTimeRankingElement localPlayerRanking;
        public GameObject GameCamera;
        public GameObject GameLight;
        public Image GameBestBar;
        public Image GameBestBarshadow;
        public float GameBestBarFill = 0.383f;
        public Text GameScoreText;
        public Text GameBestScore;
        public Text KillText;
        public GameObject RVPanel;
        public RectTransform RvPopUp;
        public Button RefuseRVButton;
        public Button AcceptRVButton;
        public GameObject Leaderboard;
        public GameObject GameBar;
        public GameObject GameKillIcon;
        
        public VisualFeedback FeedbackPrefab;

        [Header("DebugMode")]
        public GameObject DebugMode;


    }
}
