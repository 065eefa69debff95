using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Zone palette set in the scene; the three lists are read at the same index.
/// </summary>
public class ColorManager : MonoBehaviour
{
    public static ColorManager Instance;

    public List<Color> Colors = new List<Color>();
    public List<Color> ShadowColors = new List<Color>();
    public List<Color> ScoreColors = new List<Color>();

    /// <summary>
    /// Palette index of the local player for the coming round.
    /// </summary>
    public int PlayerColorIndex;

    /// <summary>
    /// Number of palette colours.
    /// </summary>
    public int ColorCount
    {
        get { return Colors.Count; }
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Indices past the end wrap around the palette.
    /// </summary>
    public Color GetColorForIndex(int index)
    {
        return Colors[index % Colors.Count];
    }

    public Color GetShadowColorForIndex(int index)
    {
        return ShadowColors[index % ShadowColors.Count];
    }

    public Color GetScoreColorForIndex(int index)
    {
        return ScoreColors[index % ScoreColors.Count];
    }

    /// <summary>
    /// Picks the local player's colour at random, once per return to the home screen.
    /// </summary>
    public void SetPlayerColor()
    {
        PlayerColorIndex = Random.Range(0, Colors.Count);
    }
}
