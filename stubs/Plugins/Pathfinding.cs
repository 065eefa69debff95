// Stand-in for the A* path-finding plug-in: the scene's AstarPath (global namespace, as in the plug-in) keeps
// the areas it is told to update; no graph is built.
using System.Collections.Generic;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public List<Bounds> Updated = new List<Bounds>();

    private void Awake()
    {
        active = this;
    }

    public void UpdateGraphs(Bounds bounds)
    {
        Updated.Add(bounds);
    }
}

namespace Pathfinding
{
    /// <summary>Declares the plug-in's namespace, which the game's files import.</summary>
    internal static class Namespace
    {
    }
}
