/*
 * Builds a planet of hexagonal cells. A unit icosahedron is subdivided recursively, and every
 * vertex of the result becomes a cell whose corners are the centroids of the triangles touching
 * it, so 12 cells are pentagons and the rest are hexagons. Start runs the steps in order: generate
 * cells into m_Hexes, cache the sorted keys for the depth, average the centres, sort the corners,
 * build one mesh with random terrain heights and atlas UVs, scale to m_PlanetRadius and fire the
 * ready callback. Cells are addressed by an int key packed from their sphere vertex, and the zone,
 * availability, tree, house and mine state is stored as such keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HexGridSphere : MonoBehaviour {
    /// <summary>
    /// Sorted cell keys per subdivision depth, shared by all instances and filled by the first
    /// Start at each depth. GetSortedKeys throws KeyNotFoundException for a depth that no instance
    /// has started yet.
    /// </summary>
    static Dictionary<int, List<int>> m_SortedListsOfKeys = new Dictionary<int, List<int>>();
    protected Vector2[] m_CachedUVs;
    protected Vector2[] m_CachedUVs2;
    protected Vector2[] m_CachedUVs3;
    protected Vector2[] m_CachedUVs4;
    protected Vector3[] m_CachedVertices;
    protected Vector3[] m_CachedNormals;
    protected int[] m_CachedIndices;

    /// <summary>
    /// Called once at the end of Start and then set to null.
    /// </summary>
    public UnityAction m_ReadyCallback;
    /// <summary>
    /// Called from initialize_sphere right after m_Hexes is filled. At that point m_RealCenterPoint
    /// is still a sum and the corners are still in generation order.
    /// </summary>
    public UnityAction m_HexesReadyCallback;

    protected const int HexPointsCount = 6;
    /// <summary>
    /// Keys keep coordinates to hundredths, so for unit-sphere points each packed component lies in
    /// [-100, 100].
    /// </summary>
    const int Precision = 100;
    /// <summary>
    /// Base for packing the three components. It must exceed 2*Precision so that signed components
    /// can be separated again.
    /// </summary>
    protected const int Period = 1000;

    public class BasePointInfo
    {
        /// <summary>
        /// The subdivided-sphere vertex the cell is built around. m_MyKey is its key.
        /// </summary>
        public Vector3 m_CenterPoint;
        /// <summary>
        /// Holds the sum of the cell's corners during generation; CalculateRealCenters turns it
        /// into their mean.
        /// </summary>
        public Vector3 m_RealCenterPoint;
        public int m_MyKey;
    }

    public class PointInfo : BasePointInfo
    {
        /// <summary>
        /// Unit-length m_RealCenterPoint, used as the normal of every vertex of the cell.
        /// </summary>
        public Vector3 m_NormalPoint;
        public List<Vector3> m_PointsAround; // vertices of hex

        /// <summary>
        /// This is 5 for pentagon cells and 6 for the others.
        /// </summary>
        public int m_PointsCount { get { return m_PointsAround.Count; } }
    }

    public enum GridType
    {
        Grass,
        Mountain,
        Snow,
        Sand,
        Dirt,        
        Water,
        StonesOnGrass,
        DarkGrass,
        Mountain2,
        /// <summary>
        /// Not a terrain type: it counts the values above it and sizes m_CellsByGrid.
        /// </summary>
        Count,        
    }
    protected Transform m_Transform;

    /// <summary>
    /// When true, CreateHexes gives cells random terrain, offsets them radially and adds the inward
    /// triangles to the origin vertex.
    /// </summary>
    public bool m_CreateDepth = true;
    /// <summary>
    /// Toggled by ChangePointAvailability and scanned by GetClosestAvailableCell. Every entry must
    /// be a key of m_Hexes.
    /// </summary>
    public List<int> m_AvailableCells = new List<int>();
    public List<int> m_AllZone = new List<int>();
    public List<int> m_CellsWithTrees = new List<int>();
    /// <summary>
    /// Key of the main house cell, or 0 when there is none. No unit-sphere point packs to 0,
    /// because at least one coordinate has magnitude of 0.57 or more.
    /// </summary>
    public int m_MainHouse;
    public int m_MainMine;

    void Awake()
    {
        if (m_Transform == null) m_Transform = transform;
    }

    /// <summary>
    /// Uniform scale applied at the end of Start; cells are generated on a unit sphere.
    /// </summary>
    public float m_PlanetRadius = 50f;
    
    /// <summary>
    /// Edge length and half-width of a cell on the unit sphere, measured on the first cell
    /// SortPointsAround visits. They are computed only while m_Sphere_R is below 0.001.
    /// </summary>
    public float m_Sphere_R, m_Sphere_r;
    protected float m_Sphere_R5;
    
    /// <summary>
    /// Cells by packed key. GetAllHexes returns this same dictionary, so changes made by callers
    /// affect the grid.
    /// </summary>
    protected Dictionary<int, PointInfo> m_Hexes = new Dictionary<int, PointInfo>();

    public Dictionary<int, PointInfo> GetAllHexes()
    {
        return m_Hexes;
    }

    /// <summary>
    /// Each component is scaled by 100, moved 0.001 away from zero so that 49.9999 truncates to 50,
    /// truncated, then packed as x*10^6 + y*1000 + z. Example: (0.5, -0.25, 1) gives 50, -25, 100,
    /// and (50*1000 - 25)*1000 + 100 = 49975100. Points whose scaled components truncate alike
    /// share a key.
    /// </summary>
    public static int GetKeyForVector(Vector3 point)
    {
        point *= Precision;
        return ((int)(point.x + Mathf.Sign(point.x) * 0.001f) * Period + (int)(point.y + Mathf.Sign(point.y) * 0.001f)) * Period + (int)(point.z + Mathf.Sign(point.z) * 0.001f);
    }
    /// <summary>
    /// C# remainders keep the key's sign, so each component is brought back into [-100, 100] by
    /// adding or subtracting 1000. Example: 49975100 gives z = 100, then 49975 % 1000 = 975, which
    /// becomes -25, then x = 50, giving (0.5, -0.25, 1). The result is the truncated point, not the
    /// original one.
    /// </summary>
    public static Vector3 GetVectorFromKey(int key)
    {
        int z = key % Period; if (z > Precision) z -= Period; else if (z < -Precision) z += Period;
        key = (key - z) / Period;
        int y = key % Period; if (y > Precision) y -= Period; else if (y < -Precision) y += Period;
        key = (key - y) / Period;
        int x = key; if (x > Precision) x -= Period; else if (x < -Precision) x += Period;

        return new Vector3(x, y, z) / Precision;
    }

    public int m_Depth = 1;

    /// <summary>
    /// Subclasses can override this to store a derived PointInfo in m_Hexes.
    /// </summary>
    protected virtual PointInfo CreatePointInfo()
    {
        return new PointInfo();
    }
    /// <summary>
    /// Adds a triangle centroid as a corner of the cell on point. The first call for a key creates
    /// the entry; later calls from neighbouring triangles append to it, so each cell ends with one
    /// corner per touching triangle.
    /// </summary>
    void AddPointForHex(Vector3 point, Vector3 mid)
    {
        int key = GetKeyForVector(point);
        List<Vector3> value = null;
        if (m_Hexes.ContainsKey(key))
        {
            value = m_Hexes[key].m_PointsAround;
            m_Hexes[key].m_RealCenterPoint += mid;
        }
        else
        {
            var point_info = CreatePointInfo();
            value = point_info.m_PointsAround = new List<Vector3>();
            point_info.m_CenterPoint = point;
            point_info.m_MyKey = key;
            point_info.m_RealCenterPoint = mid;
            m_Hexes.Add(key, point_info);
        }
        value.Add(mid);
    }

    /// <summary>
    /// Splits a spherical triangle into four using edge midpoints pushed back onto the unit sphere.
    /// At depth 0, the normalized centroid becomes a corner of all three vertex cells. Depth 1
    /// gives 80 triangles and 42 cells.
    /// </summary>
    void subdivide(Vector3 v1, Vector3 v2, Vector3 v3, int depth)
    {
        if (depth == 0)
        {
            Vector3 mid = (v1 + v2 + v3).normalized;
            AddPointForHex(v1, mid);
            AddPointForHex(v2, mid);
            AddPointForHex(v3, mid);
            return;
        }
        Vector3 v12 = (v1 + v2).normalized;
        Vector3 v23 = (v2 + v3).normalized;
        Vector3 v31 = (v3 + v1).normalized;
        subdivide(v1, v12, v31, depth - 1);
        subdivide(v2, v23, v12, depth - 1);
        subdivide(v3, v31, v23, depth - 1);
        subdivide(v12, v23, v31, depth - 1);        
    }

    public static List<int> GetSortedKeys(int depth)
    {
        return m_SortedListsOfKeys[depth];
    }

    public List<int> GetSortedKeys()
    {
        return m_SortedListsOfKeys[m_Depth];
    }
    
    /// <summary>
    /// The 12 vectors are the unit icosahedron vertices. They are rotated, each of the 20 faces is
    /// subdivided, and then the hexes-ready callback fires.
    /// </summary>
    void initialize_sphere(int depth)
    {
        var vertices = new Vector3[]
        {
            new Vector3(-0.5257311f, 0.0f, 0.8506508f),
            new Vector3(0.5257311f, 0.0f, 0.8506508f),
            new Vector3(-0.5257311f, 0.0f, -0.8506508f),
            new Vector3(0.5257311f, 0.0f, -0.8506508f),
            new Vector3(0.0f, 0.8506508f, 0.5257311f),
            new Vector3(0.0f, 0.8506508f, -0.5257311f),
            new Vector3(0.0f, -0.8506508f, 0.5257311f),
            new Vector3(0.0f, -0.8506508f, -0.5257311f),
            new Vector3(0.8506508f, 0.5257311f, 0.0f),
            new Vector3(-0.8506508f, 0.5257311f, 0.0f),
            new Vector3(0.8506508f, -0.5257311f, 0.0f),
            new Vector3(-0.8506508f, -0.5257311f, 0.0f)
        };

        // Turns the whole icosahedron so its +z axis points along this direction, which fixes
        // where the pentagon cells lie.
        Vector3 target = new Vector3(-0.489089573f, 0, 0.7913636f);
        Quaternion rotation;
        rotation = new Quaternion();
        rotation.SetLookRotation(target);
        for (int i = 0; i < vertices.Length; ++i)
        {
            vertices[i] = rotation * vertices[i];
            
        }

        // Icosahedron faces as index triples into vertices.
        var triangles = new[,]
        {
            { 0, 4, 1 }, { 0, 9, 4 }, { 9, 5, 4 }, { 4, 5, 8 }, { 4, 8, 1 },
            { 8, 10, 1 }, { 8, 3, 10 }, { 5, 3, 8 }, { 5, 2, 3 }, { 2, 7, 3 },
            { 7, 10, 3 }, { 7, 6, 10 }, { 7, 11, 6 }, { 11, 0, 6 }, { 0, 1, 6 },
            { 6, 1, 10 }, { 9, 0, 11 }, { 9, 11, 2 }, { 9, 2, 5 }, { 7, 2, 11 }
        };
        for (int i = 0; i < 20; ++i)
            subdivide(vertices[triangles[i, 0]], vertices[triangles[i, 1]], vertices[triangles[i, 2]], depth);

        HexesWereGenerated();
    }

    public bool AreHexesGenerated()
    {
        return m_Hexes.Count > 0;
    }

    /// <summary>
    /// Clears the handler after calling it, so a registered handler runs at most once.
    /// </summary>
    protected void HexesWereGenerated()
    {
        if (m_HexesReadyCallback != null)
        {
            m_HexesReadyCallback();
            m_HexesReadyCallback = null;
        }
    }

    /// <summary>
    /// One pentagon per icosahedron vertex. Pentagons are excluded from m_TotalCells and the
    /// terrain counts.
    /// </summary>
    protected int m_Hexes5Count = 12;

    /// <summary>
    /// Starts every non-pentagon cell as grass, then orders each cell's corners around its centre.
    /// A pass swaps neighbours, including the last/first pair, whose cross product points against
    /// the outward centre direction. The flag sorted means a swap happened, and passes repeat until
    /// one makes none. This must run before CreateHexes, whose fans rely on this order.
    /// </summary>
    void SortPointsAround()
    {
        m_TotalCells = m_Hexes.Count - m_Hexes5Count;
        m_CellsByGrid[(int)GridType.Grass] = m_TotalCells;
        foreach (var hex in m_Hexes)
        {
            bool sorted = true;
            var points_list = hex.Value.m_PointsAround;
            while (sorted)
            {
                sorted = false;
                for (int i = 0; i < points_list.Count - 1; ++i)
                {
                    Vector3 cross = Vector3.Cross(points_list[i] - hex.Value.m_CenterPoint, points_list[i + 1] - hex.Value.m_CenterPoint);
                    if (Vector3.Dot(cross, hex.Value.m_CenterPoint) < 0)
                    {
                        sorted = true;
                        var mem = points_list[i];
                        points_list[i] = points_list[i + 1];
                        points_list[i + 1] = mem;
                    }
                }
                Vector3 cross2 = Vector3.Cross(points_list[points_list.Count - 1] - hex.Value.m_CenterPoint, points_list[0] - hex.Value.m_CenterPoint);
                if (Vector3.Dot(cross2, hex.Value.m_CenterPoint) < 0)
                {
                    sorted = true;
                    var mem = points_list[0];
                    points_list[0] = points_list[points_list.Count - 1];
                    points_list[points_list.Count - 1] = mem;
                }
            }
            if (m_Sphere_R < 0.001f)
            {
                // r is the hexagon apothem R*sqrt(3)/2. m_Sphere_R5 is the circumradius of a
                // regular pentagon with side R, using cos 54 degrees.
                m_Sphere_R = (points_list[1] - points_list[0]).magnitude;
                m_Sphere_r = m_Sphere_R * MS3 / 2;
                m_Sphere_R5 = m_Sphere_R / (2 * Mathf.Cos(Mathf.PI * 3 / 10));
            }
        }
    }

    protected float MS3 = Mathf.Sqrt(3f);

   

    /// <summary>
    /// Cell count per GridType, indexed by enum value; only hexagons are counted.
    /// </summary>
    public int[] m_CellsByGrid = new int[(int)GridType.Count];  //grass, mount, snow, sand, dirt, water
    
    /// <summary>
    /// Returns true when the cell is added and false when it is removed. The key from m_CenterPoint
    /// equals m_MyKey.
    /// </summary>
    public bool ChangeZone(BasePointInfo point)
    {
        int key = GetKeyForVector(point.m_CenterPoint);
        if (m_AllZone.Contains(key))
        {
            m_AllZone.Remove(key);
            return false;
        }
        m_AllZone.Add(key);
        return true;
    }

    /// <summary>
    /// Rejects Sand and Mountain2; every other value, including Count, passes.
    /// </summary>
    public static bool isGridAllowed(GridType gtype)
    {
        return !(gtype == GridType.Sand || gtype == GridType.Mountain2);
    }

    /// <summary>
    /// Lower-left atlas offset of a tile that is 1/4 wide and 1/3 high. Grass gets (0, 2/3),
    /// Mountain (0.5, 2/3) and Water (0.25, 1/3); other types use the origin tile.
    /// </summary>
    public Vector2 GetTranslateForGrid(GridType type)
    {
        switch (type)
        {
            case GridType.Grass:
                return new Vector2(0/*l/4*/, 4/*h*/ / 6f);
            case GridType.Mountain:
                return new Vector2(2/*l*/ / 4f, 4/*h*/ / 6f);
            case GridType.Water:
                return new Vector2(1/*l*/ / 4f, 2/*h*/ / 6f);
        }
        return PrefabManager.Vector2Zero;
    }

    public void IncGridCellsCount(GridType type)
    {        
        ++m_CellsByGrid[(int)type];
    }
    public void DecGridCellsCount(GridType type)
    {
        --m_CellsByGrid[(int)type];
    }

    /// <summary>
    /// Packs each cell as a centre vertex plus corners, placed after a shared vertex 0 at the
    /// origin. Arrays are sized for hexagons (7 vertices, 12 triangles); pentagons use 6 vertices
    /// and 10 triangles, so the tail of indices stays 0 and forms degenerate triangles. At depth 1
    /// this gives 295 vertex slots and 1512 index slots.
    /// </summary>
    protected virtual void CreateHexes()
    {
        int verticesCount = m_Hexes.Count * 7 + 1;
        int indicesCount = m_Hexes.Count * 36;
        
        var vertices = new Vector3[verticesCount];
          int[] indices = new int[indicesCount];
        var normals = new Vector3[verticesCount];
        var uvs = new Vector2[verticesCount];

        int index = 1;
        vertices[0] = PrefabManager.Vector3Zero;
        int count_index = 0;        
        foreach (var one_cell_data in m_Hexes)
        {
            Vector3 average_vertice = PrefabManager.Vector3Zero;
            var around_vertices = one_cell_data.Value.m_PointsAround;
            for (int k = 0; k < around_vertices.Count; k++)
            {
                average_vertice += around_vertices[k];
            }
            // Equals m_RealCenterPoint and lies slightly inside the unit sphere.
            average_vertice /= around_vertices.Count;
            Vector3 normal = one_cell_data.Value.m_NormalPoint;
            {
                vertices[index] = average_vertice;
                normals[index] = normal;
                for (int i = 0; i < around_vertices.Count; ++i)
                {
                    vertices[index + i + 1] = around_vertices[i];
                    normals[index + i + 1] = normal;
                }
                for (int i = 0; i < around_vertices.Count - 1; ++i)
                {
                    indices[count_index++] = index;
                    indices[count_index++] = index + i + 1;
                    indices[count_index++] = index + i + 2;
                }
                // Closing triangle from the last corner back to the first.
                indices[count_index++] = index;
                indices[count_index++] = index + around_vertices.Count;
                indices[count_index++] = index + 1;
                
                GridType type = GridType.Grass;

                if (m_CreateDepth)
                {
                    // Roughly 20% Mountain, 20% Water and the rest Grass.
                    float rnd = Random.value;
                    if (rnd < 0.2f) type = GridType.Mountain;
                    else
                        if (rnd > 0.8f) type = GridType.Water;

                    if (type != GridType.Grass)
                    {
                        // Only hexagons move between counts, matching the grass total set in
                        // SortPointsAround.
                        if (around_vertices.Count == 6)
                        {
                            DecGridCellsCount(GridType.Grass);
                            IncGridCellsCount(type);
                        }
                        float height = GetHeightForGrid(type);
                        // Scales the centre and corners radially; a corner at radius 1 moves to
                        // 1.1 for Mountain and 0.9 for Water.
                        for (int i = 0; i <= around_vertices.Count; ++i)
                        {
                            float old_height = vertices[index + i].magnitude;
                            vertices[index + i] *= (old_height + height) / old_height;
                        }
                    }                        
                    // Fan from each corner edge to the origin, wound opposite to the top fan. It
                    // covers the gaps between cells at different heights.
                    for (int i = 0; i < around_vertices.Count - 1; ++i)
                    {
                        indices[count_index++] = 0;
                        indices[count_index++] = index + i + 2;
                        indices[count_index++] = index + i + 1;
                    }
                    indices[count_index++] = 0;
                    indices[count_index++] = index + 1;
                    indices[count_index++] = index + around_vertices.Count;
                }

                Vector2 trans_vector = GetTranslateForGrid(type);

                // Pentagons get no child object, and their UVs stay (0,0).
                if (around_vertices.Count == 6)
                {
                    if (m_OneTexture)
                    {
                        // A regular hexagon, 1 wide and sqrt(3)/2 high, at the top of a single
                        // texture.
                        uvs[index] = new Vector2(0.5f, 1 - MS3 / 4);
                        uvs[index + 1] = new Vector2(0, 1 - MS3 / 4);
                        uvs[index + 2] = new Vector2(0.25f, 1);
                        uvs[index + 3] = new Vector2(0.75f, 1);
                        uvs[index + 4] = new Vector2(1, 1 - MS3 / 4);
                        uvs[index + 5] = new Vector2(0.75f, 1 - MS3 / 2);
                        uvs[index + 6] = new Vector2(0.25f, 1 - MS3 / 2);
                    }
                    else
                    {
                        // The hexagon is stretched over the unit square, then fitted into one
                        // atlas tile. For grass, the centre (0.5, 0.5) becomes (0.125, 0.167) and
                        // then (0.125, 0.833).
                        uvs[index] = new Vector2(0.5f, 0.5f);
                        uvs[index + 1] = new Vector2(0.5f, 0f);
                        uvs[index + 2] = new Vector2(0f, 0.25f);
                        uvs[index + 3] = new Vector2(0f, 0.75f);
                        uvs[index + 4] = new Vector2(0.5f, 1f);
                        uvs[index + 5] = new Vector2(1, 0.75f);
                        uvs[index + 6] = new Vector2(1, 0.25f);
                        for (int i = index; i <= index + 6; ++i)
                        {
                            uvs[i].x /= 4;
                            uvs[i].y /= 3;
                            uvs[i] += trans_vector;
                        }
                    }
                    // Empty child at the centre before any height offset, with up along the
                    // normal. Start scales the parent afterwards, so the child scales with the
                    // planet.
                    GameObject go = new GameObject();
                    Transform trans = go.transform;
                    trans.parent = m_Transform;
                    trans.localPosition = average_vertice;       
                    trans.up = normal;
                    trans.localScale = PrefabManager.Vector3One;

                }
            }
            
            // Skips 7 slots for a hexagon and 6 for a pentagon.
            index += around_vertices.Count + 1;
        }
        MeshFilter filter = GetComponent<MeshFilter>();
        // Vertices are assigned before triangles so that every index refers to an existing vertex.
        Mesh mesh = filter.mesh;
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.normals = normals;
        mesh.uv = uvs;
        Debug.Log("tris count = " + mesh.vertices.Length/3);
    }

    public bool m_OneTexture;
    
    /// <summary>
    /// Radial offset in unit-sphere units for each terrain type.
    /// </summary>
    public float GetHeightForGrid(GridType type)
    {
        switch (type)
        {
            case GridType.Grass:
                return 0;
            case GridType.Mountain:
                return 0.1f;
            case GridType.Water:
                return -0.1f;
        }
        return 0;
    }

    public PointInfo GetHexForKey(int key)
    {
        if (m_Hexes.ContainsKey(key)) return m_Hexes[key];
        return null;
    }

    public void PrintAllHexes()
    {
        int index = 0;
        foreach (var hex in m_Hexes)
            Debug.Log("key " + index++ + " > " + hex.Key);
    }
    /// <summary>
    /// ind must be the centre vertex of a hexagon in the CreateHexes layout; for a pentagon, the
    /// seventh vertex belongs to the next cell. diff is in mesh units, before the planet scale.
    /// </summary>
    public void MoveVertices(int ind, float diff)
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i <= HexPointsCount; ++i)
        {
            float old_height = vertices[ind + i].magnitude;
            vertices[ind + i] *= (old_height + diff) / old_height;
        }
        mesh.vertices = vertices;
    }

    public int m_TotalCells;

    protected bool m_Initialized;

    
    /// <summary>
    /// Uses the stored m_MyKey; returns true when a tree is added.
    /// </summary>
    public bool ChangeTreeAtPoint(BasePointInfo point)
    {
        int key = point.m_MyKey;
        if (m_CellsWithTrees.Contains(key))
        {
            m_CellsWithTrees.Remove(key);
            return false;
        }
        m_CellsWithTrees.Add(key);
        return true;
    }

    /// <summary>
    /// Linear scan comparing squared distances between real centres. Returns null when the list is
    /// empty, otherwise the first of equally close cells, which can be the given cell itself.
    /// </summary>
    public BasePointInfo GetClosestAvailableCell(BasePointInfo hex)
    {
        float min_distance = float.MaxValue;
        BasePointInfo closest = null;
        for(int i = 0; i < m_AvailableCells.Count; ++i)
        {
            var point = GetHexForKey(m_AvailableCells[i]);
            float distance = (point.m_RealCenterPoint - hex.m_RealCenterPoint).sqrMagnitude;
            if(distance < min_distance)
            {
                min_distance = distance;
                closest = point;
            }
        }
        return closest;
    }

    public bool IsHexAvailable(BasePointInfo point)
    {
        return m_AvailableCells.Contains(point.m_MyKey);
    }
    public bool IsHexAvailable(int key)
    {
        return m_AvailableCells.Contains(key);
    }

    /// <summary>
    /// Returns true when the cell becomes available.
    /// </summary>
    public bool ChangePointAvailability(BasePointInfo point)
    {
        int key = GetKeyForVector(point.m_CenterPoint);
        if(m_AvailableCells.Contains(key))
        {
            m_AvailableCells.Remove(key);
            return false;
        }
        m_AvailableCells.Add(key);
        return true;
    }
      

    /// <summary>
    /// Sets this cell as the main house, or resets it to 0 if it already was; returns true when
    /// set.
    /// </summary>
    public bool ChangeMainHousePoint(BasePointInfo point)
    {
        int key = GetKeyForVector(point.m_CenterPoint);
        if(m_MainHouse == key)
        {
            m_MainHouse = 0;
            return false;
        }
        m_MainHouse = key;
        return true;
    }
    public bool ChangeMainMinePoint(BasePointInfo point)
    {
        int key = GetKeyForVector(point.m_CenterPoint);
        if(m_MainMine == key)
        {
            m_MainMine = 0;
            return false;
        }
        m_MainMine = key;
        return true;
    }


    /// <summary>
    /// Must run exactly once after generation, because a second run would divide the means again.
    /// </summary>
    void CalculateRealCenters()
    {
        foreach(var hex in m_Hexes)
        {
            hex.Value.m_RealCenterPoint /= hex.Value.m_PointsCount;
            hex.Value.m_NormalPoint = hex.Value.m_RealCenterPoint.normalized;
        }
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }



    /// <summary>
    /// The order matters: normals are needed by the mesh, sorted corners by the fans, and the scale
    /// must come after child objects are placed.
    /// </summary>
    protected virtual void Start ()
    {
        if(m_Transform == null) m_Transform = transform;
        initialize_sphere(m_Depth);
        if(!m_SortedListsOfKeys.ContainsKey(m_Depth))
        {
            List<int> list_of_keys = new List<int>(m_Hexes.Keys);
            list_of_keys.Sort();
            m_SortedListsOfKeys.Add(m_Depth, list_of_keys);
        }
        
        CalculateRealCenters();        
        SortPointsAround();        
        CreateHexes();
        m_Transform.localScale = PrefabManager.Vector3One * m_PlanetRadius;
        SendReadyRequest();        
    }

    /// <summary>
    /// Subclasses can override this to delay readiness.
    /// </summary>
    protected virtual void SendReadyRequest()
    {
        m_Initialized = true;
        if (m_ReadyCallback != null)
        {
            m_ReadyCallback();
            m_ReadyCallback = null;
        }
    }
}
