/*
 * Shows a spinning 3D preview of a skin while the pop-up is open and hides the cross-promotion
 * display meanwhile. Set builds the preview, and Close removes it, puts the camera container back
 * and lets InventoryManager mark the pop-up as closed.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class BasicPopUp : MonoBehaviour {

    public Button closeButton;

    public RectTransform PopUp;

    GameObject _skin3D;

	// Use this for initialization
	void Start () {
        VoodooSauce.HideCrossPromo();
    }

    public void Set(SkinParameter.Skin skin, bool unlock)
    {
        VoodooSauce.HideCrossPromo();
        // The preview is a new copy of the skin prefab under the camera container. Close destroys
        // it, so each Set needs a matching Close.
        _skin3D = Instantiate(skin.skinGo, UIManager.Instance.references.CameraSkinContainer.transform);
        // The Close listener is taken off before it is added, so one click runs Close once.
        closeButton.onClick.RemoveListener(Close);
        closeButton.onClick.AddListener(Close);
        var rotate = _skin3D.AddComponent<Rotate>();
        rotate.speed = 50;
        rotate.eulerAngles = new Vector3(0, 1, 0);
        // Moves the container to z = -18 while the preview shows. Close resets it to the origin.
        UIManager.Instance.references.CameraSkinContainer.transform.localPosition = new Vector3(0, 0, -18);
    }
    
    public void Close()
    {
        Destroy(_skin3D);
        VoodooSauce.ShowCrossPromo(null, null);
        UIManager.Instance.references.CameraSkinContainer.transform.localPosition = Vector3.zero;
        InventoryManager.instance.HideUnlockPopUp();
    }

}
