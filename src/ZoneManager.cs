using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The round's players and zones: spawning, lookup, ranking, replacement of dead IA and zones
/// wholly encompassed by another.
/// </summary>
public class ZoneManager : MonoBehaviour
{
    public static ZoneManager instance;

    public EditorReferences references = new EditorReferences();

    /// <summary>
    /// Number of IA in a round.
    /// </summary>
    public int IANumber = 5;
    public List<string> IANames = new List<string>();

    /// <summary>
    /// Free space kept between a new zone and the playground's edge or other zones.
    /// </summary>
    private const float SpawnMargin = 2f;
    private const int SpawnTries = 30;

    private List<Player> _players = new List<Player>();
    private List<Zone> _zones = new List<Zone>();
    private int _nextIAID = 2;

    private void Awake()
    {
        instance = this;
    }

    public void RegisterZone(Zone zone, bool isPlayer)
    {
        if (!_zones.Contains(zone))
        {
            _zones.Add(zone);
        }
    }

    public void DeregisterZone(Zone zone)
    {
        _zones.Remove(zone);
    }

    /// <summary>
    /// Removes a registered player; with replace, an IA dying during a round gets a successor.
    /// </summary>
    public void DeregisterPlayer(Player player, bool replace)
    {
        if (!_players.Remove(player))
        {
            return;
        }

        if (replace && player.IsIA && GameManager.instance.IsStarted)
        {
            SpawnPlayer(true);
        }
    }

    /// <summary>
    /// Takes the last round's players and zones away. The lists are emptied first, so the players'
    /// OnDestroy does not bring in replacements; their names, crowns, bars and trails go too.
    /// </summary>
    public void ClearRound()
    {
        List<Player> players = new List<Player>(_players);
        List<Zone> zones = new List<Zone>(_zones);
        _players.Clear();
        _zones.Clear();
        _nextIAID = 2;

        foreach (Player player in players)
        {
            if (!player)
            {
                continue;
            }

            if (player.OwnerID == 1)
            {
                player.KillPlayer(false, true);
            }
            else
            {
                player.Die(false);
            }
        }

        foreach (Zone zone in zones)
        {
            if (zone)
            {
                Destroy(zone.gameObject);
            }
        }

        PoolManager.instance.ReleaseAll();
    }

    /// <summary>
    /// Copies a zone and the player (or IA) prefab at a free spot, with every field set before
    /// their Start reads it. The zone is made first so its outline exists when the player starts.
    /// </summary>
    public Player SpawnPlayer(bool isIA)
    {
        Zone zone = Instantiate(references.ZonePrefab);
        zone.Offset = FindFreeSpot(zone.Radius);

        Player player = Instantiate(isIA ? references.IAPrefab : references.PlayerPrefab);
        player.OwnerID = isIA ? _nextIAID++ : 1;
        player.IsIA = isIA;
        player.PlayerName = isIA ? GetIAName() : NameManager.Instance.GetPlayerName();
        player.SkinId = isIA ? InventoryManager.instance.GetRandomSkin().id : InventoryManager.instance.GetCurrentSkin().id;
        player.Zone = zone.GetComponent<MeshFilter>();
        player.transform.position = new Vector3(zone.Offset.x, zone.Offset.y, 0f);

        zone.OwnerID = player.OwnerID;
        zone.IsPlayer = !isIA;
        zone.Owner = player;

        SkinParameter.Skin skin = InventoryManager.instance.GetSkin(player.SkinId);
        if (skin.defaultSkin)
        {
            int index = isIA ? GetFreeColorIndex() : ColorManager.Instance.PlayerColorIndex;
            zone.IndexColor = index;
            zone.Color = ColorManager.Instance.GetColorForIndex(index);
            zone.ShadowColor = ColorManager.Instance.GetShadowColorForIndex(index);
            zone.ScoreColor = ColorManager.Instance.GetScoreColorForIndex(index);
        }
        else
        {
            Skin skinColors = skin.skinGo.GetComponent<Skin>();
            zone.IndexColor = -1;
            zone.Color = skinColors.ZoneColor;
            zone.ShadowColor = skinColors.ZoneShadowColor;
            zone.ScoreColor = skinColors.ScoreColor;
        }

        RegisterZone(zone, !isIA);
        _players.Add(player);
        return player;
    }

    /// <summary>
    /// The players in play; the hidden local player awaiting a revive is left out (GetPlayerByID finds it).
    /// </summary>
    public List<Player> GetPlayers()
    {
        return _players.FindAll(p => p && p.gameObject.activeSelf);
    }

    public Player GetPlayerByID(int id)
    {
        foreach (Player player in _players)
        {
            if (player && player.OwnerID == id)
            {
                return player;
            }
        }

        return null;
    }

    /// <summary>
    /// Started players in play, highest ZonePercent first; the first is the king and wears the crown.
    /// </summary>
    public List<Player> GetSortedPlayerList()
    {
        List<Player> sorted = _players
            .Where(p => p && p.gameObject.activeInHierarchy && p.PlayerZone)
            .OrderByDescending(p => p.ZonePercent)
            .ToList();
        for (int i = 0; i < sorted.Count; i++)
        {
            Player p = sorted[i];
            bool isKing = i == 0;
            p.IsKing = isKing;
            if (p.Crown)
            {
                p.Crown.SetActive(isKing);
            }
        }

        return sorted;
    }

    /// <summary>
    /// A rival zone whose whole outline lies inside this zone loses its player.
    /// </summary>
    public void CheckEncompass(Zone zone)
    {
        List<Vector2> outline = zone.GetPoints();
        foreach (Zone other in new List<Zone>(_zones))
        {
            if (other == zone || !other || other.IsDestroyed || other.GetPoints() == null)
            {
                continue;
            }

            if (other.GetPoints().All(point => MeshUtils.IsPointInside(point, outline)))
            {
                Player player = GetPlayerByID(other.OwnerID);
                if (player)
                {
                    player.Die();
                }
            }
        }
    }

    /// <summary>
    /// A random point of the playground, kept off its edge and out of other zones; after
    /// SpawnTries the spot farthest from the others is used.
    /// </summary>
    private Vector2 FindFreeSpot(float zoneRadius)
    {
        float range = Mathf.Max(0f, Playground.Instance.Radius - zoneRadius - SpawnMargin);
        Vector2 best = Vector2.zero;
        float bestClearance = float.NegativeInfinity;
        for (int i = 0; i < SpawnTries; i++)
        {
            float angle = Random.Range(0f, 2f * Mathf.PI);
            float distance = range * Mathf.Sqrt(Random.Range(0f, 1f));
            Vector2 spot = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;
            float clearance = GetClearance(spot, zoneRadius);
            if (clearance >= SpawnMargin)
            {
                return spot;
            }

            if (clearance > bestClearance)
            {
                best = spot;
                bestClearance = clearance;
            }
        }

        return best;
    }

    /// <summary>
    /// Free space between a new zone at spot and the nearest other zone (negative when they overlap).
    /// </summary>
    private float GetClearance(Vector2 spot, float zoneRadius)
    {
        float clearance = float.PositiveInfinity;
        foreach (Zone other in _zones)
        {
            if (!other || other.IsDestroyed)
            {
                continue;
            }

            List<Vector2> outline = other.GetPoints();
            if (outline == null)
            {
                // Not started yet: still the starting circle around its Offset.
                clearance = Mathf.Min(clearance, Vector2.Distance(spot, other.Offset) - zoneRadius - other.Radius);
                continue;
            }

            if (MeshUtils.IsPointInside(spot, outline))
            {
                return -zoneRadius;
            }

            foreach (Vector2 point in outline)
            {
                clearance = Mathf.Min(clearance, Vector2.Distance(spot, point) - zoneRadius);
            }
        }

        return clearance;
    }

    /// <summary>
    /// A name from IANames not worn by a player of the round, if any is left.
    /// </summary>
    private string GetIAName()
    {
        List<string> free = IANames.Where(n => !_players.Exists(p => p && p.PlayerName == n)).ToList();
        if (free.Count == 0)
        {
            free = IANames;
        }

        return free.Count > 0 ? free[Random.Range(0, free.Count)] : "IA " + _nextIAID;
    }

    /// <summary>
    /// The first palette index, after the local player's, that no zone of the round uses.
    /// </summary>
    private int GetFreeColorIndex()
    {
        int count = ColorManager.Instance.ColorCount;
        int playerIndex = ColorManager.Instance.PlayerColorIndex;
        for (int step = 1; step < count; step++)
        {
            int index = (playerIndex + step) % count;
            if (!_zones.Exists(z => z && !z.IsDestroyed && z.IndexColor == index))
            {
                return index;
            }
        }

        return (playerIndex + _nextIAID) % count;
    }

    [System.Serializable]
    public class EditorReferences
    {
        public Player PlayerPrefab;
        public Player IAPrefab;
        public Zone ZonePrefab;
    }
}
