using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with only the default Start and Update stubs.
/// </summary>
public class Test : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
