using UnityEngine;

/// <summary>
/// Beside the player's 2D collider: hands its 2D trigger events to the player.
/// </summary>
public class TriggerFrom2D : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        GetComponent<Player>().TriggerEnterFrom2D(other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        GetComponent<Player>().TriggerExitFrom2D(other);
    }
}
