using UnityEngine;

/// <summary>
/// Puts its object back out of use (inactive, so the pool reuses it) once its effect is over.
/// </summary>
public class AutoDesactive : MonoBehaviour
{
    public float Duration = 1f;

    public void Init()
    {
        CancelInvoke("Desactive");
        Invoke("Desactive", Duration);
    }

    private void Desactive()
    {
        gameObject.SetActive(false);
    }
}
