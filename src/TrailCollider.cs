using UnityEngine;

/// <summary>
/// One trail piece. It is laid under its owner, so it only counts for a self-hit once
/// ActivationDelay has passed and the owner has moved off it.
/// </summary>
public class TrailCollider : MonoBehaviour
{
    public int OwnerID;
    public bool IsActive;
    private const float ActivationDelay = 0.2f;

    public void Init(Color color)
    {
        Renderer rend = GetComponent<Renderer>();
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        rend.GetPropertyBlock(props);
        props.SetColor("_Color", color);
        rend.SetPropertyBlock(props);

        IsActive = false;
        CancelInvoke("Activate");
        Invoke("Activate", ActivationDelay);
    }

    private void Activate()
    {
        IsActive = true;
    }
}
