using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Point-in-outline tests (even-odd rule) and mesh area.
/// </summary>
public static class MeshUtils
{
    /// <summary>
    /// Distance under which a point counts as lying on the outline.
    /// </summary>
    private const float EdgeEpsilon = 0.01f;

    public static bool IsPointInside(Vector3 point, List<Vector2> outline)
    {
        return IsPointInside(new Vector2(point.x, point.y), outline);
    }

    /// <summary>
    /// Even-odd rule: a ray to +x crosses the outline an odd number of times from inside.
    /// </summary>
    public static bool IsPointInside(Vector2 point, List<Vector2> outline)
    {
        bool inside = false;
        for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
        {
            Vector2 a = outline[i];
            Vector2 b = outline[j];
            if ((a.y > point.y) != (b.y > point.y)
                && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
            {
                inside = !inside;
            }
        }

        return inside;
    }

    /// <summary>
    /// With skipEdges, a point lying on the outline is left out of the test (counts as inside).
    /// </summary>
    public static bool IsPointInsideSkipEdges(Vector2 point, List<Vector2> outline, bool skipEdges)
    {
        if (skipEdges && IsPointOnOutline(point, outline))
        {
            return true;
        }

        return IsPointInside(point, outline);
    }

    /// <summary>
    /// True when all the points are inside; with skipEdges, points on the outline are left out.
    /// </summary>
    public static bool IsPointInsideSkipEdges(List<Vector2> points, List<Vector2> outline, bool skipEdges)
    {
        foreach (Vector2 point in points)
        {
            if (!IsPointInsideSkipEdges(point, outline, skipEdges))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sum of the mesh's triangle areas.
    /// </summary>
    public static float GetMeshArea(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        float area = 0f;
        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            Vector3 a = vertices[triangles[i]];
            area += Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a).magnitude * 0.5f;
        }

        return area;
    }

    private static bool IsPointOnOutline(Vector2 point, List<Vector2> outline)
    {
        for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
        {
            Vector2 a = outline[j];
            Vector2 edge = outline[i] - a;
            float length = edge.sqrMagnitude;
            float t = length > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, edge) / length) : 0f;
            if (Vector2.Distance(point, a + edge * t) <= EdgeEpsilon)
            {
                return true;
            }
        }

        return false;
    }
}
