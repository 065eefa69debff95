using UnityEngine;
using Lean.Localization;

using DG.Tweening;

using UnityEngine.UI;

/// <summary>
/// Declares only references to an icon and a text; it has no behaviour of its own.
/// </summary>
public class BasicHelpPopUp : MonoBehaviour {

    public SpriteRenderer IconRenderer;
    public Text Description;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
