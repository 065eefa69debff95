/*
 * Swaps a skin model's renderer materials between their registered originals, a shared locked
 * material and tinted originals. RegisterMaterials must run first, because Recolor and SetColor
 * look each renderer up in _materials.
 */
using System.Collections.Generic;

using UnityEngine;

public class Skin : MonoBehaviour {

    public Material TrailMaterial;
    public Color TrailColor;

    public Material ZoneMaterial;
    public Color ZoneColor;
    public Color ZoneShadowColor;

    public Color ScoreColor;
    public Color ExplosionColor;

    public List<Renderer> Renderers = new List<Renderer>();

    Dictionary<Renderer, Material> _materials = new Dictionary<Renderer, Material>();

    public void RegisterMaterials()
    {
        foreach (var r in Renderers)
        {
            // Dictionary.Add throws on a repeated key, so registering twice, or listing one
            // renderer twice, fails.
            _materials.Add(r, r.material);
        }
    }

    public void Darken()
    {
        foreach(var r in Renderers)
        {
            // Every renderer gets the same locked material from UIManager. The originals stay in
            // _materials.
            r.material = UIManager.Instance.references.LockedSkinMaterial;
        }
    }

    public void Recolor()
    {
        foreach (var r in Renderers)
        {
            r.material = _materials[r];
        }
    }

    public void SetColor(Color color)
    {
        foreach (var r in Renderers)
        {
            // The registered material is restored first, so the tint is applied after any Darken
            // is undone.
            r.material = _materials[r];
            r.material.color = color;
        }
    }
}
