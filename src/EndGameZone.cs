using UnityEngine;

/// <summary>
/// Copy of the local player's last zone shown on the end screen, coloured like the zone.
/// </summary>
public class EndGameZone : MonoBehaviour
{
    public MeshFilter ShadowMesh;
    public Color Color;
    public Color ShadowColor;

    private void Start()
    {
        SetRendererColor(GetComponent<Renderer>(), Color);
        SetRendererColor(ShadowMesh.GetComponent<Renderer>(), ShadowColor);
    }

    private void SetRendererColor(Renderer rend, Color color)
    {
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        rend.GetPropertyBlock(props);
        props.SetColor("_Color", color);
        rend.SetPropertyBlock(props);
    }
}
