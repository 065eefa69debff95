using System.Collections.Generic;

using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// Provides a dictionary based event system
/// Also provides an interface to save data
/// </summary>
public class AchievementManager : MonoBehaviour {

    private Dictionary <string, UnityEvent> eventDictionary;
    public static AchievementManager instance;

    [SerializeField]
    public EditorReferences references = new EditorReferences();

    private List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Last Awake wins the static instance; the listener dictionary must exist before any
    /// Achievement is enabled.
    /// </summary>
    void Awake()
    {
        instance = this;
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }

        for(int i = 0; i < references.achievementPrefabs.Count; i++)
        {
            // Achievements are child instances of this object, so their OnEnable registers
            // listeners during this loop.
            Achievement instantiatedAchievement = Instantiate(references.achievementPrefabs[i], this.transform);
            achievements.Add(instantiatedAchievement);
        }
    }

    public Achievement GetAchievementForSkin(string skinId)
    {
        // Returns the first match, or null when no achievement unlocks that skin.
        return achievements.Find(match => match.unlockableSkinId == skinId);
    }

    /// <summary>
    /// Creates the event for a key the first time it is heard. Adding the same listener twice makes
    /// it fire twice.
    /// </summary>
    public static void StartListening(string key, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(key, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(key, thisEvent);
        }
    }

    public static void StopListening(string key, UnityAction listener)
    {
        if (key == null)
            return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(key, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// Keys that nobody listens to are ignored silently.
    /// </summary>
    public static void TriggerEvent(string key)
    {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(key, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }


    private Dictionary<string, int> temporaryDataStore = new Dictionary<string, int>();
    public Dictionary<string, int> TemporaryDataStore { get { return temporaryDataStore; } }

    /// <summary>
    /// Gets local stored data storage.
    /// </summary>
    /// <returns></returns>
    public int GetData(AchievementKeys key)
    {
        int value = 0;
        // Temporary data shadows the persistent value for the same key until it is deleted or
        // reset.
        if (instance.temporaryDataStore.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        else
        {
            return PlayerPrefs.GetInt(key.ToString(), 0);
        }
    }

    /// <summary>
    /// Stores temporary data. Use this to store data that does not matter once the game is lost
    /// </summary>
    /// <param name="key"></param>
    /// <param name="newData"></param>
    public void SetTemporaryData(AchievementKeys key, int newData)
    {
        if (GameManager.instance.EnableAchievements)
        {
            instance.temporaryDataStore[key.ToString()] = newData;
            // Fires the event even when the value did not change.
            TriggerEvent(key.ToString());
        }
    }

    /// <summary>
    /// Increments temporary data. Use this to store data that does not matter once the game is lost
    /// </summary>
    /// <param name="key"></param>
    /// <param name="increment"></param>
    public void IncrementTemporaryData(AchievementKeys key, int increment)
    {
        if (GameManager.instance.EnableAchievements)
        {
            int value = 0;
            if (instance.temporaryDataStore.TryGetValue(key.ToString(), out value))
            {
                value += increment;
            }
            else
            {
                // A missing key starts from zero, so the first increment becomes the value.
                value = increment;
            }

            temporaryDataStore[key.ToString()] = value;
            TriggerEvent(key.ToString());
        }
    }

    public void DeleteTemporaryData(AchievementKeys key)
    {
        int value = 0;
        if (instance.temporaryDataStore.TryGetValue(key.ToString(), out value))
        {
            instance.temporaryDataStore.Remove(key.ToString());
        }
    }

    public void ResetTemporaryData()
    {
        instance.temporaryDataStore.Clear();
    }

    /// <summary>
    /// Stores persistant data. Use this to store data that needs to match the players progression
    /// </summary>
    /// <param name="key"></param>
    /// <param name="newData"></param>
    public void SetPersistentData(AchievementKeys key, int newData, bool best = true)
    {
        if (GameManager.instance.EnableAchievements)
        {
            // With best set, only a higher value is written, e.g. stored 5 and new 3 keeps 5, but
            // the event still fires.
            if (!best || newData > PlayerPrefs.GetInt(key.ToString(), 0))
            {
                PlayerPrefs.SetInt(key.ToString(), newData);
            }
            TriggerEvent(key.ToString());
        }
    }

    /// <summary>
    /// Increments persistant data. Use this to store data that needs to match the players progression
    /// </summary>
    /// <param name="key"></param>
    /// <param name="increment"></param>
    public void IncrementPersistentData(AchievementKeys key, int increment)
    {
        if (GameManager.instance.EnableAchievements)
        {
            int value = PlayerPrefs.GetInt(key.ToString(), 0);

            // There is no overflow check; near int.MaxValue the sum wraps to a negative number.
            PlayerPrefs.SetInt(key.ToString(), value + increment);
            TriggerEvent(key.ToString());
        }
    }

    /// <summary>
    /// This does not fire the event and does not clear validated flags.
    /// </summary>
    public void DeletePersistentData(AchievementKeys key)
    {
        PlayerPrefs.DeleteKey(key.ToString());
    }

    [System.Serializable]
    public class EditorReferences
    {
        public List<Achievement> achievementPrefabs;
    }
}
