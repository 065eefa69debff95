using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steers a computer player: a trip of waypoints out of its zone, within the playground, then back
/// into its zone. A new trip is planned at start, on getting home and after the last waypoint.
/// </summary>
public class IA : MonoBehaviour
{
    /// <summary>
    /// Distance at which a waypoint counts as reached (the turning circle is about 2.5 units wide).
    /// </summary>
    private const float ReachDistance = 3f;

    /// <summary>
    /// How far past the zone's outline a trip goes.
    /// </summary>
    private const float MinTripLength = 4f;
    private const float MaxTripLength = 10f;

    private List<Vector3> _destinations = new List<Vector3>();
    private int _index;

    private void Start()
    {
        ChooseDestinations();
    }

    public Vector3 GetCurrentDestination()
    {
        Vector3 target = _destinations[_index];
        if (Vector2.Distance(target, transform.position) < ReachDistance)
        {
            _index++;
            if (_index >= _destinations.Count)
            {
                ChooseDestinations();
            }
        }

        return _destinations[_index];
    }

    /// <summary>
    /// Out along a random ray from home to past the zone's outline, a turn of 60 to 90 degrees
    /// around home, then home again (the zone's Offset, or its nearest outline point when cut away).
    /// </summary>
    public void ChooseDestinations()
    {
        Zone zone = GetComponent<Player>().Zone.GetComponent<Zone>();
        List<Vector2> outline = zone.GetPoints();
        float limit = Playground.Instance.Radius - 1f;

        Vector2 home = zone.Offset;
        if (!MeshUtils.IsPointInside(home, outline))
        {
            home = outline[0];
            foreach (Vector2 point in outline)
            {
                if (Vector2.Distance(point, transform.position) < Vector2.Distance(home, transform.position))
                {
                    home = point;
                }
            }
        }

        Vector2 first = home;
        Vector2 second = home;
        for (int attempt = 0; attempt < 10; attempt++)
        {
            float angle = Random.Range(0f, 2f * Mathf.PI);
            Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

            // Walks out from home until the outline is crossed.
            float distance = 0f;
            while (distance < 2f * limit && MeshUtils.IsPointInside(home + direction * distance, outline))
            {
                distance += 1f;
            }

            distance += Random.Range(MinTripLength, MaxTripLength);
            first = ClampToPlayground(home + direction * distance, limit);
            float turn = Random.Range(60f, 90f) * Mathf.Deg2Rad * (Random.Range(0, 2) == 0 ? 1f : -1f);
            Vector2 turned = new Vector2(Mathf.Cos(angle + turn), Mathf.Sin(angle + turn));
            second = ClampToPlayground(home + turned * distance, limit);
            if (!MeshUtils.IsPointInside(first, outline))
            {
                break;
            }
        }

        _destinations = new List<Vector3> { first, second, home };
        _index = 0;
    }

    private Vector2 ClampToPlayground(Vector2 point, float limit)
    {
        return point.magnitude > limit ? point.normalized * limit : point;
    }
}
