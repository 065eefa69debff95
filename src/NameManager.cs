using Lean.Localization;
using UnityEngine;

/// <summary>
/// Keeps the local player's name in PlayerPrefs.
/// </summary>
public class NameManager : MonoBehaviour
{
    public static NameManager Instance;

    private const string PlayerNameKey = "PlayerName";

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The saved name, or the "PLAYER" phrase before any name is set.
    /// </summary>
    public string GetPlayerName()
    {
        return PlayerPrefs.GetString(PlayerNameKey, LeanLocalization.GetTranslationText("PLAYER"));
    }

    public void SetPlayerName(string name)
    {
        PlayerPrefs.SetString(PlayerNameKey, name);
    }
}
