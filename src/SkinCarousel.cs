using UnityEngine;

/// <summary>
/// The wardrobe's carousel; SkinList only holds a reference to it.
/// </summary>
public class SkinCarousel : MonoBehaviour
{
}
