using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plane geometry helpers.
/// </summary>
public static class MathUtils
{
    /// <summary>
    /// Area enclosed by the outline (shoelace formula), whatever its winding; 0 under three points.
    /// </summary>
    public static float GetPolygonSurface(List<Vector2> points)
    {
        if (points.Count < 3)
        {
            return 0f;
        }

        float doubleArea = 0f;
        for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
        {
            doubleArea += points[j].x * points[i].y - points[i].x * points[j].y;
        }

        return Mathf.Abs(doubleArea) * 0.5f;
    }
}
