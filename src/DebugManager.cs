using UnityEngine;

/// <summary>
/// Typing the cheat code as the player name unlocks every skin for this run.
/// </summary>
public class DebugManager : MonoBehaviour
{
    public static DebugManager Instance;

    public string CheatCode;

    private void Awake()
    {
        Instance = this;
    }

    public void CheckCheatCode(string name)
    {
        if (name == CheatCode)
        {
            GameManager.instance.UnlockSkins = true;
        }
    }
}
