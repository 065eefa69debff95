using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base achievement: listens on its keys, compares progress against the objective and stores a
/// validated flag in PlayerPrefs.
/// </summary>
public class Achievement : MonoBehaviour {

    private const string KEY_ACHIEVEMENT_VALIDATED = "{0}_v";
    private string achievementId;

    public string unlockableSkinId;
    public string description;

    public int objective;

    public bool hasProgression = false;

    [HideInInspector]
    public List<string> keysString = new List<string>();
    public List<AchievementKeys> keysToUse = new List<AchievementKeys>();

    private void Awake()
    {
        // Write your own id generator here, it must be unique for each achievement
        achievementId = string.Format("{0}{1}", this.GetType(), GetObjective());
        // Runs once per Awake; running it again would append duplicate keys and register
        // CheckValidation twice.
        SetKeysToUse();
    }

    void OnEnable()
    {
        SetListener();
    }

    private void OnDisable()
    {
        DeleteListener();
    }

    /// <summary>
    /// Converts the enum keys to the strings AchievementManager uses as event names.
    /// </summary>
    private void SetKeysToUse()
    {
        foreach (AchievementKeys ak in keysToUse)
        {
            keysString.Add(ak.ToString());
        }
    }

    /// <summary>
    /// Requires AchievementManager.instance, so its Awake must run before this component is
    /// enabled.
    /// </summary>
    public void SetListener()
    {
        foreach (string key in keysString)
        {
            AchievementManager.StartListening(key, CheckValidation);
        }
    }

    public void DeleteListener()
    {
        foreach (string key in keysString)
        {
            AchievementManager.StopListening(key, CheckValidation);
        }
    }

    /// <summary>
    /// Get the current state of the achievement
    /// This returns either the real progression or the end achievement if resident data is found
    /// </summary>
    /// <returns></returns>
    public virtual int GetCurrentState()
    {
        // Once validated, the objective is reported, so progress stays full even if the stored
        // data is later reset or lowered.
        if(IsValidated())
        {
            return GetObjective();
        }

        return GetRealCurrentState();
    }

    /// <summary>
    /// Gets the real progression of this achievement without taking into account if it has been validated or done previously
    /// </summary>
    /// <returns></returns>
    public virtual int GetRealCurrentState()
    {
        // Default for subclasses that have no counter; with an objective of 1 the achievement is
        // valid at its first check.
        return 1;
    }

    public virtual string GetStringCurrentState()
    {
        return GetCurrentState().ToString();
    }

    public virtual int GetObjective()
    {
        return objective;
    }

    public virtual string GetDescription()
    {
        // Formats the objective with a space group separator, e.g. 12000 becomes "12 000".
        return description.Replace("{X}", objective.ToString("# ###").Trim());
    }

    /// <summary>
    /// Checks if the current state of this achievment has beaten the GetObjective()
    /// Used for setup of validating the achievement
    /// </summary>
    /// <returns></returns>
    public virtual bool IsValid()
    {
        return GetCurrentState() >= GetObjective();
    }

    /// <summary>
    /// Checks if the game builder stored a key for this specific achievment
    /// Its the validated state of the achievment, used to show its state or use rewards
    /// </summary>
    /// <returns></returns>
    public bool IsValidated()
    {
        return PlayerPrefs.HasKey(string.Format(KEY_ACHIEVEMENT_VALIDATED, achievementId));
    }

    /// <summary>
    /// Describes how close the player is to beating this achievement
    /// </summary>
    /// <returns></returns>
    public virtual float GetPercent()
    {
        int currentState = GetCurrentState();
        int objective = GetObjective();

        // An objective of zero makes this division return infinity or NaN. The result is not
        // clamped.
        return (float)currentState / objective;
    }

    /// <summary>
    /// Manually validates this achievement and stores its date of completion
    /// </summary>
    public void Validate()
    {
        // The guard makes OnValidation run at most once for each stored flag.
        if (!IsValidated())
        {
            // Only the key's presence counts as validated; the date string is never read back.
            string date = System.DateTime.UtcNow.ToShortDateString();
            PlayerPrefs.SetString(string.Format(KEY_ACHIEVEMENT_VALIDATED, achievementId), date);
            OnValidation();
        }
    }

    /// <summary>
    /// Call this to check if the accomplished achievement should be validated only if its not validated yet
    /// </summary>
    public void CheckValidation()
    {
        // Achievements are evaluated only while the game enables them.
        if (GameManager.instance.EnableAchievements)
        {
            if (IsValid() && !IsValidated())
            {
                Validate();
            }
        }
    }

    public virtual void OnValidation()
    {
        if (InventoryManager.instance != null)
            InventoryManager.instance.UnlockSkin(unlockableSkinId);
    }
}
