using DG.Tweening;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Game settings, round start and end, camera, best score and coins.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public EditorReferences references = new EditorReferences();

    [Header("Features")]
    public bool EnableAchievements;
    public bool EnableCoins;
    public bool UnlockSkins;
    public bool EnableSkins;
    public bool EnableMaps;
    public bool EnablePokedex;
    public bool HideUI;
    public bool EnableNewHome;
    public bool EnableLevelKill;
    public bool EnableLevelZone;
    public bool EnableNewCutAlgo;
    public bool EnableAntiSuicide;
    public bool Vibrations;
    public bool EnableSlowTailBurn;
    public bool EnableFeedbacks;
    public bool HidePlayer;
    public bool HidePseudos;

    [Header("Movement")]
    public float PlayerSpeed = 15f;
    public float IASpeed = 15f;
    public float PlayerRotationSpeed = 8f;
    public float IARotationSpeed = 4f;

    /// <summary>
    /// Game camera size at level 1; each further level of the local player adds 10%.
    /// </summary>
    public float CameraMinSize = 20f;

    [Header("Coins")]
    public int CoinsPerPercent = 1;
    public int CoinsPerKill = 10;

    public bool IsStarted;

    private const string BestScoreKey = "BestScore";
    private const string CoinsKey = "Coins";

    private bool _gameOverDrawing;
    private Tween _zoomTween;

    public float BestScore
    {
        get { return PlayerPrefs.GetFloat(BestScoreKey, 0f); }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        UIManager.Instance.Home();
        UIManager.Instance.UpdateCoins(PlayerPrefs.GetInt(CoinsKey, 0));
    }

    /// <summary>
    /// The home screen's Play button: clears the last round, then spawns the local player and the IA.
    /// </summary>
    public void Play()
    {
        ZoneManager.instance.ClearRound();
        UIManager.Instance.ShowGame();
        AchievementManager.instance.ResetTemporaryData();
        ZoneManager.instance.SpawnPlayer(false);
        for (int i = 0; i < ZoneManager.instance.IANumber; i++)
        {
            ZoneManager.instance.SpawnPlayer(true);
        }

        IsStarted = true;
    }

    public void SetBestScore(float score)
    {
        PlayerPrefs.SetFloat(BestScoreKey, score);
    }

    /// <summary>
    /// Puts the game camera over the new local player, at the level 1 size.
    /// </summary>
    public void OnPlayerSpawned(Vector3 position)
    {
        Camera cam = references.GameCamera;
        if (_zoomTween != null)
        {
            _zoomTween.Kill();
        }

        cam.orthographicSize = CameraMinSize;
        cam.transform.position = new Vector3(position.x, position.y, cam.transform.position.z);
    }

    /// <summary>
    /// Zooms out as the local player grows; Player's speed follows the zoom.
    /// </summary>
    public void AdaptCamera()
    {
        Player player = ZoneManager.instance.GetPlayerByID(1);
        if (player == null)
        {
            return;
        }

        Camera cam = references.GameCamera;
        if (_zoomTween != null)
        {
            _zoomTween.Kill();
        }

        _zoomTween = DOTween.To(() => cam.orthographicSize, x => cam.orthographicSize = x,
            CameraMinSize * (1f + (player.Level - 1) * 0.1f), 0.3f);
    }

    public void AddAstarRecalculation(Bounds bounds)
    {
        AstarPath.active.UpdateGraphs(bounds);
    }

    /// <summary>
    /// Ends the round and records its percent for the selected map.
    /// </summary>
    public void OnGameOver(int percent, int kills)
    {
        IsStarted = false;
        LevelManager.Instance.SetLevelScore(percent / 100f);
    }

    public void CallDelayedGameOver(float delay, bool drawing)
    {
        _gameOverDrawing = drawing;
        Invoke("DelayedGameOver", delay);
    }

    private void DelayedGameOver()
    {
        UIManager.Instance.ShowGameOver(_gameOverDrawing);
    }

    public int GetCoinsRewardFromScore(float score)
    {
        return Mathf.RoundToInt(score * CoinsPerPercent);
    }

    public int GetCoinsRewardFromKill(int kills)
    {
        return kills * CoinsPerKill;
    }

    public void AddCoins(int amount)
    {
        int total = PlayerPrefs.GetInt(CoinsKey, 0) + amount;
        PlayerPrefs.SetInt(CoinsKey, total);
        UIManager.Instance.UpdateCoins(total);
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Camera GameCamera;
    }
}
