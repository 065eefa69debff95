using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maps, the selected one and the best percent on each, kept in PlayerPrefs. A map unlocks
/// when the best on the map before it reaches 25%.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;

    public List<LevelData> Levels = new List<LevelData>();

    /// <summary>
    /// The map just unlocked by a round, waiting for its pop-up on the home screen.
    /// </summary>
    public LevelData NextLevel;

    private const string SelectedLevelKey = "SelectedLevel";
    private const string LevelBestKey = "LevelBest_";

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UIManager.Instance.SetSelectedLevelIcon(Levels[SelectedIndex].m_LevelIcon);
    }

    private int SelectedIndex
    {
        get { return PlayerPrefs.GetInt(SelectedLevelKey, 0); }
    }

    public List<LevelData> GetLevelList()
    {
        return Levels;
    }

    public float GetBestForLevel(int index)
    {
        return PlayerPrefs.GetFloat(LevelBestKey + index, 0);
    }

    /// <summary>
    /// Keeps the round's percent if it beats the selected map's best; crossing 25% unlocks the
    /// next map.
    /// </summary>
    public void SetLevelScore(float percent)
    {
        int index = SelectedIndex;
        float best = GetBestForLevel(index);
        if (percent <= best)
        {
            return;
        }

        PlayerPrefs.SetFloat(LevelBestKey + index, percent);
        if (best < 25 && percent >= 25 && index + 1 < Levels.Count)
        {
            NextLevel = Levels[index + 1];
        }
    }

    public void SelectNextLevel()
    {
        int index = SelectedIndex + 1;
        if (index >= Levels.Count)
        {
            return;
        }

        PlayerPrefs.SetInt(SelectedLevelKey, index);
        UIManager.Instance.SetSelectedLevelIcon(Levels[index].m_LevelIcon);
    }
}
