using UnityEngine;

/// <summary>
/// The round's arena: a disc of Radius around the origin.
/// </summary>
public class Playground : MonoBehaviour
{
    public static Playground Instance;

    public float Radius = 50f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The area as a percentage of the arena's.
    /// </summary>
    public float GetPercent(float area)
    {
        return area / (Mathf.PI * Radius * Radius) * 100f;
    }
}
