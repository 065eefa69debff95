// Stand-in for the game engine's rendering types (UnityEngine): meshes, renderers, materials, particles,
// lights and cameras. Nothing is drawn; only what the game reads back (mesh normals and bounds, line
// positions, colours, the camera's viewport mapping) is kept or computed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Triangle mesh: normals and bounds are computed from its vertices and triangles.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector3[] _normals = new Vector3[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
        public Vector3[] normals => (Vector3[])_normals.Clone();
        public Bounds bounds { get; private set; }

        /// <summary>Setting the triangles also recalculates the bounds, as the engine does.</summary>
        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set { _triangles = (int[])value.Clone(); RecalculateBounds(); }
        }

        /// <summary>Vertex normal = normalized sum of the face normals (normalized cross(b-a, c-a)) of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sum = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]).normalized;
                sum[a] += face;
                sum[b] += face;
                sum[c] += face;
            }
            _normals = sum.Select(n => n.normalized).ToArray();
        }

        /// <summary>Local axis-aligned box of the vertices.</summary>
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) / 2, max - min);
        }

        public void RecalculateTangents()
        {
        }
    }

    /// <summary>Holds the mesh that a renderer and a MeshCollider use.</summary>
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    /// <summary>Material with a colour and a render queue.</summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
        }

        internal Material()
        {
        }
    }

    /// <summary>Per-renderer property overrides (colours by property name).</summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            Colors[name] = value;
        }
    }

    /// <summary>Base of the renderers: its own material instance and a copy of the last property block.</summary>
    public class Renderer : Component
    {
        [SerializeField] private Material _material;
        private bool _ownMaterial;
        private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        /// <summary>The first read clones the material once, so each renderer has its own instance.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    _material = _material ? new Material(_material) : new Material();
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = true;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock block)
        {
            block.Colors.Clear();
            foreach (KeyValuePair<string, Color> pair in _block.Colors)
            {
                block.Colors[pair.Key] = pair.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            _block.Colors.Clear();
            foreach (KeyValuePair<string, Color> pair in block.Colors)
            {
                _block.Colors[pair.Key] = pair.Value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    /// <summary>A polyline whose positions are kept and read back.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> _positions = new List<Vector3>();
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        /// <summary>Growing adds points at the origin; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get => _positions.Count;
            set
            {
                if (value < _positions.Count)
                {
                    _positions.RemoveRange(value, _positions.Count - value);
                }
                while (_positions.Count < value)
                {
                    _positions.Add(Vector3.zero);
                }
            }
        }

        /// <summary>Sets the first min(positionCount, length) points.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Count; i++)
            {
                _positions[i] = positions[i];
            }
        }

        /// <summary>Copies the first min(positionCount, length) points and returns how many.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Count);
            _positions.CopyTo(0, positions, 0, n);
            return n;
        }

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys over 0..1 (kept, not evaluated).</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colors, GradientAlphaKey[] alphas)
        {
            colorKeys = (GradientColorKey[])colors.Clone();
            alphaKeys = (GradientAlphaKey[])alphas.Clone();
        }
    }

    /// <summary>Particle emitter: only its colour-over-lifetime settings are kept.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private bool _colorOverLifetimeEnabled;
        [SerializeField] private Gradient _colorOverLifetime;

        /// <summary>A handle onto the system's settings: writes go to the system, as in the engine.</summary>
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        /// <summary>Nothing is emitted or drawn.</summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get => _system._colorOverLifetimeEnabled;
                set => _system._colorOverLifetimeEnabled = value;
            }

            public Gradient color
            {
                get => _system._colorOverLifetime;
                set => _system._colorOverLifetime = value;
            }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>Orthographic camera looking along its forward axis; Render draws nothing.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>First live, enabled camera whose object is active and tagged "MainCamera".</summary>
        public static Camera main => Host.All<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>(0,0) at the bottom-left of the view, (1,1) at the top-right; z is the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion r = transform.rotation;
            Vector3 local = new Quaternion(-r.x, -r.y, -r.z, r.w) * (position - transform.position);
            return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
        }

        public void Render()
        {
        }
    }
}
