/*
 * Keeps one player's territory as an ordered polygon outline, builds the flat render mesh, shadow
 * mesh and colliders from it, and reshapes it when a trail closes (DrawZone) or another zone cuts
 * through it (CutZone). DrawZone splices the trail into the outline in two ways, and
 * GenerateZoneMesh keeps the candidate with the larger surface. The removed region is replayed by
 * CreatedAnim and, under the new cut algorithm, used to kill other players inside it. CutZone runs
 * either the collider-based CutZoneNew or an older point-removal path; both rebuild the mesh and
 * call SetPercent on the owner. The exit state is set by SetPlayerExitPosition before a trail
 * closes and steers which piece survives a cut, with Vector2.zero and index -1 meaning none; Start
 * must run first because it creates the outline, meshes and 2D collider that the other methods
 * read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Zone : MonoBehaviour
{
    /// <summary>
    /// Pairs one outline arc left by the old-algorithm cut with the inside runs of the cutting zone
    /// that lie nearest each of its ends; CutZone chains these into candidate polygons.
    /// </summary>
    public struct ZoneCollisionInfo
    {
        /// <summary>
        /// Remaining outline vertices of one arc, in outline order.
        /// </summary>
        public List<Vector2> Points;
        /// <summary>
        /// Run matched to the arc's first point, ordered so it ends near that point and can be
        /// placed before Points.
        /// </summary>
        public List<Vector2> StartPoints;
        /// <summary>
        /// Run matched to the arc's last point, ordered so it starts near that point.
        /// </summary>
        public List<Vector2> EndPoints;
        /// <summary>
        /// Index of the matched run in CutZone's run list, or -1 when none matched; equal
        /// StartIndex and EndIndex means a single run closes the arc by itself.
        /// </summary>
        public int StartIndex;
        public int EndIndex;
        public ZoneCollisionInfo(List<Vector2> points, List<Vector2> startPoints, int startIndex, List<Vector2> endPoints, int endIndex)
        {
            Points = points;
            StartPoints = startPoints;
            EndPoints = endPoints;
            StartIndex = startIndex;
            EndIndex = endIndex;
        }
    }

    private Vector2[] polygon;
    public GameObject Dot;
    Vector2 center;
    /// <summary>
    /// Current outline in order; GetPoints hands out this same list, and each successful
    /// GenerateZoneMesh replaces it with a copy of the kept candidate.
    /// </summary>
    private List<Vector2> zonePoints;
    
    List<GameObject> _dots = new List<GameObject>();

    private GameObject dotCenterZone;

    private GameObject dotCenterPoints;
    private GameObject dotCenterPlayerZone;

    /// <summary>
    /// Main mesh filter, fetched in Start; ShadowMesh is given the same Mesh object on every
    /// rebuild.
    /// </summary>
    private MeshFilter _mesh;
    private List<GameObject> dots = new List<GameObject>();
    private bool _switched;
    private int _currentCase;
    private int _switchedCase;
    /// <summary>
    /// After SetPlayerExitPosition this holds an outline vertex, not the raw position; Vector3.zero
    /// means no exit, and DrawZone clears it after each capture.
    /// </summary>
    private Vector3 _playerExitPosition;
    /// <summary>
    /// Outline vertex nearest the trail's last point, found in DrawZone.
    /// </summary>
    int _indexEnter;
    /// <summary>
    /// Outline vertex nearest the recorded exit; -1 means no exit, and GetExitPosition treats any
    /// out-of-range value the same way.
    /// </summary>
    int _indexExit = -1;
    MeshCollider _collider;

    /// <summary>
    /// Created only when EnableNewCutAlgo is on in Start; its points follow zonePoints after each
    /// rebuild.
    /// </summary>
    private PolygonCollider2D _zone2DCollider;
    private GameObject _zone2DGo;
    
    public MeshFilter ShadowMesh;
    public MeshFilter MaskMesh;
    public MeshFilter CreatedMesh;
    public MeshRenderer ShadowStartRenderer;


    /// <summary>
    /// Radius of the starting circle; Start derives the point count from it.
    /// </summary>
    public float Radius = 10f;
    public Player Owner;
    public int OwnerID;
    /// <summary>
    /// Centre of the starting circle, in the mesh's local coordinates.
    /// </summary>
    public Vector2 Offset;

    public Color dotColor;

    public int IndexColor;
    public Color Color;
    public Color ShadowColor;
    public Color ScoreColor;

    private Vector3 _normal = new Vector3(0, 0, 0);
    
    public Renderer Renderer;
    /// <summary>
    /// Start, Die and CreatedAnim each replace this with a fresh block whenever they write colours.
    /// </summary>
    MaterialPropertyBlock propBlock;

    public bool IsDestroyed;

    /// <summary>
    /// Shared by CreatedAnim and Die; each kills the running sequence before starting a new one, so
    /// two sequences never write colours at once.
    /// </summary>
    private Sequence createdTween;
    public bool IsPlayer;

    /// <summary>
    /// True when GenerateZoneMesh had to reverse the triangle winding.
    /// </summary>
    private bool _reversed = false;
    private bool _pause;

    /// <summary>
    /// Copy of _shortCase or _longCase for whichever candidate GenerateZoneMesh kept.
    /// </summary>
    private int _case;

    /// <summary>
    /// Branch code from DrawZone for the candidate that drops the shorter arc: 1 or 2 when that arc
    /// wraps past index 0, 3 when it is the direct index range.
    /// </summary>
    private int _shortCase;

    /// <summary>
    /// Same for the candidate that drops the longer arc: 5 or 6 when it wraps past index 0, 7 for
    /// the direct index range.
    /// </summary>
    private int _longCase;

    /// <summary>
    /// Filled by OnPlayerEnter; Die forces each entry out.
    /// </summary>
    private List<Player> _playersInZone = new List<Player>();

    void Start() {
        gameObject.name = "Zone_" + OwnerID;
        ZoneManager.instance.RegisterZone(this, IsPlayer);
        _mesh = GetComponent<MeshFilter>();
        

        // A child object holds the trigger collider; GetIntersections switches this child's layer
        // for its linecasts, and IsPointInside2DCollider queries it.
        if (GameManager.instance.EnableNewCutAlgo)
        {
            // Generate 2D collider for fast collision checks
            _zone2DGo = new GameObject("Zone2DCollider");
            _zone2DGo.transform.SetParent(transform);
            _zone2DGo.tag = "Zone";
            _zone2DCollider = _zone2DGo.AddComponent<PolygonCollider2D>();
            _zone2DCollider.isTrigger = true;
        }

        var renderers = GetComponents<Renderer>();
        foreach (var rend in renderers)
        {
            // Each renderer on this object is drawn at queue 3002, after the shadow mesh, which is
            // set to 2000 below.
            rend.material.renderQueue = 3002;
        }


        // The angle step is 2π·noise with noise = 0.08/Radius, so neighbouring points are about
        // 2π·0.08 ≈ 0.5 units apart whatever the radius; Radius 10 gives noise 0.008 and about 126
        // points. The first point sits one step past angle 0, and the last lands within one step
        // after 2π, just before the first.
        float noise = 0.08f / Radius;
        float startAngle = 0;
        int nbPoint = (int) (1f / noise + 1f);
        Vector2[] vertices2D = new Vector2[nbPoint];
        for (int i = 0; i < nbPoint; i++) {
            startAngle += 2 * Mathf.PI * noise;
            float X = Radius * Mathf.Cos(startAngle) + Offset.x;
            float Y = Radius * Mathf.Sin(startAngle) + Offset.y;
            vertices2D[i] = new Vector2(X, Y);
        }

        // Builds the first outline, meshes and MeshCollider; zonePoints stays null until this
        // call.
        GenerateZoneMesh(vertices2D);


        propBlock = new MaterialPropertyBlock();
        GetComponent<Renderer>().GetPropertyBlock(propBlock);
        propBlock.SetColor("_Color", Color);
        GetComponent<Renderer>().SetPropertyBlock(propBlock);

        // Set Shadow & Mask Color
        propBlock = new MaterialPropertyBlock();
        // CreatedMesh's block is filled with ShadowColor here but applied only further down,
        // together with the start shadow.
        CreatedMesh.GetComponent<Renderer>().GetPropertyBlock(propBlock);
        propBlock.SetColor("_Color", ShadowColor);

        ShadowMesh.GetComponent<Renderer>().material.renderQueue = 2000;
        // Offsets the shadow one unit along local +z; Die later animates it back to 0.
        ShadowMesh.transform.localPosition = Vector3.forward;

        // Player Start Zone Shadow :
        var emptyPropBlock = new MaterialPropertyBlock();
        ShadowMesh.GetComponent<Renderer>().GetPropertyBlock(emptyPropBlock);
        emptyPropBlock.SetColor("_Color", ShadowColor);
        ShadowMesh.GetComponent<Renderer>().SetPropertyBlock(emptyPropBlock);

        CreatedMesh.GetComponent<Renderer>().SetPropertyBlock(propBlock);
        ShadowStartRenderer.SetPropertyBlock(emptyPropBlock);
        ShadowStartRenderer.transform.position = new Vector3(Offset.x, Offset.y, 0.49f);

        // The capture meshes stay hidden until CreatedAnim shows them.
        CreatedMesh.gameObject.SetActive(false);
        MaskMesh.gameObject.SetActive(false);
    }

    public void SetPlayerStartShadow(bool active)
    {
        ShadowStartRenderer.gameObject.SetActive(active);
    }

    /// <summary>
    /// Deregisters and flags the zone at once, so DrawZone and both cut paths stop reshaping it,
    /// then fades the colour to ShadowColor over 0.22 s and moves the object to z 1 over 0.25 s.
    /// </summary>
    public void Die() {
        ZoneManager.instance.DeregisterZone(this);
        IsDestroyed = true;

        if (createdTween != null)
        {
            createdTween.Kill();
        }

        createdTween = DOTween.Sequence();
        var tempColor = ShadowColor;
        var currentColor = Color;
        // Each tween update writes both _Color and _ColorConstant, replacing the shared propBlock
        // field.
        createdTween.Join(DOTween.To(() => currentColor, x => currentColor = x, tempColor, .22f).OnUpdate(() => {
            propBlock = new MaterialPropertyBlock();
            Renderer.GetPropertyBlock(propBlock);
            propBlock.SetColor("_Color", currentColor);
            propBlock.SetColor("_ColorConstant", currentColor);
            Renderer.SetPropertyBlock(propBlock);
        }));
        // Destruction comes from this move's OnComplete; the move is not in createdTween, so
        // killing that sequence does not stop it.
        transform.DOMoveZ(1f, .25f).OnComplete(Destroy);
        ShadowMesh.transform.DOLocalMoveZ(0f, .25f);
        
        // Iterating a snapshot keeps the loop valid if ForceZoneExit changes _playersInZone
        // through OnPlayerExit.
        var players = _playersInZone.ToArray();
        foreach (Player p in players)
        {
            if (p != null)
            {
                p.ForceZoneExit(this);   
            }    
        }
        _playersInZone.Clear();
    }

    /// <summary>
    /// A zero-argument wrapper so it can be passed to OnComplete; the inner call resolves to
    /// Object.Destroy because that overload takes an argument.
    /// </summary>
    void Destroy() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Triangulates a polygon and installs it as a flat z = 0 mesh on the given filter; unlike
    /// GenerateZoneMesh it leaves the winding, UVs, colliders and zonePoints alone.
    /// </summary>
    public void GenerateMesh(Vector2[] vertices2D, MeshFilter mesh) {
        Triangulator tr = new Triangulator(vertices2D);
        int[] indices = tr.Triangulate();

        Vector3[] vertices3D = new Vector3[vertices2D.Length];
        for (int i = 0; i < vertices3D.Length; i++)
            vertices3D[i] = new Vector3(vertices2D[i].x, vertices2D[i].y, 0);

        Mesh mesh2D = new Mesh();
        mesh2D.vertices = vertices3D;
        mesh2D.triangles = indices;
        mesh2D.RecalculateNormals();
        mesh2D.RecalculateBounds();

        mesh.mesh = mesh2D;
    }

    
    /// <summary>
    /// Single-outline rebuild used by Start and both cut paths; the second candidate is empty.
    /// </summary>
    public void GenerateZoneMesh(Vector2[] vertices) {
        GenerateZoneMesh(vertices, new List<Vector2>().ToArray());
    }

    
    /// <summary>
    /// Compares the polygon surfaces of two candidate outlines and rebuilds the zone from the
    /// larger one, returning 1 for the first and 2 for the second; a tie keeps the first. Both
    /// branches return before changing anything when the first list is empty. On success it
    /// replaces zonePoints, the main and shadow meshes, the winding, the UVs, the MeshCollider and,
    /// under the new algorithm, the 2D collider points.
    /// </summary>
    public int GenerateZoneMesh(Vector2[] vertices2DShort, Vector2[] vertices2DLong) {
        // Removes the old MeshCollider so it can be rebuilt from the new mesh later in this
        // method; an empty short list returns early below, so the collider is kept.
        if (_collider && vertices2DShort.Length > 0) {
            Destroy(_collider);
        }
        // These list copies become zonePoints, so later edits to zonePoints never reach the
        // caller's arrays.
        var vertices2DShorts = new List<Vector2>();
        var vertices2DLongs = new List<Vector2>();

        Vector3[] vertices3DShort = new Vector3[vertices2DShort.Length];
        for (int i = 0; i < vertices3DShort.Length; i++)
        {
            vertices3DShort[i] = new Vector3(vertices2DShort[i].x, vertices2DShort[i].y, 0);
            vertices2DShorts.Add(vertices2DShort[i]);
        }

        Vector3[] vertices3DLong = new Vector3[vertices2DLong.Length];
        for (int i = 0; i < vertices2DLong.Length; i++)
        {
            vertices3DLong[i] = new Vector3(vertices2DLong[i].x, vertices2DLong[i].y, 0);
            vertices2DLongs.Add(vertices2DLong[i]);
        }

        Mesh mesh2DShort = new Mesh();
        
        List<Vector2> vert2DShort = new List<Vector2>();
        vert2DShort.AddRange(vertices2DShort);

        List<Vector2> vert2DLong = new List<Vector2>();
        vert2DLong.AddRange(vertices2DLong);
        
        float polyShortSurface = MathUtils.GetPolygonSurface(vert2DShort);
        float polyLongSurface = MathUtils.GetPolygonSurface(vert2DLong);

        int retour = 0;

        var zonePointsForDots = new List<Vector2>();
        if (polyShortSurface >= polyLongSurface) {
            retour = 1;

            if (vertices2DShorts.Count > 0)
            {
                zonePoints = vertices2DShorts;

                Triangulator tr = new Triangulator(vertices2DShort);
                int[] indices = tr.Triangulate();
                mesh2DShort.vertices = vertices3DShort;
                mesh2DShort.triangles = indices;
                mesh2DShort.RecalculateNormals();
                mesh2DShort.RecalculateBounds();
                _mesh.mesh = mesh2DShort;
                ShadowMesh.mesh = mesh2DShort;

                zonePointsForDots.AddRange(vertices2DShort);

            }
            else
            {
                return 1;
            }
            _case = _shortCase;
        }
        else {
            retour = 2;

            if (vertices2DShorts.Count > 0) {
                zonePoints = vertices2DLongs;
                Triangulator tr = new Triangulator(vertices2DLong);
                int[] indices = tr.Triangulate();
                mesh2DShort.vertices = vertices3DLong;
                mesh2DShort.triangles = indices;
                mesh2DShort.RecalculateNormals();
                mesh2DShort.RecalculateBounds();
                _mesh.mesh = mesh2DShort;
                ShadowMesh.mesh = mesh2DShort;
                
                zonePointsForDots.AddRange(vertices2DLong);

            }
            else {
                return 2;
            }

            _case = _longCase;
        }

        // Any first normal whose z does not round to -1 triggers a flip. Reversing the whole index
        // array reverses every triangle's vertex order: for example, triangles (0,1,2),(0,2,3)
        // become (3,2,0),(2,1,0).
        _normal = _mesh.mesh.normals[0];
        if (Mathf.Round(_normal.z) > -1f)
        {
            _mesh.mesh.triangles = _mesh.mesh.triangles.Reverse().ToArray();
            _mesh.mesh.RecalculateNormals();
            _mesh.mesh.RecalculateBounds();

            ShadowMesh.mesh.triangles = ShadowMesh.mesh.triangles.Reverse().ToArray();
            ShadowMesh.mesh.RecalculateNormals();
            ShadowMesh.mesh.RecalculateBounds();

            _normal = _mesh.mesh.normals[0];
            _reversed = true;
            _normal = _mesh.mesh.normals[0];
        }
        else
        {
            _reversed = false;
        }

        // This is a plain vertex average, not an area centroid.
        Vector2 tot = new Vector2();
        foreach (var vert in zonePointsForDots)
            tot += vert;
        center = tot / zonePointsForDots.Count;

        // The new MeshCollider is added after the mesh is assigned; the old one was destroyed at
        // the top of the method.
        _collider = gameObject.AddComponent<MeshCollider>();

        Bounds bounds = _mesh.mesh.bounds;
        Vector3[] vertices3D = _mesh.mesh.vertices;

        // UVs are the vertex x and y divided by 75, so a texture repeats every 75 units and stays
        // aligned across rebuilds: a vertex at (150, -75) gets UV (2, -1).
        Vector2[] uvs = new Vector2[zonePointsForDots.Count];
        for (int i = 0; i < vertices3D.Length; i++)
        {
            uvs[i] = new Vector2((vertices3D[i].x) / 75, (vertices3D[i].y) / 75);
        }

        _mesh.mesh.uv = uvs;
        _mesh.mesh.RecalculateNormals();
        _mesh.mesh.RecalculateBounds();
        _mesh.mesh.RecalculateTangents();
        
        if (GameManager.instance.EnableNewCutAlgo)
        {
            // Keeps the trigger used by GetIntersections and IsPointInside2DCollider in step with
            // the new outline.
            _zone2DCollider.points = zonePoints.ToArray();   
        }

        return retour;
    }

    /// <summary>
    /// Returns the live list, not a copy; CutZone on another zone reads it as the cutter's outline.
    /// </summary>
    public List<Vector2> GetPoints() {
        return zonePoints;
    }
    
    /// <summary>
    /// Sets back the "no exit" values that the other methods test for.
    /// </summary>
    public void ReinitPlayerExitPosition() {
        _indexExit = -1;
        _playerExitPosition = Vector2.zero;
    }

    /// <summary>
    /// Snaps the position to the nearest outline vertex and stores that vertex; with an empty
    /// outline the index keeps its old value and no position is stored.
    /// </summary>
    public void SetPlayerExitPosition(Vector3 position) {
        SetIndexExit(position);

        if (zonePoints.Count > 0)
        {
            _playerExitPosition = zonePoints[_indexExit];   
        }
    }

    /// <summary>
    /// Vector2.zero doubles as "no exit", which IsUserOverwhelmByCutter relies on.
    /// </summary>
    public Vector2 GetExitPosition() {
        if (zonePoints.Count > 0 && _indexExit > -1 && _indexExit < zonePoints.Count) {
            return zonePoints[_indexExit];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Linear nearest-vertex search; because the start distance is 10,000,000, a vertex farther
    /// than that is never chosen, and ties keep the lower index.
    /// </summary>
    void SetIndexExit(Vector3 position) {
        float distanceExit = 10000000;
        for (int i = 0; i < zonePoints.Count; i++) {
            float dist = Vector2.Distance(zonePoints[i], new Vector2(position.x, position.y));
            if (dist < distanceExit) {
                _indexExit = i;
                distanceExit = dist;
            }
        }
    }
    
    /// <summary>
    /// Closes a trail whose last point is where the owner re-entered. It builds two candidate
    /// outlines that splice the trail in place of one or the other arc between exit and entry,
    /// keeps the larger one through GenerateZoneMesh, and animates the dropped arc plus trail as
    /// the captured shape. _indexExit must already be set by SetPlayerExitPosition.
    /// </summary>
    public void DrawZone(List<Vector2> _points) {
        if (IsDestroyed)
        {
            return;
        }
        
        if (_points.Count <= 0)
            return;
        var enterPoint = _points[_points.Count - 1];
        float distanceEnter = 10000000;
        for (int i = 0; i < zonePoints.Count; i++) {
            float dist = Vector2.Distance(zonePoints[i], new Vector2(enterPoint.x, enterPoint.y));
            if (dist < distanceEnter) {
                _indexEnter = i;
                distanceEnter = dist;
            }
        }

        // newZonePoints and tempPoints describe the candidate that drops the shorter arc by vertex
        // count; newZonePoints2 and tempPoints2 describe the one that drops the longer arc. The
        // temp lists hold the dropped arc for the capture animation.
        var newZonePoints = new List<Vector2>();
        newZonePoints.AddRange(zonePoints);
        
        var newZonePoints2 = new List<Vector2>();
        newZonePoints2.AddRange(zonePoints);
        
        var reversePoints = new List<Vector2>();
        reversePoints.AddRange(_points);
        reversePoints.Reverse();

        List<Vector2> cuttingPoints = new List<Vector2>();
        List<Vector2> tempPoints = new List<Vector2>();
        List<Vector2> tempPoints2 = new List<Vector2>();
        int startIndex = 0;
        int diff = 0;
        // startIndex and diff span the direct index range between exit and entry; comparing diff
        // with half the vertex count tells whether that range or the wrap-around one is shorter.
        // Example: 100 vertices, exit 10 and entry 30 give startIndex 10 and diff 20.
        if (_indexExit < _indexEnter) {
            startIndex = _indexExit;
            diff = _indexEnter - _indexExit;
        }
        else {
            startIndex = _indexEnter;
            diff = _indexExit - _indexEnter;
        }
        
        cuttingPoints.AddRange(_points.ToArray());
        // In the example, diff 20 is not over 50, so the else branch removes vertices 10 to 30 (21
        // points) and inserts the trail in order at 10, giving 0 to 9, the trail, then 31 to 99.
        if (diff > zonePoints.Count / 2f) {
            // Here the wrap-around arc is shorter. The kept vertices run from exit up to entry, so
            // the trail is appended reversed to run back from entry to exit.
            if (_indexExit < _indexEnter) {
                cuttingPoints = reversePoints;

                tempPoints.AddRange(zonePoints.GetRange(_indexEnter, zonePoints.Count - _indexEnter));
                tempPoints.AddRange(zonePoints.GetRange(0, _indexExit));

                newZonePoints.RemoveRange(_indexEnter, zonePoints.Count - _indexEnter);
                newZonePoints.RemoveRange(0, _indexExit);
                _shortCase = 1;
            }
            else {
                // The kept vertices run from entry up to exit, so the trail is appended in its own
                // order, from exit to entry.
                if (_indexEnter == _indexExit)
                    _indexEnter++;
                tempPoints.AddRange(zonePoints.GetRange(_indexExit, zonePoints.Count - _indexExit));
                tempPoints.AddRange(zonePoints.GetRange(0, _indexEnter));

                newZonePoints.RemoveRange(_indexExit, zonePoints.Count - _indexExit);
                newZonePoints.RemoveRange(0, _indexEnter);
                _shortCase = 2;
            }
            newZonePoints.AddRange(cuttingPoints);
        }
        else {
            // With equal indices, this nudge only changes the direction in which the trail is
            // inserted, since startIndex and diff were fixed above.
            if (_indexEnter == _indexExit)
                _indexExit++;

            // When exit is above entry, the direct range starts at entry, so the trail is inserted
            // reversed to run from entry back to exit.
            if (_indexExit > _indexEnter)
            {
                cuttingPoints = reversePoints;
            }
            tempPoints.AddRange(zonePoints.GetRange(startIndex, diff + 1));

            newZonePoints.RemoveRange(startIndex, diff + 1);
            newZonePoints.InsertRange(startIndex, cuttingPoints);
            _shortCase = 3;
        }

        // Restores the forward trail, because the first block may have swapped cuttingPoints for
        // the reversed list.
        cuttingPoints.Clear();
        cuttingPoints.AddRange(_points.ToArray());


        // Uses the opposite test so this candidate drops the other arc; in the example (diff 20 <
        // 50, exit below entry) it removes 30 to 99 and 0 to 9, keeping 10 to 29 followed by the
        // reversed trail.
        if (diff < zonePoints.Count / 2f) {
            if (_indexExit < _indexEnter)
            {
                tempPoints2.AddRange(zonePoints.GetRange(_indexEnter, zonePoints.Count - _indexEnter));
                tempPoints2.AddRange(zonePoints.GetRange(0, _indexExit));

                cuttingPoints = reversePoints;


                newZonePoints2.RemoveRange(_indexEnter, zonePoints.Count - _indexEnter);
                newZonePoints2.RemoveRange(0, _indexExit);
                _longCase = 5;
            }
            else
            {
                if (_indexEnter == _indexExit)
                    _indexEnter++; // For Godlike Player
                
                tempPoints2.AddRange(zonePoints.GetRange(_indexExit, zonePoints.Count - _indexExit));
                tempPoints2.AddRange(zonePoints.GetRange(0, _indexEnter));

                newZonePoints2.RemoveRange(_indexExit, zonePoints.Count - _indexExit);
                newZonePoints2.RemoveRange(0, _indexEnter);

                _longCase = 6;
            }
            newZonePoints2.AddRange(cuttingPoints);
        }
        else {
            // Here the direct range is the longer arc and is the one removed, as in the first
            // block's else branch.
            if (_indexEnter == _indexExit)
                _indexExit++;

            if (_indexExit > _indexEnter)
            {
                cuttingPoints = reversePoints;
            }
            tempPoints2.AddRange(zonePoints.GetRange(startIndex, diff + 1));

            newZonePoints2.RemoveRange(startIndex, diff + 1);
            newZonePoints2.InsertRange(startIndex, cuttingPoints);
            _longCase = 7;
        }

        // Walking backwards, drops the earlier point of any neighbouring pair more than 5 or less
        // than 0.3 units apart, removing long jumps and near-duplicates before triangulation.
        for (int i = newZonePoints.Count - 1; i >= 0; i--)
        {
            if (i > 0)
                if (Vector2.Distance(newZonePoints[i - 1], newZonePoints[i]) > 5f || Vector2.Distance(newZonePoints[i - 1], newZonePoints[i]) < 0.3f)
                    newZonePoints.RemoveAt(i - 1);
        }

        for (int i = newZonePoints2.Count - 1; i >= 0; i--)
        {
            if (i > 0)
                if (Vector2.Distance(newZonePoints2[i - 1], newZonePoints2[i]) > 5f || Vector2.Distance(newZonePoints2[i - 1], newZonePoints2[i]) < 0.3f)
                    newZonePoints2.RemoveAt(i - 1);
        }

        Vector2[] listNewPoints = new Vector2[newZonePoints.Count];
        for (int i = 0; i < newZonePoints.Count; i++) {
            listNewPoints[i] = newZonePoints[i];
        }

        Vector2[] listNewPoints2 = new Vector2[newZonePoints2.Count];
        for (int i = 0; i < newZonePoints2.Count; i++) {
            listNewPoints2[i] = newZonePoints2[i];
        }

        // The returned code tells which candidate survived, so the matching dropped arc is used as
        // the captured region.
        int keptCandidate = GenerateZoneMesh(listNewPoints, listNewPoints2);
        _switched = false;
        _currentCase = 0; 
     
        _switchedCase = 0;
        
        // Only the exit position is cleared here; _indexExit keeps its value.
        _playerExitPosition = Vector3.zero;
        List<Vector2> capturedPoints;         

        if (keptCandidate == 1) {
            capturedPoints = tempPoints;
        } else  {
            capturedPoints = tempPoints2;
        }
        float distA = 0;
        float distB = 0;
              
        // Joins the dropped arc and the trail into one closed loop: if the arc starts nearer the
        // trail's start than its end, the arc is reversed. In the example, arc 10 to 30 becomes 30
        // down to 10, and the trail then runs from near 10 to near 30.
        if (capturedPoints.Count > 0) {
            distA = Vector2.Distance(capturedPoints[0], _points[0]);
            distB = Vector2.Distance(capturedPoints[0], _points[_points.Count - 1]);
            if (distA < distB)
            {
                capturedPoints.Reverse();
            }
            capturedPoints.AddRange(_points);
        }
        
        Vector2[] capturedShape = new Vector2[capturedPoints.Count];

        for (int j = 0; j < capturedPoints.Count; j++) {
            capturedShape[j] = capturedPoints[j];
        }

        if (capturedShape.Length > 0) {
            CreatedAnim(capturedShape);
        }
        
        // Any player with a different OwnerID found inside the captured polygon dies.
        if (GameManager.instance.EnableNewCutAlgo)
        {
            var currentPlayers = ZoneManager.instance.GetPlayers();
            foreach (var player in currentPlayers)
            {
                if (player != null && player.OwnerID != OwnerID && IsUserOverwhelmByCutter(player, capturedShape.ToList()))
                {
                    player.Die(true);    
                }        
            }            
        }
    }

    /// <summary>
    /// Shows the captured region rising from local z 1 to -0.05 over 0.35 s. Owners with the CUBE
    /// skin get a 0.5 s colour tween from ShadowColor to Color that hides the meshes when it
    /// completes. Others get the zone's 1/75 UV mapping, lose the mask at once, and are hidden by a
    /// timed Invoke after 0.5 s.
    /// </summary>
    private void CreatedAnim(Vector2[] vertices) {
        GenerateMesh(vertices, MaskMesh);
        GenerateMesh(vertices, CreatedMesh);

        CreatedMesh.gameObject.SetActive(true);
        MaskMesh.gameObject.SetActive(true);

        // Stops the previous sequence before this capture's tween starts.
        if (createdTween != null)
        {
            createdTween.Kill();
        }

        createdTween = DOTween.Sequence();

        CreatedMesh.transform.localPosition = new Vector3(0, 0, 1f);

        createdTween.Join(
            CreatedMesh.transform.DOLocalMoveZ(-.05f, .35f)
        );

        var curColor = ShadowColor;
        if (Owner && Owner.SkinId == "CUBE")
        {
            createdTween.Join(DOTween.To(() => curColor, x => curColor = x, Color, .5f).OnUpdate(() => {
                propBlock = new MaterialPropertyBlock();
                CreatedMesh.GetComponent<Renderer>().GetPropertyBlock(propBlock);
                propBlock.SetColor("_Color", curColor);
                propBlock.SetColor("_ColorConstant", curColor);
                CreatedMesh.GetComponent<Renderer>().SetPropertyBlock(propBlock);
            }).OnComplete(EndCreatedAnim));
        }
        else
        {
            Vector3[] vertices3D = CreatedMesh.mesh.vertices;

            Vector2[] uvs = new Vector2[vertices3D.Length];
            for (int i = 0; i < vertices3D.Length; i++)
            {
                uvs[i] = new Vector2((vertices3D[i].x) / 75, (vertices3D[i].y) / 75);
            }

            CreatedMesh.mesh.uv = uvs;
            CreatedMesh.mesh.RecalculateNormals();
            CreatedMesh.mesh.RecalculateBounds();
            CreatedMesh.mesh.RecalculateTangents();
            MaskMesh.gameObject.SetActive(false);
            // Cancelling first stops an earlier pending EndCreatedAnim from hiding this capture
            // before its own 0.5 s have passed.
            CancelInvoke("EndCreatedAnim");
            Invoke("EndCreatedAnim", .5f);
        }
    }

    void EndCreatedAnim() {
        CreatedMesh.gameObject.SetActive(false);
        MaskMesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// Linear search with Unity's Vector2 ==, which treats points within a tiny distance as equal,
    /// unlike the exact Equals used by List.Contains.
    /// </summary>
    private bool ManualPointsContain(List<Vector2> concurrentZonePoints, Vector2 pointToSearch) {
        bool res = false;
        for (int i = 0; i < concurrentZonePoints.Count; i++) {
            if (concurrentZonePoints[i] == pointToSearch) {
                res = true;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// New-algorithm cut: splits the cutter trail into runs that cross this zone's 2D collider. For
    /// each usable run it divides the outline at the vertices nearest the run's ends, joins each
    /// half with the run, and keeps one half through GetZoneToKeep. Runs of two or fewer points,
    /// runs ending more than 5 units from any vertex, and runs after the first that are not judged
    /// inside the current shape are skipped. The result replaces zonePoints only when it is
    /// non-empty.
    /// </summary>
    public void CutZoneNew(Zone concurrentZone, List<Vector2> cuttingPoints)
    {
        if (IsDestroyed)
        {
            return;
        }
        
        var concurrentZonePoints = concurrentZone.GetPoints();
        
        foreach (var item in dots)
        {
            Destroy(item);
        }


        var intersections = GetIntersections(cuttingPoints);
        // Starts as the live outline; each processed run replaces it with a new list, so later
        // runs are measured against the shape already cut.
        var newZonePoints = zonePoints;
        var index = -1;
        foreach (var segmentCutter in intersections)
        {
            index++;
            
            if(segmentCutter.Count <= 2) continue;

            // Snaps both run ends to their nearest outline vertices; a run ending more than 5
            // units from the outline is treated as not touching it.
            var intA = newZonePoints[GetNearestIndex(newZonePoints, segmentCutter[0])];
            var intB = newZonePoints[GetNearestIndex(newZonePoints, segmentCutter[segmentCutter.Count-1])];

            var distanceIntersectionA = Vector2.Distance(intA, segmentCutter[0]);
            var distanceIntersectionB = Vector2.Distance(intB, segmentCutter[segmentCutter.Count-1]);
            
            if (distanceIntersectionA > 5 || distanceIntersectionB > 5) continue;
            if (index > 0 && !(CuttingSegmentIsInCurrentZone(segmentCutter, newZonePoints, concurrentZonePoints))) continue;
            
            var segments = GetSegmentCutted(newZonePoints, segmentCutter[0], segmentCutter[segmentCutter.Count-1]);
            var pointsToKeep = GetZoneToKeep(segments, segmentCutter);
                    
            // Forward thinning from the second pair on: the later point of a pair more than 5 or
            // less than 0.1 apart is removed.
            for (int i = 0; i < pointsToKeep.Count-1; i++)
            {
                if (i > 0)
                {
                    var dist = Vector2.Distance(pointsToKeep[i + 1], pointsToKeep[i]);
                    if (dist > 5 || dist < .1f)
                        pointsToKeep.RemoveAt(i + 1);
                }
            }
            newZonePoints = pointsToKeep;
        }

        if(newZonePoints.Count <= 0) return;
        zonePoints = newZonePoints;

        var zonePointsArray = zonePoints.ToArray();

        GenerateZoneMesh(zonePointsArray);

        // The stored exit is a former vertex; re-snapping _indexExit keeps the index pointing into
        // the new outline.
        if (_playerExitPosition != Vector3.zero) {
            SetIndexExit(_playerExitPosition);
        }

        var ownerPlayer = ZoneManager.instance.GetPlayerByID(OwnerID);
        if (ownerPlayer != null)
        {
            ownerPlayer.SetPercent();
        }
    }


    /// <summary>
    /// Linecasts each segment of the cutter trail against this zone's 2D collider and groups
    /// consecutive hitting segments into runs of hit points; a segment that misses closes the
    /// current run. For example, if segments p1-p2 and p2-p3 hit and p3-p4 misses, the result is
    /// one run of two points. The collider's object is moved to layer 31 and the mask selects only
    /// that layer, then the object goes back to layer 0.
    /// </summary>
    private List<List<Vector2>> GetIntersections(List<Vector2> cuttingPoints)
    {
        _zone2DGo.layer = 31;
        int layerMask = 1 << 31;
        
        List<List<Vector2>> intersectionPoints = new List<List<Vector2>>();
        
        List<Vector2> cutterPointsSegment = new List<Vector2>();
        List<Vector2> cutterPointsSegment2 = new List<Vector2>();
        List<Vector2> cutterPointsSegmentInside = new List<Vector2>();
        var isInside = true;
        
        for (var i = 1; i < cuttingPoints.Count; ++i)
        {
            var hit = Physics2D.Linecast(cuttingPoints[i - 1], cuttingPoints[i], layerMask);
            if (hit.collider != null)
            {
                Vector2 point;
                if (isInside)
                {
                    point = hit.point;         
                }
                else
                {
                    point = cuttingPoints[i];
                }
                cutterPointsSegment.Add(point);
                cutterPointsSegment2.Add(point);
            }
            else
            {
                cutterPointsSegmentInside.Add(cuttingPoints[i]);
                if(cutterPointsSegment.Count > 0)
                {
                    var lastColliderHit = Physics2D.Linecast(cuttingPoints[i - 2], cuttingPoints[i - 1], layerMask);
                    if (hit.collider != null)
                    {
                        cutterPointsSegment[cutterPointsSegment.Count-1] = lastColliderHit.point;  
                    }

                    
                    intersectionPoints.Add(cutterPointsSegment.ToList());
                    cutterPointsSegment.Clear();   
                }
            }
        }

        // A run still open when the trail ends is kept.
        if (cutterPointsSegment.Count > 0)
        {
            intersectionPoints.Add(cutterPointsSegment.ToList());    
        }
        _zone2DGo.layer = 0;

        return intersectionPoints;
    }

    /// <summary>
    /// True when the run has at least two points, not every point is already an outline vertex
    /// (exact match through List.Contains), and MeshUtils.IsPointInsideSkipEdges reports the run
    /// inside the current outline.
    /// </summary>
    private bool CuttingSegmentIsInCurrentZone(List<Vector2> segmentCutter, List<Vector2> currentPoints, List<Vector2> concurrentZonePoints)
    {
        bool areCommonPoints = true;
        foreach (var p in segmentCutter)
        {
            if (!currentPoints.Contains(p))
            {
                areCommonPoints = false;
                break;
            }
        }

        if(segmentCutter.Count <= 1) return false;
        
        var isInside = MeshUtils.IsPointInsideSkipEdges(segmentCutter, currentPoints, true);
        return !areCommonPoints && isInside;
    }

    /// <summary>
    /// Uses the player's live position only when it has no zone yet or its zone reports no exit;
    /// otherwise it tests the recorded exit vertex.
    /// </summary>
    private bool IsUserOverwhelmByCutter(Player p, List<Vector2> concurrentZone)
    {
        // Returns whether the chosen point lies inside the given polygon; DrawZone passes the
        // captured shape and kills the player on true.
        if (p.PlayerZone == null || p.PlayerZone.GetExitPosition() == Vector2.zero)
        {
            return (p == null ? false : MeshUtils.IsPointInside(p.transform.position, concurrentZone));
        }
        else
        {
            return MeshUtils.IsPointInside(p.PlayerZone.GetExitPosition(), concurrentZone);
        }
    }

    /// <summary>
    /// Reorders one outline half into a loop that starts at its vertex nearest intersectionA, steps
    /// toward whichever neighbour is closer (ties step forward) and wraps at the ends. It then
    /// appends the cutter run, reversed when its first point lies nearer the loop's start than its
    /// end. The reversal is done in place, so a second call receives the cutter in the order the
    /// first call left it.
    /// </summary>
    private List<Vector2> MergeSegmentsForNewZone(List<Vector2> cutterSegment, List<Vector2> segmentToKeep, Vector2 intersectionA)
    {
        var segmentsMerged = new List<Vector2>();
        var offset = GetNearestIndex(segmentToKeep, intersectionA);


        var startIndex = offset;
        var increment = 1;
        var nextIndex = startIndex + 1;
        var prevIndex = startIndex - 1;
        if (nextIndex >= segmentToKeep.Count) nextIndex = 0;
        if (prevIndex < 0) prevIndex = segmentToKeep.Count - 1;
        if (Vector2.Distance(segmentToKeep[startIndex], segmentToKeep[nextIndex]) >
            Vector2.Distance(segmentToKeep[startIndex], segmentToKeep[prevIndex]))
        {
            increment = -1;
        }

        // Example: for 10 vertices split at 2 and 6, the second half is [0,1,2,6,7,8,9]; if
        // intersectionA is nearest vertex 2, the next entry (6) is far and the previous (1) is
        // near, so the walk gives 2,1,0,9,8,7,6.
        var index = startIndex;
        do
        {
            segmentsMerged.Add(segmentToKeep[index]);
            index += increment;
            if (index >= segmentToKeep.Count) index = 0;
            if (index < 0) index = segmentToKeep.Count-1;
            
        } while (segmentsMerged.Count < segmentToKeep.Count);
        

        if(Vector2.Distance(cutterSegment[0], segmentsMerged[0]) < Vector2.Distance(cutterSegment[0], segmentsMerged[segmentsMerged.Count-1]))
            cutterSegment.Reverse();   
        
        segmentsMerged.AddRange(cutterSegment);

        return segmentsMerged;
    }

    /// <summary>
    /// Builds both closed candidates and picks one. Without a recorded exit it uses the owner's
    /// position: the first candidate containing it, otherwise the candidate holding the single
    /// nearest vertex, or an empty list when no owner is found. With an exit it picks the candidate
    /// whose nearest vertex is closer to the exit, and ties go to the second.
    /// </summary>
    private List<Vector2> GetZoneToKeep(List<List<Vector2>> segments, List<Vector2> cuttingPoints)
    {
        var intersectionA = cuttingPoints[0];
        var mergedFirst = MergeSegmentsForNewZone(cuttingPoints, segments[0], intersectionA);
        var mergedSecond = MergeSegmentsForNewZone(cuttingPoints, segments[1], intersectionA);

        if (_playerExitPosition == Vector3.zero)
        {
            var player = ZoneManager.instance.GetPlayerByID(OwnerID);
            if (player != null)
            {
                if (MeshUtils.IsPointInsideSkipEdges(player.transform.position, mergedFirst, false)) return mergedFirst;
                if (MeshUtils.IsPointInsideSkipEdges(player.transform.position, mergedSecond, false)) return mergedSecond;
                
                
                var bestDist = float.PositiveInfinity;
                var zoneIndex = 0;
                foreach (var zonePoint in mergedFirst)
                {
                    var dist = Vector2.Distance(player.transform.position, zonePoint);
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        zoneIndex = 1;
                    }
                }
                foreach (var zonePoint in mergedSecond)
                {
                    var dist = Vector2.Distance(player.transform.position, zonePoint);
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        zoneIndex = 2;
                    }
                }

                return zoneIndex == 1 ? mergedFirst : mergedSecond;
            }
        }
        else
        {
            var bestDist = float.PositiveInfinity;
            foreach (var zonePoint in mergedFirst)
            {
                var dist = Vector2.Distance(zonePoint, _playerExitPosition);
                if (dist < bestDist)
                {
                    bestDist = dist;
                }
            }
            
            var bestDist2 = float.PositiveInfinity;
            foreach (var zonePoint in mergedSecond)
            {
                var dist = Vector2.Distance(zonePoint, _playerExitPosition);
                if (dist < bestDist2)
                {
                    bestDist2 = dist;
                }
            }

            return bestDist < bestDist2 ? mergedFirst : mergedSecond;
        }
        return new List<Vector2>();
    }
    
    /// <summary>
    /// Splits the outline at the vertices nearest A and B into two halves that both include those
    /// two vertices: the index range between them, and everything outside it, with the wrap seam in
    /// the middle. Example: 10 points with A nearest 2 and B nearest 6 give [2..6] and
    /// [0,1,2,6,7,8,9].
    /// </summary>
    private List<List<Vector2>> GetSegmentCutted(List<Vector2> points, Vector2 pointA, Vector2 pointB)
    {
        var nearestAIndex = GetNearestIndex(points, pointA);
        var nearestBIndex = GetNearestIndex(points, pointB);

        var minIndex = Mathf.Min(nearestAIndex, nearestBIndex);
        var maxIndex = Mathf.Max(nearestAIndex, nearestBIndex);

        List<Vector2> firstCuttedSegment = new List<Vector2>();
        List<Vector2> secondCuttedSegment = new List<Vector2>();

        for (int i = 0; i < points.Count; i++)
        {
            if (i >= minIndex && i <= maxIndex)
            {
                firstCuttedSegment.Add(points[i]);
            }
            if (i >= maxIndex || i <= minIndex)
            {
                secondCuttedSegment.Add(points[i]);
            }   
        }

        var segments = new List<List<Vector2>>();
        segments.Add(firstCuttedSegment);
        segments.Add(secondCuttedSegment);
        return segments;
    }

    /// <summary>
    /// Returns 0 for an empty list; ties keep the lowest index.
    /// </summary>
    private int GetNearestIndex(List<Vector2> points, Vector2 position)
    {
        var distance = float.PositiveInfinity;
        var index = 0;
        for (int i = 0; i < points.Count; i++)
        {
            var dist = Vector2.Distance(points[i], position);
            if (dist < distance)
            {
                index = i;
                distance = dist;
            }
        }

        return index;
    }

    public void CreateDotsFromList(Color color, String nameIndex, List<Vector2> list) {
    }

    public GameObject CreateDots(Color color, String nameIndex, Vector2 position, int index)
    {
        return null;
    }

    /// <summary>
    /// Collider2D.OverlapPoint takes the point in world space and uses only x and y; the collider
    /// exists only under the new algorithm.
    /// </summary>
    public bool IsPointInside2DCollider(Vector3 aLocalPoint)
    {
        return _zone2DCollider.OverlapPoint(aLocalPoint);
    }

    /// <summary>
    /// Removes from this zone the area covered by concurrentZone. Under the new algorithm it hands
    /// off to CutZoneNew. Otherwise it deletes the vertices inside the other zone, collects the
    /// other zone's vertices that lie inside the old outline, and reconnects the remaining arcs
    /// through those runs before rebuilding.
    /// </summary>
    public void CutZone(Zone concurrentZone, List<Vector2> cuttingPoints) {
        
        if (GameManager.instance.EnableNewCutAlgo)
        {
            CutZoneNew(concurrentZone, cuttingPoints);
        }
        else
        {
            if(IsDestroyed){
                return;
            }
            
            var concurrentZonePoints = concurrentZone.GetPoints();
            var currentZonePoints = new List<Vector2>(zonePoints);

            Vector3 exitPosition = Vector3.zero;


            if (_playerExitPosition == Vector3.zero)
            {
                Player owner = ZoneManager.instance.GetPlayerByID(OwnerID);
                exitPosition = owner != null ? owner.transform.position : Vector3.zero;
            }
            else
            {
                exitPosition = _playerExitPosition;
            }
            

            var indexOfPointRemove = -1;
            List<int> indexInList = new List<int>();
            
            // Walking backwards, each removed run records in indexInList the position in the
            // shrunk list where it used to start, and each later removal shifts the entries
            // already recorded down by one. Example: 10 vertices with 2, 3 and 7, 8 removed leave
            // 0,1,4,5,6,9, and after the Reverse below indexInList is [2, 5].
            for (int i = zonePoints.Count-1; i >= 0; i--)
            {
                // A vertex inside the other zone survives if it is also one of that zone's
                // vertices, so shared border points are kept.
                if (concurrentZone.IsPointInside(zonePoints[i]) && !ManualPointsContain(concurrentZonePoints, zonePoints[i])) {
                    zonePoints.RemoveAt(i);
                    indexOfPointRemove = i;
                    for (int j = 0; j < indexInList.Count; j++) {
                        indexInList[j] = indexInList[j] - 1;
                    }
                }
                else if(indexOfPointRemove >= 0){
                    indexInList.Add(indexOfPointRemove);
                    indexOfPointRemove = -1;   
                }
            }

            // A run that reaches index 0 has no kept vertex after it in the walk, so it is
            // recorded here.
            if (indexOfPointRemove != -1)
            {
                indexInList.Add(indexOfPointRemove);
            }
            
            indexInList.Reverse();

  
            List<List<Vector2>> cuttedZones = new List<List<Vector2>>();
            // Each gap ends one remaining arc. With [2, 5] over 0,1,4,5,6,9, arc 0 covers
            // positions 0 and 1, and because the last gap lies before the end, the tail from
            // position 5 (vertex 9) goes in front, giving 9,0,1; arc 1 covers positions 2 to 4,
            // which are vertices 4,5,6.
            for (int i = 0; i < indexInList.Count; i++)
            {
                int index = 0;
                int count = indexInList[i];
                if (i > 0)
                {
                    index = indexInList[i - 1];
                    count = indexInList[i] - indexInList[i - 1];
                }

                cuttedZones.Add(zonePoints.GetRange(index, count));  
                if(i == 0 && indexInList.Count > 1 && indexInList[indexInList.Count-1] < zonePoints.Count)
                {
                    cuttedZones[i].InsertRange(0, zonePoints.GetRange(indexInList[indexInList.Count-1], zonePoints.Count-indexInList[indexInList.Count-1]));
                }
            }

            
            List<List<Vector2>> resultPoints = new List<List<Vector2>>();
            List<Vector2> actual = null;

            // Collects the other zone's vertices that lie inside the pre-cut outline into runs;
            // vertices shared with the pre-cut outline are skipped without ending the current run.
            for (int i = 0; i < concurrentZonePoints.Count; i++)
            {
                if(ManualPointsContain(currentZonePoints, concurrentZonePoints[i])) continue;

                if (MeshUtils.IsPointInside(concurrentZonePoints[i], currentZonePoints)) {
                    if (actual == null) {
                        actual = new List<Vector2>();
                    }

                    actual.Add(concurrentZonePoints[i]);
                }
                else if (actual != null) {
                    resultPoints.Add(actual);
                    actual = null;
                }
            }
            if (actual != null) {
                resultPoints.Add(actual);
                actual = null;
            }


            // With several arcs and several runs, each arc is matched to the run whose end is
            // nearest its first point (StartPoints) and to the run whose end is nearest its last
            // point (EndPoints).
            if (cuttedZones.Count > 1 && resultPoints.Count > 1)
            {
                List<ZoneCollisionInfo> zones = new List<ZoneCollisionInfo>();
                for (int i = 0; i < cuttedZones.Count; i++)
                {
                    if(cuttedZones[i].Count == 0) continue;
                    float dist1 = 10000000;
                    float dist2 = 10000000;
                    List<Vector2> startPoints = null;
                    List<Vector2> endPoints = null;
                    int firstPointIndex = -1;
                    int lastPointIndex = -1;
                    for (int j = 0; j < resultPoints.Count; j++)
                    {
                        if (resultPoints[j].Count == 0) continue;
                        float res = Vector3.Distance(cuttedZones[i][0], resultPoints[j][0]);
                        float res2 = Vector3.Distance(cuttedZones[i][cuttedZones[i].Count-1], resultPoints[j][0]);
                        if (res < dist1)
                        {
                            firstPointIndex = j;
                            dist1 = res;
                            startPoints = new List<Vector2>(resultPoints[j]);
                            startPoints.Reverse(); 
                        }

                        if (res2 < dist2)
                        {
                            lastPointIndex = j;
                            dist2 = res2;
                            endPoints = new List<Vector2>(resultPoints[j]);
                        }
                        
                        res = Vector3.Distance(cuttedZones[i][0], resultPoints[j][resultPoints[j].Count-1]);
                        res2 = Vector3.Distance(cuttedZones[i][cuttedZones[i].Count-1], resultPoints[j][resultPoints[j].Count-1]);
                        if (res < dist1)
                        {
                            firstPointIndex = j;
                            dist1 = res;
                            startPoints = new List<Vector2>(resultPoints[j]);
                        }

                        if (res2 < dist2)
                        {
                            lastPointIndex = j;
                            dist2 = res2;
                            endPoints = new List<Vector2>(resultPoints[j]);
                            endPoints.Reverse();
                        }
                    }
                    zones.Add(new ZoneCollisionInfo(cuttedZones[i], startPoints, firstPointIndex, endPoints, lastPointIndex));
                }

                List<List<Vector2>> pointsToKeeps = new List<List<Vector2>>();
                List<int> zonesUsed = new List<int>();
                // An arc whose two ends meet the same run closes on its own with that run.
                // Otherwise it joins the first unused arc whose end run is this arc's start run,
                // giving this run, this arc, the other arc's start run, then the other arc.
                for (int i = 0; i < zones.Count; i++)
                {
                    if (zones[i].StartIndex == zones[i].EndIndex)
                    {
                        List<Vector2> points = new List<Vector2>();
                        points.AddRange(zones[i].Points);
                        points.AddRange(zones[i].StartPoints);
                        
                        zonesUsed.Add(i);
                        pointsToKeeps.Add(points);
                    }
                    else
                    {
                        for (int j = 0; j < zones.Count; j++)
                        {
                            if (zonesUsed.Contains(j)) continue;
                            if (zones[j].EndIndex == zones[i].StartIndex)
                            {
                                var points = new List<Vector2>();
                                points.AddRange(zones[i].StartPoints);
                                points.AddRange(zones[i].Points);
                                points.AddRange(zones[j].StartPoints);
                                points.AddRange(zones[j].Points);
                                
                                zonesUsed.Add(i);
                                zonesUsed.Add(j);
                                pointsToKeeps.Add(points);
                                break; 
                            }
                        }
                    }
                }
                
                var pointsToKeep = GetZoneToKeep(pointsToKeeps);

                if (pointsToKeep.Count <= 0)
                {
                    // An empty choice puts back the pre-cut outline, which is still the mesh's.
                    zonePoints = currentZonePoints;    
                    return;
                }

                zonePoints = pointsToKeep;

            }
            else if (resultPoints.Count > 0 && indexInList.Count > 0)
            {

                // With a single arc or a single run, the first run is reversed and inserted at the
                // first gap to bridge it.
                resultPoints[0].Reverse();
                zonePoints.InsertRange(indexInList[0], resultPoints[0]);

            }

            // Drops the earlier point of any pair more than 5 units apart; unlike DrawZone, there
            // is no lower limit.
            for (int i = zonePoints.Count - 1; i >= 0; i--)
            {
                if (i > 0)
                    if (Vector2.Distance(zonePoints[i - 1], zonePoints[i]) > 5f)
                        zonePoints.RemoveAt(i - 1);

            }

            Vector2[] listNewPoints = new Vector2[zonePoints.Count];
            for (int i = 0; i < zonePoints.Count; i++) {
                listNewPoints[i] = zonePoints[i];
            }

            GenerateZoneMesh(listNewPoints);

            if (_playerExitPosition != Vector3.zero) {
                SetIndexExit(_playerExitPosition);
            }
            
            var ownerPlayer = ZoneManager.instance.GetPlayerByID(OwnerID);
            if (ownerPlayer != null)
            {
                ownerPlayer.SetPercent();
            }
        }
    }
    
    
    /// <summary>
    /// Chooses among candidate polygons. A recorded exit picks the list holding the vertex nearest
    /// it; the result is empty only when no vertex lies within 10,000,000. Otherwise it takes the
    /// first list containing the owner's position, or an empty list if none does. With neither an
    /// exit nor an owner, it picks a list at random.
    /// </summary>
    private List<Vector2> GetZoneToKeep(List<List<Vector2>> lists) {
        var IsHalfCut = false;
        Vector3 exitPosition = Vector3.zero;
        
        if (_playerExitPosition == Vector3.zero) {
            var player = ZoneManager.instance.GetPlayerByID(OwnerID);
            if (player == null)
            {
                return lists[UnityEngine.Random.Range(0, lists.Count)];
            }
            
            exitPosition = player.transform.position;
        }
        else {
            exitPosition = _playerExitPosition;
            IsHalfCut = true;
        }
        
        
        if (IsHalfCut) {
            float distanceExit = 10000000;
            var indexExit = -1;
            for (int i = 0; i < lists.Count; i++) {
                for (int j = 0; j < lists[i].Count; j++) {
                    float dist = Vector2.Distance(lists[i][j], new Vector2(exitPosition.x, exitPosition.y));
                    if (dist < distanceExit) {
                        indexExit = i;
                        distanceExit = dist;
                    }
                }
            }

            if (indexExit == -1 )
            {
                return new List<Vector2>();
            }
            
            return lists[indexExit];
        }
        else
        {
            var zone = new List<Vector2>();
            for (int i = 0; i < lists.Count; i++)
            {
                if (MeshUtils.IsPointInside(exitPosition, lists[i]))
                {
                    zone = lists[i];
                    break;
                }
            }
            return zone;
        }
    }

    /// <summary>
    /// The check depends on the cut algorithm: the 2D trigger under the new one, otherwise
    /// MeshUtils against zonePoints.
    /// </summary>
    public bool IsPointInside(Vector3 aLocalPoint)
    {
        if (GameManager.instance.EnableNewCutAlgo)
        {
            return IsPointInside2DCollider(aLocalPoint);
        }
        return MeshUtils.IsPointInside(aLocalPoint, zonePoints);
    }
    
    /// <summary>
    /// Sign test on the edge values s and t (twice the sub-triangle areas) and A (twice the signed
    /// triangle area); flipping all three when A is negative makes the test work for either
    /// winding. For p0 (0,0), p1 (1,0), p2 (0,1), s = p.x, t = p.y and A = 1: (0.25,0.25) is
    /// inside, (0.5,0.5) on the p1-p2 edge counts as inside, and (0,0.5) on the p0-p2 edge does
    /// not.
    /// </summary>
    public bool PointInTriangle(Vector2 p, Vector2 p0, Vector2 p1, Vector2 p2) {
        var s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
        var t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

        if ((s < 0) != (t < 0))
            return false;

        var A = -p1.y * p2.x + p0.y * (-p1.x + p2.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
        if (A < 0)
        {
            s = -s;
            t = -t;
            A = -A;
        }

        return s > 0 && t > 0 && (s + t) <= A;
    }

    public float GetMeshArea() {
        return MeshUtils.GetMeshArea(GetComponent<MeshFilter>().mesh);
    }

    /// <summary>
    /// No duplicate check: entering twice adds two entries, and each OnPlayerExit call removes one.
    /// </summary>
    public void OnPlayerEnter(Player p)
    {
        _playersInZone.Add(p);
    }
    
    public void OnPlayerExit(Player p)
    {
        if (_playersInZone.Contains(p))
        {
            _playersInZone.Remove(p);
        }
    }
}
