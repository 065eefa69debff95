using UnityEngine;

/// <summary>
/// Turns its object by eulerAngles * speed degrees per second.
/// </summary>
public class Rotate : MonoBehaviour
{
    public float speed;
    public Vector3 eulerAngles;

    private void Update()
    {
        transform.Rotate(eulerAngles * speed * Time.deltaTime);
    }
}
