/*
 * Demo controls that fire the example achievement counter and switch between the menu and either
 * UI layout.
 */
using UnityEngine;

public class DemoManager : MonoBehaviour {
    public GameObject landscapeUI;
    public GameObject portraitUI;

    public GameObject menuContainer;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void TriggerAchievement()
    {
        Debug.Log("Trigger Achievement");
        // Adds one to the persisted Example counter. That fires the Example event, so listening
        // achievements such as ExampleAchievement recheck their validation.
        AchievementManager.instance.IncrementPersistentData(AchievementKeys.Example, 1);
    }

    public void ShowLandscapeUI(bool show)
    {
        landscapeUI.SetActive(show);
        // The menu is shown exactly when the chosen layout is hidden.
        menuContainer.SetActive(!show);
    }

    public void ShowPortraitUI(bool show)
    {
        portraitUI.SetActive(show);
        menuContainer.SetActive(!show);
    }
}
