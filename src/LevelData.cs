using UnityEngine;

/// <summary>
/// A map, as listed by LevelManager.
/// </summary>
public class LevelData : ScriptableObject
{
    public Sprite m_LevelIcon;
}
