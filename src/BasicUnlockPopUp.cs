/*
 * Puts a skin's icon sprite on its renderer.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class BasicUnlockPopUp : MonoBehaviour {

    public SpriteRenderer IconRenderer;

    public void Set(SkinParameter.Skin skin)
    {
        IconRenderer.sprite = skin.icon;
    }
}
