using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One map in the map list: its icon, its best percent and a lock while it is locked.
/// </summary>
public class LevelListSlot : MonoBehaviour
{
    public EditorReferences references = new EditorReferences();

    public LevelData Level;
    public int Index;
    public bool Unlocked;

    public void SetData()
    {
        references.Icon.sprite = Level.m_LevelIcon;
    }

    public void UpdateData()
    {
        references.Lock.SetActive(!Unlocked);
        references.Best.text = LevelManager.Instance.GetBestForLevel(Index).ToString("F2") + "%";
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Image Icon;
        public Text Best;
        public GameObject Lock;
    }
}
