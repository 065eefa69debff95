using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses trail pieces, trail masks and destroy effects: an inactive pooled copy is made active,
/// or a new copy is made.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager instance;

    public EditorReferences references = new EditorReferences();

    private List<GameObject> _trails = new List<GameObject>();
    private List<GameObject> _trailMasks = new List<GameObject>();
    private List<GameObject> _destroyFX = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetTrail()
    {
        return Get(_trails, references.TrailPrefab);
    }

    public GameObject GetTrailMask()
    {
        return Get(_trailMasks, references.TrailMaskPrefab);
    }

    public ParticleSystem GetDestroyFX()
    {
        return Get(_destroyFX, references.DestroyFXPrefab.gameObject).GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Puts every trail piece and mask back out of use, when a round is cleared.
    /// </summary>
    public void ReleaseAll()
    {
        foreach (GameObject item in _trails)
        {
            item.SetActive(false);
        }

        foreach (GameObject item in _trailMasks)
        {
            item.SetActive(false);
        }
    }

    private GameObject Get(List<GameObject> pool, GameObject prefab)
    {
        foreach (GameObject item in pool)
        {
            if (!item.activeSelf)
            {
                item.SetActive(true);
                return item;
            }
        }

        GameObject copy = Instantiate(prefab, transform);
        copy.SetActive(true);
        pool.Add(copy);
        return copy;
    }

    [System.Serializable]
    public class EditorReferences
    {
        public GameObject TrailPrefab;
        public GameObject TrailMaskPrefab;
        public ParticleSystem DestroyFXPrefab;
    }
}
