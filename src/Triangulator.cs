using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear-clipping triangulation of a simple polygon of either winding: n points give n - 2
/// triangles, each wound like the outline.
/// </summary>
public class Triangulator
{
    private readonly Vector2[] _points;

    public Triangulator(Vector2[] points)
    {
        _points = points;
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        int n = _points.Length;
        if (n < 3)
        {
            return indices.ToArray();
        }

        // Positive for counter-clockwise outlines; ears must turn the same way as the outline.
        float winding = 0f;
        for (int i = 0, j = n - 1; i < n; j = i++)
        {
            winding += _points[j].x * _points[i].y - _points[i].x * _points[j].y;
        }
        float sign = winding >= 0f ? 1f : -1f;

        List<int> remaining = new List<int>();
        for (int i = 0; i < n; i++)
        {
            remaining.Add(i);
        }

        int current = 0;
        int misses = 0;
        while (remaining.Count > 3)
        {
            current %= remaining.Count;
            int prev = remaining[(current + remaining.Count - 1) % remaining.Count];
            int vertex = remaining[current];
            int next = remaining[(current + 1) % remaining.Count];

            // After a full turn without an ear (self-touching or degenerate outline), a convex
            // corner is clipped anyway, then any corner, so the count stays n - 2.
            bool forced = misses >= 2 * remaining.Count || (misses >= remaining.Count && IsConvex(prev, vertex, next, sign));
            if (forced || IsEar(prev, vertex, next, sign, remaining))
            {
                indices.Add(prev);
                indices.Add(vertex);
                indices.Add(next);
                remaining.RemoveAt(current);
                misses = 0;
            }
            else
            {
                current++;
                misses++;
            }
        }

        indices.Add(remaining[0]);
        indices.Add(remaining[1]);
        indices.Add(remaining[2]);
        return indices.ToArray();
    }

    private bool IsConvex(int a, int b, int c, float sign)
    {
        return Cross(_points[a], _points[b], _points[c]) * sign > 0f;
    }

    /// <summary>
    /// A convex corner whose triangle holds no other remaining point (points at its corners aside).
    /// </summary>
    private bool IsEar(int a, int b, int c, float sign, List<int> remaining)
    {
        if (!IsConvex(a, b, c, sign))
        {
            return false;
        }

        Vector2 pa = _points[a];
        Vector2 pb = _points[b];
        Vector2 pc = _points[c];
        foreach (int index in remaining)
        {
            Vector2 p = _points[index];
            if (index == a || index == b || index == c || p == pa || p == pb || p == pc)
            {
                continue;
            }

            if (Cross(pa, pb, p) * sign >= 0f && Cross(pb, pc, p) * sign >= 0f && Cross(pc, pa, p) * sign >= 0f)
            {
                return false;
            }
        }

        return true;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }
}
