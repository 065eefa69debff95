using UnityEngine;

/// <summary>
/// Copy of the local player's last zone shown on the end screen, with the zone's colours.
/// </summary>
public class EndGameZone : MonoBehaviour
{
    public MeshFilter ShadowMesh;
    public Color Color;
    public Color ShadowColor;
}
