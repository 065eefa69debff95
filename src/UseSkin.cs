using UnityEngine;

/// <summary>
/// Puts the player's skin in as Player.Skin and colours the player with its zone's colour.
/// </summary>
public class UseSkin : MonoBehaviour
{
    /// <summary>
    /// The local player's skin starts hidden (Player.StartAnim shows it); an IA's is shown at once.
    /// </summary>
    public void Apply()
    {
        Player player = GetComponent<Player>();
        if (player.Skin)
        {
            Destroy(player.Skin);
        }

        player.Skin = Instantiate(InventoryManager.instance.GetSkin(player.SkinId).skinGo, transform);
        player.Skin.SetActive(player.IsIA);
        player.SetColor(player.Zone.GetComponent<Zone>().Color);
    }
}
