/*
 * Builds a sphere mesh from hexagonal tiles shrunk toward their centres, fills the gaps with one
 * triangle at every shared corner and one four-vertex skirt along every shared edge, and then
 * edits that mesh in place. CreateHexes must run neighbour grouping, shrinking, corner sorting and
 * mesh building in that order. Every later edit writes into the m_Cached vertex, normal and four
 * UV arrays and then copies them into m_MyMesh. m_VerticesAtTheSamePoint groups every vertex
 * created at one position, so moving a tile corner drags the joining triangle and skirt vertices
 * with it. Roads live in m_Roads plus per-edge connection types, and they choose tiles in the
 * fourth UV layer.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using SimpleJSONExt;
using System.IO;

public class HexGridSphereWithSkirts : HexGridSphere
{
    /// <summary>
    /// Holds one stored road path as a list of hex keys. AddPath keeps the caller's list instance
    /// rather than a copy, so RemovePath can later find it by reference.
    /// </summary>
    public class PathInfo 
    {
        public List<int> m_Path;
    }

    /// <summary>
    /// Per-tile data used by this grid. CreatePointInfo makes the base grid build these instead of
    /// plain PointInfo objects, which is why the rest of the class can cast every m_Hexes value to
    /// PointInfoSkirt.
    /// </summary>
    public class PointInfoSkirt : PointInfo
    {
        /// <summary>
        /// Index of the tile's first corner vertex in the shared vertex and UV arrays. The corners
        /// occupy m_PointsCount consecutive slots from here, in the order of m_PointsAround, and
        /// CreateMeshes assigns this value.
        /// </summary>
        public int m_StartVertIndex;           
        /// <summary>
        /// Integer height level. GetScaleFromHeight turns it into a radius, and level 0 maps to
        /// radius 1. Negative levels make CheckDifferentHeigths give up on cliff blending.
        /// </summary>
        public int m_HexHeight;
        public GridType m_GridType;
        /// <summary>
        /// Slot i holds the tile across the edge that runs from corner i to corner i+1.
        /// CreateMeshes fills it when it builds that edge's skirt, and m_ConnectionTypes uses the
        /// same slot numbering.
        /// </summary>
        public PointInfoSkirt[] m_ConnectedHex;
        public HexConnectionType[] m_ConnectionTypes;               
        /// <summary>
        /// Corner keys in corner order. They are computed before the tiles are shrunk, so entry i
        /// names the m_HexNeighbours group that this tile shares at corner i.
        /// </summary>
        public List<int> m_PointsKeys = new List<int>();
        /// <summary>
        /// Per-corner UV direction vectors written when ApplyTextureToHex runs with calcLR. The
        /// skirt code multiplies them by an edge length to carry this tile's texture across the
        /// gap. Six slots cover both five- and six-corner tiles.
        /// </summary>
        public Vector2[] m_LeftNeighboursUV = new Vector2[6];
        public Vector2[] m_RightNeighboursUV = new Vector2[6];
    }

    /// <summary>
    /// Lists the triangles (index position divided by three) that use one vertex index. AddOneIndex
    /// fills it, and the normal code reads it.
    /// </summary>
    private class VerticeInfo
    {
        public List<int> m_Polygons = new List<int>();
    }

    /// <summary>
    /// Holds every vertex index created at the same position key. Height edits, shaking and normal
    /// smoothing treat the whole list as one point, which keeps tiles, corner triangles and skirts
    /// joined.
    /// </summary>
    protected class VerticeAtTheSamePointInfo
    {
        public List<int> m_Vertices = new List<int>();
    }

    /// <summary>
    /// Face normal of one triangle, rebuilt by CalculateAllNormals.
    /// </summary>
    private class PolygonInfo
    {        
        public Vector3 m_Normal;
    }

    /// <summary>
    /// Links one tile touching a shared corner with that corner's index inside the tile's own
    /// corner list.
    /// </summary>
    public class NeighbourInfo
    {
        public PointInfoSkirt m_Point;
        public int m_PointIndex;
    }

    /// <summary>
    /// Group for one original corner point shared by the tiles in m_List. m_CenterPoint keeps the
    /// unshrunk corner position. After SortSmallTriangles, m_List[0], m_List[1] and m_List[2]
    /// follow one rotational direction around the corner.
    /// </summary>
    public class HexNeighbours : BasePointInfo
    {
        public int m_StartVertIndex;
        /// <summary>
        /// First vertex of the skirt quad this group owns on its edge toward m_List[1]; the next
        /// field is the same for the edge toward m_List[2]. A value stays 0 when the group at the
        /// other end of that edge built the quad instead, and callers test for != 0 for that
        /// reason.
        /// </summary>
        public int m_StartVertIndexLeft;
        public int m_StartVertIndexRight;        
        public List<NeighbourInfo> m_List = new List<NeighbourInfo>();
        /// <summary>
        /// Keys of the neighbouring corner groups along this corner's two edges. CreateMeshes uses
        /// them to build each edge skirt only once.
        /// </summary>
        public List<int> m_ConnectedPoints = new List<int>();
    }

    /// <summary>
    /// Pair of adjacent corner groups that GetClosestPoint returns when the query point is nearer
    /// to the midpoint of two corners than to either corner.
    /// </summary>
    public class EdgeNeighbours : BasePointInfo
    {
        public HexNeighbours m_N1;
        public HexNeighbours m_N2;
    }

    /// <summary>
    /// Empty marker. Only the presence of a hex key in m_Roads matters.
    /// </summary>
    public class RoadInfo
    {      
    }

    /// <summary>
    /// Paths registered through AddPath. SaveToFile writes them out in list order.
    /// </summary>
    public List<PathInfo> m_AllPaths = new List<PathInfo>();

	public UnityEngine.Events.UnityAction<int, bool> m_CellBlockStateWasChanged = null;
		
    protected enum ConnectionTextureType
    {
        Default,
        Road,
        GrassAndMountain,
        MountainAndShow,
        DifferentHeight,
    }

    public enum HexConnectionType
    {
        Open,
        Closed,
        Road,
    }

    /// <summary>
    /// Maps each vertex index to the triangles that use it. CalculateNormals and
    /// CalculateAllNormals read it.
    /// </summary>
    Dictionary<int, VerticeInfo> m_VerticesInfo = new Dictionary<int, VerticeInfo>();
    /// <summary>
    /// Maps a position key from GetKeyForVector to every vertex created at that position. The keys
    /// come from creation-time positions, which are never changed by height edits, so a tile's
    /// m_PointsAround still finds its group after the vertices have moved.
    /// </summary>
    protected Dictionary<int, VerticeAtTheSamePointInfo> m_VerticesAtTheSamePoint = new Dictionary<int, VerticeAtTheSamePointInfo>();
    /// <summary>
    /// Maps each triangle index to its face normal. It is cleared and refilled on every
    /// CalculateAllNormals call.
    /// </summary>
    Dictionary<int, PolygonInfo> m_PolygonInfo = new Dictionary<int, PolygonInfo>();
    /// <summary>
    /// Maps each original corner key to the tiles sharing that corner, and holds the start vertices
    /// of its triangle and skirts.
    /// </summary>
    protected Dictionary<int, HexNeighbours> m_HexNeighbours = new Dictionary<int, HexNeighbours>();
    /// <summary>
    /// Single reused instance returned by GetClosestPoint for edge hits. Each edge hit overwrites
    /// its two groups, so a caller that keeps the result will see it change on the next edge hit.
    /// </summary>
    EdgeNeighbours m_EdgeNeighbours = new EdgeNeighbours();
    const GridType ConnectionGrid = GridType.Mountain;

    /// <summary>
    /// Set of hex keys that carry a road, keyed by m_MyKey.
    /// </summary>
    public Dictionary<int, RoadInfo> m_Roads = new Dictionary<int, RoadInfo>();

    protected const int VersionNumber = 7;
    protected const int Version_Houses = 1;
    protected const int Version_HousesOrder = 2;
    protected const int Version_RoadPath = 3;
    protected const int Version_MOBA = 4;
    protected const int Version_MainHouseRoads = 5;
    protected const int Version_Zone = 6;

    protected const int NewPlanet = 7; //FOR NEW PLANET!!!

    /// <summary>
    /// Written into the JSON save as its Version field.
    /// </summary>
    protected int m_Version = 5;

    const int PixelsPerMeter = 40;
    const int TilePixelsSize = 682;
    const float TileSize = 8f;
    const float UV_Koeff = 0.470588235f;
    const float m_SmallHexSize = 0.8f;

    /// <summary>
    /// Duration of the height animations in seconds. Each frame advances t by Time.deltaTime /
    /// AnimationTime, so t reaches 1 after about this much time.
    /// </summary>
    const float AnimationTime = 0.1f;

    public Mesh m_MyMesh;

    /// <summary>
    /// The three base texture layers (uv, uv2, uv3) use a 3x3 grid of terrain cells, and
    /// GetGridPositionOnTexture picks the cell for each type.
    /// </summary>
    const int TexturesCountX = 3;
    const int TexturesCountY = 3;
    const int TexturesCountX_Connections = 4;
    const int TexturesCountY_Connections = 4;
    const float TextureOffset = 0f;

    public HexGridSphereWithSkirts()
    { }

    public void AddPath(List<int> path)
    {
        PathInfo pi = new PathInfo();
        pi.m_Path = path;
        m_AllPaths.Add(pi);
    }

    /// <summary>
    /// Removes only the first entry whose list is the very same instance, compared by reference. A
    /// list with equal contents does not match, and an unknown path is ignored.
    /// </summary>
    public void RemovePath(List<int> path)
    {
        int count = m_AllPaths.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_AllPaths[i].m_Path == path)
            {
                m_AllPaths.RemoveAt(i);
                break;
            }
        }
    }

    protected override PointInfo CreatePointInfo()
    {
        return new PointInfoSkirt();
    }

    /// <summary>
    /// Returns the corner group for a corner key, or null if no tile has a corner with that key.
    /// </summary>
    public HexNeighbours GetHexTiangle(int key)
    {
        if (m_HexNeighbours.ContainsKey(key))
        {
            return m_HexNeighbours[key];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Must run before CreateSmallHexes, while neighbouring tiles still share exact corner
    /// positions, so equal keys collect every tile meeting at a corner into one HexNeighbours. Each
    /// group gets one NeighbourInfo per touching tile, normally three. The connection arrays are
    /// only sized here; CreateMeshes fills them.
    /// </summary>
    protected void FindNeighbours()
    {        
        foreach (var hex in m_Hexes)
        {
            PointInfoSkirt main_hex = (PointInfoSkirt)hex.Value;
            var hexPoints = hex.Value.m_PointsAround;
            main_hex.m_ConnectionTypes = new HexConnectionType[hexPoints.Count];
            main_hex.m_ConnectedHex = new PointInfoSkirt[hexPoints.Count];

            for (int i = 0, count = hexPoints.Count; i < count; i++)
			{ 
                int neighbourKey = GetKeyForVector(hexPoints[i]);

                // Entry i lines up with corner i, so later code can go from a corner index
                // straight to its shared group.
                main_hex.m_PointsKeys.Add(neighbourKey);

                HexNeighbours neighbour = null;
                if (m_HexNeighbours.ContainsKey(neighbourKey))
                {
                    neighbour = m_HexNeighbours[neighbourKey];
                }
                else
                {
                    neighbour = new HexNeighbours();
                    neighbour.m_MyKey = neighbourKey;
                    m_HexNeighbours.Add(neighbourKey, neighbour);
                    // The group keeps the unshrunk corner, and GetClosestPoint starts from it
                    // before any height edit refreshes m_RealCenterPoint.
                    neighbour.m_CenterPoint = hexPoints[i];
                    neighbour.m_RealCenterPoint = neighbour.m_CenterPoint;
                }

                NeighbourInfo neighourInfo = new NeighbourInfo();
                neighourInfo.m_Point = main_hex;
                neighourInfo.m_PointIndex = i;
                neighbour.m_List.Add(neighourInfo);
			}                        
        }
    }
    
    /// <summary>
    /// Moves each corner toward its tile centre by scaling the offset by m_SmallHexSize. For
    /// example, a corner 1 unit from the centre ends 0.8 units away. The resulting gaps between
    /// tiles are what the corner triangles and edge skirts fill.
    /// </summary>
    void CreateSmallHexes()
    {
        foreach (var hex in m_Hexes)
        {
            PointInfoSkirt main_hex = (PointInfoSkirt)hex.Value;
            var hexPoints = hex.Value.m_PointsAround;
            for (int i = 0, count = hexPoints.Count; i < count; i++)
            {
                var p = hexPoints[i] - main_hex.m_CenterPoint;
                p *= m_SmallHexSize;
                hexPoints[i] = main_hex.m_CenterPoint + p;
            }
        }        
    }

    /// <summary>
    /// Returns the UV offset that moves a coordinate from type1's cell to type2's cell in the 3x3
    /// grid. Grass at (0,2) to Mountain at (0,0) gives (0, -2/3). Adding it to a tile's UVs samples
    /// the same spot in the other terrain.
    /// </summary>
    Vector2 GetDistanceInTexture(GridType type1, GridType type2)
    {
        int tx, ty;
        GetGridPositionOnTexture(type1, out tx, out ty);
        int tx2, ty2;
        GetGridPositionOnTexture(type2, out tx2, out ty2);
        return new Vector2((tx2 - tx) / (float)TexturesCountX, (ty2 - ty) / (float)TexturesCountY);
    }

    /// <summary>
    /// Gives the alternate layer type for the opposite pairing: Grass pairs with Mountain2,
    /// Mountain with DarkGrass, and any other type with Grass.
    /// </summary>
    protected GridType GetAdditionalInverseType(GridType type)
    {
        switch (type)
        {
            case GridType.Grass:
                return GridType.Mountain2;
            case GridType.Mountain:
                return GridType.DarkGrass;                
            default:
                break;
        }
        return GridType.Grass;
    }

    /// <summary>
    /// Gives the alternate layer type normally used for uv2: Grass pairs with DarkGrass, Mountain
    /// with Mountain2, and any other type with Grass. RemoveMaskFromHex and CreateMeshes offset uv2
    /// by this pairing.
    /// </summary>
    protected GridType GetAdditionalType(GridType type)
    {
        switch (type)
        {
            case GridType.Grass:
                return GridType.DarkGrass;                
            case GridType.Mountain:
                return GridType.Mountain2;                
            default:
                break;
        }
        return GridType.Grass;
    }

    /// <summary>
    /// Cell column and row of each terrain type in the 3x3 grid. Unlisted types fall back to (0,0),
    /// the same cell as Mountain.
    /// </summary>
    void GetGridPositionOnTexture(GridType type, out int tx, out int ty)
    {
        switch (type)
        {
            case GridType.Grass:
                tx = 0;
                ty = TexturesCountY - 1;
                break;
            case GridType.Mountain:
                tx = 0;
                ty = 0;
                break;
            case GridType.Snow:
                tx = TexturesCountX - 1;
                ty = 1;
                break;
            case GridType.Sand:
                tx = 0;
                ty = 1;
                break;
            case GridType.Dirt:
                tx = 1;
                ty = 1;
                break;
            case GridType.Water:
                tx = TexturesCountX - 1;
                ty = 0;
                break;
            case GridType.StonesOnGrass:
                tx = 2;
                ty = 2;
                break;
            case GridType.DarkGrass:
                tx = 1;
                ty = 2;
                break;
            case GridType.Mountain2:
                tx = 1;
                ty = 0;
                break;
            default:
                tx = 0;
                ty = 0;
                break;
        }
    }

    protected void ApplyTextureToHex(PointInfoSkirt hex, GridType type, Vector2[] uvs, Vector3[] verts, bool calcLR)
    {
        int tx, ty;
        GetGridPositionOnTexture(type, out tx, out ty);
        ApplyTextureToHex(hex, tx, ty, uvs, verts, calcLR);
    }

    /// <summary>
    /// Uses sin for u and cos for v, so angle 0 points straight along +v and the angle grows toward
    /// +u.
    /// </summary>
    void CalculateUVForPoint(Vector2[] uvs, Vector2 mid, float d, float angle, int ind)
    {
        float sx = Mathf.Sin(angle);
        float sy = Mathf.Cos(angle);
        uvs[ind].x = mid.x + sx * d;
        uvs[ind].y = mid.y + sy * d;                
    }
    
    /// <summary>
    /// Lays the tile's corners out as a polygon around the middle of its terrain cell. Corner k
    /// sits at angle k * 2π / corner count, at a distance taken from the actual vertex positions,
    /// so the texture follows the tile's real shape. It overwrites only this tile's slots in uvs.
    /// </summary>
    void ApplyTextureToHex(PointInfoSkirt hex, int tx, int ty, Vector2[] uvs, Vector3[] verts, bool calcLR)
    {        
        // Centre of the chosen cell. For Grass (tx 0, ty 2) this is (0.1667, 0.8333).
        Vector2 mid = new Vector2((tx + 0.5f ) / TexturesCountX, (ty + 0.5f) / TexturesCountY);

        var points = hex.m_PointsAround;
        float a = 0f;
        float shift = Mathf.PI * 2f / points.Count;
        // Factor that turns a vertex distance into a UV distance. It grows with m_PlanetRadius and
        // is divided by the three cells per row.
        float texelObj = m_PlanetRadius / 17f;
        int start = hex.m_StartVertIndex;
        // The midpoint of corners 0 and 3 serves as the reference, since these corners lie
        // opposite each other on a six-corner tile. Corners 0, 1, 3 and 4 take their radius from
        // their distance to this point.
        Vector3 mid_v = (verts[start + 3] + verts[start]) / 2f;
        texelObj /= (float)TexturesCountX;
        CalculateUVForPoint(uvs, mid, (verts[start + 3] - mid_v).magnitude * texelObj, 3 * shift, start + 3);
        CalculateUVForPoint(uvs, mid, (verts[start] - mid_v).magnitude * texelObj, 0 * shift, start);
        CalculateUVForPoint(uvs, mid, (verts[start + 1] - mid_v).magnitude * texelObj, 1 * shift, start + 1);
        CalculateUVForPoint(uvs, mid, (verts[start + 4] - mid_v).magnitude * texelObj, 4 * shift, start + 4);
        // Corners 2 and 5 get their radius from edge lengths instead: half of one edge plus half
        // of the opposite edge. On a regular hexagon with side s this gives s/2 + s/2 = s, which
        // equals the circumradius.
        CalculateUVForPoint(uvs, mid, ((verts[start + 2] - verts[start + 3]).magnitude * Mathf.Sin(Mathf.PI / 6f) + (verts[start] - verts[start + 1]).magnitude / 2f) * texelObj, 2 * shift, start + 2);
        // Five-corner tiles have no corner 5. Their shift is 72 degrees instead of 60.
        if (points.Count > 5)
            CalculateUVForPoint(uvs, mid, ((verts[start] - verts[start + 5]).magnitude * Mathf.Sin(Mathf.PI / 6f) + (verts[start + 3] - verts[start + 4]).magnitude / 2f) * texelObj, 5 * shift, start + 5);

        // Direction vectors sit half a step either side of each corner. Entry i of the left array
        // points at angle (i - 0.5) * shift and entry i of the right array at (i + 0.5) * shift,
        // both scaled by texelObj. Each right entry is reused as the next corner's left entry.
        if (calcLR)
        {
            a = -shift / 2f;
            float sx = Mathf.Sin(a);
            float sy = Mathf.Cos(a);
            Vector2 lastP = new Vector2(sx, sy) * texelObj;
            for (int i = 0, count = points.Count; i < count; i++)
            {
                a += shift;
                sx = Mathf.Sin(a);
                sy = Mathf.Cos(a);
                Vector2 newP = new Vector2(sx, sy) * texelObj;
                hex.m_LeftNeighboursUV[i] = lastP;
                hex.m_RightNeighboursUV[i] = newP;
                lastP = newP;
            }
        }
    }

    /// <summary>
    /// Bubble-sorts each corner group's tiles until the cross product of every pair of neighbouring
    /// corners points along the group's outward centre, with the last-to-first pair checked too.
    /// CreateMeshes emits triangle indices in this list order, which gives every corner triangle
    /// the same winding. The skirt code also relies on the left/right roles of m_List[1] and
    /// m_List[2].
    /// </summary>
    protected virtual void SortSmallTriangles()
    {
        float a;
        Vector3 pr;
        foreach (var nei in m_HexNeighbours)
        {
            a = 1;
            var list = nei.Value.m_List;
            bool sorting = true;
            while (sorting)
            {
                sorting = false;
                for (int i = 0, count = list.Count - 1; i < count; i++)
                {
                    int ind1 = list[i].m_PointIndex;
                    int ind2 = list[i + 1].m_PointIndex;
                    // Takes the cross product of the two shrunk corner positions and dots it with
                    // the group centre. A negative result means the pair runs the wrong way round,
                    // so the two entries are swapped and another pass follows.
                    pr = Vector3.Cross(list[i].m_Point.m_PointsAround[ind1], list[i + 1].m_Point.m_PointsAround[ind2]);
                    a = Vector3.Dot(pr, nei.Value.m_CenterPoint);
                    if (a < 0)
                    {
                        sorting = true;
                        var n = list[i];
                        list[i] = list[i + 1];
                        list[i + 1] = n;
                    }
                }
                {
                    int ind1 = list[list.Count - 1].m_PointIndex;
                    int ind2 = list[0].m_PointIndex;
                    pr = Vector3.Cross(list[list.Count - 1].m_Point.m_PointsAround[ind1], list[0].m_Point.m_PointsAround[ind2]);
                    a = Vector3.Dot(pr, nei.Value.m_CenterPoint);
                    if (a < 0)
                    {
                        sorting = true;
                        var n = list[0];
                        list[0] = list[list.Count - 1];
                        list[list.Count - 1] = n;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A road edge gets the road connection tile. Otherwise the default tile is applied only when
    /// runtime is set. With neither set, the quad's uv4 is left unchanged.
    /// </summary>
    protected void ApplyConnectionTexture(Vector2[] uvs, int ind, bool road, bool runtime)
    {
        if(road)
            ApplyConnectionTexture(uvs, ind, ConnectionTextureType.Road);
        else if(runtime)
            ApplyConnectionTexture(uvs, ind, ConnectionTextureType.Default);
    }

    /// <summary>
    /// These types count as surfaces that can sit on top of a height step. Mountain, Mountain2,
    /// Sand and any unlisted type return false. Most blend decisions test this before the plain
    /// mountain check.
    /// </summary>
    bool IsTopTextureGoodForDifferentHeights(PointInfoSkirt sk)
    {
        switch (sk.m_GridType)
        { 
            case GridType.Grass:                 
            case GridType.Snow: 
            case GridType.Dirt: 
            case GridType.Water: 
            case GridType.StonesOnGrass: 
            case GridType.DarkGrass:
                return true;
            default:
                return false;
        }
    }

    static bool IsMountainTexture(GridType type)
    {
        if (type == GridType.Mountain)            
            return true;
        return false;
    }

    static bool IsMountainTexture(PointInfoSkirt sk)
    {
        return IsMountainTexture(sk.m_GridType);
    }

    /// <summary>
    /// Picks the skirt tile in priority order. A height step whose upper tile has a suitable top
    /// texture comes first. A suitable-against-unsuitable pair comes next, flipped when the
    /// unsuitable tile is on the left. Then two road tiles, and otherwise the default.
    /// </summary>
    protected bool ApplyConnectionTexture(Vector2[] uvs, int ind, PointInfoSkirt leftGridHex, PointInfoSkirt rightGridHex)
    {
        if (leftGridHex.m_HexHeight != rightGridHex.m_HexHeight)
        {
            PointInfoSkirt hexForTheTop;
            if (leftGridHex.m_HexHeight > rightGridHex.m_HexHeight)            
                hexForTheTop = leftGridHex;            
            else
                hexForTheTop = rightGridHex;

            if (IsTopTextureGoodForDifferentHeights(hexForTheTop))            
                return ApplyConnectionTexture(uvs, ind, ConnectionTextureType.DifferentHeight);
        }

        if (IsTopTextureGoodForDifferentHeights(leftGridHex))
        {
            if (!IsTopTextureGoodForDifferentHeights(rightGridHex))            
                return ApplyConnectionTexture(uvs, ind, ConnectionTextureType.GrassAndMountain);
        }
        else if (IsTopTextureGoodForDifferentHeights(rightGridHex))
        {
            // Flipping the quad's UVs keeps the blend running from the suitable side to the other,
            // and the returned true makes UpdateSkirtLeft or UpdateSkirtRight swap its uv and uv2
            // roles to match.
            return ApplyConnectionTexture(uvs, ind, ConnectionTextureType.GrassAndMountain, true);
        }

        if (IsRoad(leftGridHex.m_MyKey) && IsRoad(rightGridHex.m_MyKey))
        {
            return ApplyConnectionTexture(uvs, ind, ConnectionTextureType.Road);
        }

        return ApplyConnectionTexture(uvs, ind, ConnectionTextureType.Default);        
    }

    /// <summary>
    /// Places a one-cell quad in a 16x16 tile atlas, with tx and ty given in cells. For Road
    /// (14.75, 13.5) the corners span u from 0.921875 to 0.984375 and v from 0.84375 to 0.90625.
    /// Default keeps (14.75, 14.75).
    /// </summary>
    protected bool ApplyConnectionTexture(Vector2[] uvs, int ind, ConnectionTextureType type, bool inverse = false)
    {
        float tx = 14.75f;
        float ty = 14.75f;
        switch (type)
        {
            case ConnectionTextureType.Road:
                tx = 14.75f;
                ty = 13.5f;
                break;
            case ConnectionTextureType.GrassAndMountain:
                tx = 13.5f;
                ty = 14.75f;
                break;
            case ConnectionTextureType.MountainAndShow:
                tx = 13.5f;
                ty = 13.5f;
                break;
            case ConnectionTextureType.DifferentHeight:
                tx = 13.5f;
                ty = 13.5f;
                break;
            default:
                break;
        }

        float xc = 16f;
        float yc = 16f;

        // Inverse mirrors the quad by giving vertex 3 the first corner and vertex 0 the last,
        // which reverses the gradient across the skirt.
        if (inverse)
        {
            uvs[ind + 3] = new Vector2(tx / xc, ty / yc);
            uvs[ind + 2] = new Vector2((tx + 1f) / xc, ty / yc);
            uvs[ind + 1] = new Vector2(tx / xc, (ty + 1f) / yc);
            uvs[ind] = new Vector2((tx + 1f) / xc, (ty + 1f) / yc);
        }
        else
        {
            uvs[ind] = new Vector2(tx / xc, ty / yc);
            uvs[ind + 1] = new Vector2((tx + 1f) / xc, ty / yc);
            uvs[ind + 2] = new Vector2(tx / xc, (ty + 1f) / yc);
            uvs[ind + 3] = new Vector2((tx + 1f) / xc, (ty + 1f) / yc);
        }
        // Returns the inverse flag so callers can pass it straight on as the skirt's inverse
        // argument.
        return inverse;
    }

    /// <summary>
    /// Decides the corner-triangle rotation when the three tiles differ in height. The rotation
    /// points at the highest tile, and the method returns whether that tile has a suitable top
    /// texture. Rotation may already be set when it returns false. It sets ty to 12.25 on every
    /// call, before any early return.
    /// </summary>
    private bool CheckDifferentHeigths(PointInfoSkirt g1Hex, PointInfoSkirt g2Hex, PointInfoSkirt g3Hex, ref float tx, ref float ty, ref int rotation)
    {
        ty = 12.25f;
        // Any negative height skips the height rule and leaves the rotation at its incoming value.
        if (g1Hex.m_HexHeight < 0 || g2Hex.m_HexHeight < 0 || g3Hex.m_HexHeight < 0)
            return false;

        // Example: heights 2, 1, 0 give rotation 1 with the first tile on top, and heights 1, 0, 2
        // give rotation 2 with the third tile on top.
        if (g1Hex.m_HexHeight > g2Hex.m_HexHeight)
        {
            if (g1Hex.m_HexHeight > g3Hex.m_HexHeight)
            {
                rotation = 1;
                return IsTopTextureGoodForDifferentHeights(g1Hex);
            }
            else
            {
                rotation = 2;
                return IsTopTextureGoodForDifferentHeights(g3Hex);
            }
        }
        else if (g2Hex.m_HexHeight > g1Hex.m_HexHeight)
        {
            if (g2Hex.m_HexHeight > g3Hex.m_HexHeight)
            {
                rotation = 2;
                return IsTopTextureGoodForDifferentHeights(g2Hex);
            }
            else
            {
                rotation = 1;
                return IsTopTextureGoodForDifferentHeights(g3Hex);
            }
        }
        else
        {
            // When the first two heights are equal, only the third tile decides, and the rotation
            // stays as it was passed in.
            if (g3Hex.m_HexHeight > g1Hex.m_HexHeight)
                return IsTopTextureGoodForDifferentHeights(g3Hex);

            if (g3Hex.m_HexHeight < g1Hex.m_HexHeight)
                return IsTopTextureGoodForDifferentHeights(g1Hex);
        }

        return false;
    }

    /// <summary>
    /// Writes uv4 for one corner triangle and returns the rotation that UpdateSkirtTriangle needs
    /// to assign each tile's texture to the right layer. Height steps decide first. Otherwise the
    /// counts of suitable and mountain tiles pick both the tile row and the rotation.
    /// </summary>
    protected int ApplyConnectionTriangle(Vector2[] uvs, int ind, PointInfoSkirt g1Hex, PointInfoSkirt g2Hex, PointInfoSkirt g3Hex)
    {
        float tx = 12.25f;
        float ty = 14.75f;

        //default rotatation:
        int rotation = 0;
                
        int topGrassCount = 0;
        int mountainCount = 0;
        
        // A true result means the height rule already set the rotation and row. Only when it
        // returns false do the type counts below decide.
        if (CheckDifferentHeigths(g1Hex, g2Hex, g3Hex, ref tx, ref ty, ref rotation) == false)
        {
            //if different heights CheckDifferentHeigths give us correct rotate value.
            //if not - calculate rotation manually:

            topGrassCount = mountainCount = 0;

            if (IsTopTextureGoodForDifferentHeights(g1Hex))
                topGrassCount++;
            else if (IsMountainTexture(g1Hex))
                mountainCount++;

            if (IsTopTextureGoodForDifferentHeights(g2Hex))
                topGrassCount++;
            else if (IsMountainTexture(g2Hex))
                mountainCount++;

            if (IsTopTextureGoodForDifferentHeights(g3Hex))
                topGrassCount++;
            else if (IsMountainTexture(g3Hex))
                mountainCount++;

            // One suitable tile against two mountains uses row 13.5 and rotates toward the
            // suitable tile. If it is the first tile, the rotation stays 0.
            if (topGrassCount == 1 && mountainCount == 2)
            {
                ty = 13.5f;
                if (IsTopTextureGoodForDifferentHeights(g2Hex))
                    rotation = 1;
                else if (IsTopTextureGoodForDifferentHeights(g3Hex))
                    rotation = 2;
            }
            else if (topGrassCount == 2 && mountainCount == 1)
            {
                // Two suitable tiles against one mountain use row 12.25 and rotate toward the
                // mountain tile. Column 13.5 is chosen instead of 12.25 when the two suitable
                // tiles differ in height.
                ty = 12.25f;
                if (IsMountainTexture(g1Hex))
                {
                    if (g2Hex.m_HexHeight != g3Hex.m_HexHeight)
                        tx = 13.5f;
                    rotation = 1;
                }
                else if (IsMountainTexture(g2Hex))
                {
                    if (g1Hex.m_HexHeight != g3Hex.m_HexHeight)
                        tx = 13.5f;
                    rotation = 2;
                }
                else
                {//if g3Hex is mountain
                    if (g1Hex.m_HexHeight != g2Hex.m_HexHeight)
                        tx = 13.5f;
                }
            }
        }

        float xc = 16f;
        float yc = 16f;

        // The atlas triangle has corners at (tx, ty), (tx+0.5, ty+0.866) and (tx+1, ty), which is
        // equilateral since 0.866 ≈ √3/2. The rotation moves which vertex gets which corner; with
        // rotation 1, vertex ind+1 takes the base-left corner, ind+2 the apex and ind the
        // base-right.
        uvs[ind + ((0 + rotation) % 3)] = new Vector2(tx / xc, ty / yc);
        uvs[ind + ((1 + rotation) % 3)] = new Vector2((tx + 0.5f) / xc, (ty + 0.866f) / yc);
        uvs[ind + ((2 + rotation) % 3)] = new Vector2((tx + 1f) / xc, ty / yc); 
        return rotation;
    }

    /// <summary>
    /// Sets the tile's uv4 (the road or detail layer). Mountain tiles, and Grass tiles, can take a
    /// detail tile from the 8x8 atlas through ApplyRoadTile, chosen by comparing SunnyRandom values
    /// with 0.8 and 0.5. Every other case gives all corners one flat UV.
    /// </summary>
    protected void ApplySolidTexture(Vector2[] uvs, PointInfoSkirt hex, int rotation = 0)
    {
        if (hex.m_GridType == GridType.Mountain)
        {
            if (SunnyRandom.GetRandom(hex.m_StartVertIndex) < 0.8f)
            {
                int tx, ty;
                if (CanChangeMountainAndGrass(hex))
                {
                    if (SunnyRandom.GetRandom(0, 1) < 0.5f)
                    {
                        tx = 4;
                        ty = (int)SunnyRandom.GetRandom(5, 8);
                    }
                    else
                    {
                        tx = (int)SunnyRandom.GetRandom(4, 6);
                        ty = 4;
                    }
                }
                else
                {
                    tx = 5;
                    ty = (int)SunnyRandom.GetRandom(5, 8);
                }
                // The early return keeps the flat UV below from overwriting the detail tile.
                ApplyRoadTile(tx, ty, uvs, hex.m_StartVertIndex, hex.m_PointsCount, rotation);
                return;
            }       
        }
        else 
        {
            if (hex.m_GridType == GridType.Grass)
            {
                if (SunnyRandom.GetRandom(hex.m_StartVertIndex) < 0.5f)
                {
                    int tx = 4;
                    int ty = (int)SunnyRandom.GetRandom(5, 8);
                    ApplyRoadTile(tx, ty, uvs, hex.m_StartVertIndex, hex.m_PointsCount, rotation);
                    return;
                }
            }
        }

        float xc = 64f;
        float yc = 64f;

        // With a 64-cell grid this is the point (0.7578125, 0.9921875), half a cell in from the
        // top of the column starting at u 0.75. Every corner gets the same value, so the layer
        // shows one flat colour there.
        Vector2 uv_solid = new Vector2(0.75f + 0.5f / xc, 1f - 0.5f / yc);
        int start = hex.m_StartVertIndex;
        for (int i = start, count = start + hex.m_PointsCount; i < count; i++)
        {
            uvs[i] = uv_solid;
        }
    }
    
    /// <summary>
    /// Stores a vertex and files its index under the key of its position. A tile corner, the corner
    /// triangle vertex and any skirt vertices created at that same point end up in one group, and
    /// height edits later move them together.
    /// </summary>
    protected void AddVertex(Vector3 [] verts, int ind, Vector3 v)
    {
        int key = GetKeyForVector(v);
        VerticeAtTheSamePointInfo verts_at_same_key = null;
        if (m_VerticesAtTheSamePoint.ContainsKey(key))
        {
            verts_at_same_key = m_VerticesAtTheSamePoint[key];
        }
        else
        {
            verts_at_same_key = new VerticeAtTheSamePointInfo();
            m_VerticesAtTheSamePoint.Add(key, verts_at_same_key);
        }
        verts_at_same_key.m_Vertices.Add(ind);        
        verts[ind] = v;
    }

    /// <summary>
    /// Writes one index and records the triangle it belongs to, computed as poly / 3 before poly
    /// advances. For example, poly 7 puts this vertex in triangle 2 and leaves poly at 8.
    /// </summary>
    protected void AddOneIndex(int [] inds, ref int poly, int ind)
    {        
        VerticeInfo vinfo = null;
        if(m_VerticesInfo.ContainsKey(ind))
        {
            vinfo = m_VerticesInfo[ind];
        }
        else
        {
            vinfo = new VerticeInfo();
            m_VerticesInfo.Add(ind, vinfo);
        }

        vinfo.m_Polygons.Add(poly / 3);
        inds[poly++] = ind;
    }

    /// <summary>
    /// Adds one triangle with its three indices in the given order, which sets the winding and so
    /// the face normal.
    /// </summary>
    protected void AddPolygon(int[] inds, ref int poly, int ind1, int ind2, int ind3)
    {        
        AddOneIndex(inds, ref poly, ind1);
        AddOneIndex(inds, ref poly, ind2);
        AddOneIndex(inds, ref poly, ind3);        
    }
        
    /// <summary>
    /// Finds what lies under a world point. The point is divided by m_PlanetRadius to match the
    /// stored centres. Tile centres win over corner groups or edges at the same or a smaller
    /// squared distance. With searchEdges false, only tile centres count.
    /// </summary>
    public BasePointInfo GetClosestPoint(Vector3 p, bool searchEdges)
    {                
        float minDist = float.MaxValue;

        BasePointInfo res = null;
        p /= m_PlanetRadius;
        if (searchEdges)
        {
            float secondMinDist = float.MaxValue;

            BasePointInfo secondClosestRealCenter = null;
            foreach (var item in m_HexNeighbours)
            {
                float dist = (item.Value.m_RealCenterPoint - p).sqrMagnitude;
                // With <= the later of two equal distances wins. The previous best moves down to
                // second place, so the two nearest corner groups are both known after the loop.
                if (dist <= minDist)
                {
                    secondClosestRealCenter = res;
                    secondMinDist = minDist;
                    res = item.Value;
                    minDist = dist;
                }
                else if (dist <= secondMinDist)
                {
                    secondClosestRealCenter = item.Value;
                    secondMinDist = dist;
                }
            }

            // If the midpoint of the two nearest corner groups is at least as close as the nearest
            // corner, the edge between them is reported through the shared m_EdgeNeighbours.
            Vector3 p1 = (res.m_RealCenterPoint + secondClosestRealCenter.m_RealCenterPoint) / 2f;
            float dist2 = (p1 - p).sqrMagnitude;
            
            if (dist2 <= minDist)
            {
                m_EdgeNeighbours.m_N1 = res as HexNeighbours;
                m_EdgeNeighbours.m_N2 = secondClosestRealCenter as HexNeighbours;
                minDist = dist2;
                res = m_EdgeNeighbours;
            }
        }

        // Tile centres compete against whatever was found above, so a tile at the same distance
        // replaces a corner or edge hit.
        foreach (var item in m_Hexes)
        {
            float dist = (item.Value.m_RealCenterPoint - p).sqrMagnitude;
            if (dist <= minDist)
            {
                res = item.Value;
                minDist = dist;
            }
        }
        return res;
    }

    /// <summary>
    /// Changes a tile's terrain type, rewrites its main uv, and with update set reblends the corner
    /// triangles and the skirts around it. Only uv layer 1 of the tile itself is redone; its uv2
    /// and uv3 keep their offsets. update2 controls whether the four UV arrays are copied to
    /// m_MyMesh now, so batch callers pass false and upload once.
    /// </summary>
    public void ChangeGridType(PointInfoSkirt sk, GridType newType, bool update = true, bool update2 = true)
    {
        sk.m_GridType = newType;
        // calcLR is false, so the per-corner direction vectors from mesh creation stay as they
        // were.
        ApplyTextureToHex(sk, sk.m_GridType, m_CachedUVs, m_CachedVertices, false);

        if (update == false)
            return;
        
        for (int i = 0, count = sk.m_PointsKeys.Count; i < count; i++)
        {
            HexNeighbours nei = m_HexNeighbours[sk.m_PointsKeys[i]];
            // Every corner triangle touches this tile, so each is reblended. The uv4 tile is
            // rebuilt first because its returned rotation decides which layer holds which tile's
            // texture.
            UpdateSkirtTriangle(nei.m_StartVertIndex, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, nei,
                ApplyConnectionTriangle(m_CachedUVs4, nei.m_StartVertIndex, nei.m_List[0].m_Point, nei.m_List[1].m_Point, nei.m_List[2].m_Point));

            var neighbour0 = nei.m_List[0];
                
            // A skirt start of 0 means the quad belongs to the neighbouring group. Of the quads
            // this group owns, only those with this tile on one side are redone.
            if (nei.m_StartVertIndexLeft != 0)
            {
                var neighbour1 = nei.m_List[1];
                if (neighbour0.m_Point == sk || neighbour1.m_Point == sk)
                {
                    UpdateSkirtLeft(nei.m_StartVertIndexLeft, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, nei,
                        ApplyConnectionTexture(m_CachedUVs4, nei.m_StartVertIndexLeft, nei.m_List[0].m_Point, nei.m_List[1].m_Point));
                }
            }
            if (nei.m_StartVertIndexRight != 0)
            {
                var neighbour2 = nei.m_List[2];
                if (neighbour0.m_Point == sk || neighbour2.m_Point == sk)
                {
                    UpdateSkirtRight(nei.m_StartVertIndexRight, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, nei,
                        ApplyConnectionTexture(m_CachedUVs4, nei.m_StartVertIndexRight, nei.m_List[0].m_Point, nei.m_List[2].m_Point));
                }
            }
        }

        if (update2)
        {
            m_MyMesh.uv = m_CachedUVs;
            m_MyMesh.uv2 = m_CachedUVs2;
            m_MyMesh.uv3 = m_CachedUVs3;
            m_MyMesh.uv4 = m_CachedUVs4;
        }
    }
	
	/// <summary>
	/// Does nothing unless the point is a tile rather than a corner group or edge.
	/// </summary>
	public void ChangeTexture(BasePointInfo info, GridType type)
	{
		PointInfoSkirt sk = info as PointInfoSkirt;
		if (sk != null)
		{            
            ChangeGridType(sk, type);
		}		
	}

	/// <summary>
	/// Resets a tile to Grass and reblends its surroundings.
	/// </summary>
	public void ReturnTexture(BasePointInfo info)
	{   
		PointInfoSkirt sk = info as PointInfoSkirt;
		if (sk != null)
		{
            ChangeGridType(sk, GridType.Grass);			
		}		
	}

    public bool IsRoad(PointInfoSkirt sk)
    {         
        return IsRoad(sk.m_MyKey);
    }

    public bool IsRoad(int key)
    {
        return m_Roads.ContainsKey(key);
    }
    
    /// <summary>
    /// Maps a tile's corners onto a hexagon inscribed in cell (tx, ty) of the 8x8 atlas, with a
    /// radius of half a cell. Corner i sits at angle (i - rotate) * 60 degrees. For tx 6, ty 0,
    /// rotate 0, the centre is (0.8125, 0.0625), corner 0 is (0.8125, 0.125) and corner 1 is
    /// (0.8666, 0.09375).
    /// </summary>
    void ApplyRoadTile(int tx, int ty, Vector2[] uvs, int ind, int count, int rotate = 0, bool inverse = false)
    {
        float xc = 8f;
        float yc = 8f;
        Vector2 main = new Vector2((tx + 0.5f) / xc, (ty + 0.5f) / yc);
        
        float sh = Mathf.PI / 3f;
        
        // Each step of rotate turns the tile by one 60-degree corner step. Negative values work
        // too, since only sin and cos of the angle are used.
        float a = -rotate * sh;
        xc *= 2f;
        yc *= 2f;

        // Inverse mirrors the tile by running the corners the other way round from the mirrored
        // start angle.
        if (inverse)
        {
            sh = -sh;
            a = -a;
        }

        for (int i = 0; i < count; i++)
        {
            float sx = Mathf.Sin(a);
            float sy = Mathf.Cos(a);
            a += sh;
            uvs[ind + i].x = main.x + sx / xc;
            uvs[ind + i].y = main.y + sy / yc;
        }
    }


    /// <summary>
    /// Counts the edge slots marked Road and picks a road tile and rotation for that pattern. Each
    /// case finds its first road slots, or for four or more the non-road slots, and switches on the
    /// gaps between them, so a given layout always gets the same tile shape.
    /// </summary>
    private void ApplyRoadTextureToHex(PointInfoSkirt hex, Vector2[] uvs4)
    {
        int count = 0;
        for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
        {
            if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
            {
                count++;
            }
        }

        switch (count)
        {
            // No road edges: a road tile stands alone with tile (6,0) unrotated, and any other
            // tile gets the plain detail layer.
            case 0:                
                if (IsRoad(hex.m_MyKey))
                {
                    ApplyRoadTile(6, 0, uvs4, hex.m_StartVertIndex, hex.m_PointsCount);
                }
                else
                {
                    ApplySolidTexture(uvs4, hex);
                }
                break;
            // One road edge at slot i uses tile (6,0) turned i - 1 steps.
            case 1:
                for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ApplyRoadTile(6, 0, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, i - 1);
                        break;
                    }
                }
                break;
            case 2:
                // The defaults 0 and 5 are used only when the search finds nothing. With exactly
                // two road slots both searches always succeed.
                int ind1 = 0;
                int ind2 = 5;
                for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ind1 = i;
                        break;
                    }
                }
                for (int i = ind1 + 1; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ind2 = i;
                        break;
                    }
                }
                // ind2 becomes the gap between the two road slots. Gap 1 or 5 means neighbouring
                // edges, 2 or 4 skip one edge, and 3 means opposite edges.
                ind2 -= ind1;
                switch (ind2)
                {
                    case 1:
                        ApplyRoadTile(7, 1, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind1 - 3);
                        break;
                    case 2:
                    case 4:
                        {
                            // UnityEngine.Random.Range with integer arguments excludes the
                            // maximum, so tx is 6, 5 or 4. Example: road slots 0 and 2 give gap 2
                            // and rotation -2.
                            int tx = 6 - UnityEngine.Random.Range(0, 3);
                            int ty = 1;
                            if (ind2 == 2) ApplyRoadTile(tx, ty, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind1 - 2);
                            else ApplyRoadTile(tx, ty, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind1 + 2);                            
                        }
                        break;
                    case 3:
                        {
                            // Range again yields 6, 5 or 4, and 6 is replaced by 7. Example: road
                            // slots 1 and 4 give gap 3, one of columns 7, 5 or 4 in row 0, and
                            // rotation 0.
                            int tx = 6 - UnityEngine.Random.Range(0, 3);
                            if (tx == 6)
                                tx = 7;
                            int ty = 0;
                            ApplyRoadTile(tx, ty, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind1 - 1);                            
                        }
                        break;
                    case 5:
                        ApplyRoadTile(7, 1, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind1 + 2);
                        break;
                    default:
                        break;
                }
                break;
            // Three road slots are told apart by the gap from the first to the second and from the
            // second to the third. The inline comments give each pattern relative to the first
            // slot; for example, slots 0, 2 and 4 give gaps 2 and 2 and tile (6,2) turned 2 steps.
            case 3:
                int ind12 = 0;
                int ind22 = 0;
                int ind3 = 5;
                for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ind12 = i;
                        break;
                    }
                }
                for (int i = ind12 + 1; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ind22 = i;
                        break;
                    }
                }
                for (int i = ind22 + 1; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] == HexConnectionType.Road)
                    {
                        ind3 = i;
                        break;
                    }
                }
                switch (ind22 - ind12)
                {
                    case 1: //0 1
                        switch (ind3 - ind22)
                        {
                            case 1://0 1 2
                                ApplyRoadTile(7, 2, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 3);
                                break;
                            case 2://0 1 3
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 3);
                                break;
                            case 3://0 1 4
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 - 1, true);                               
                                break;
                            case 4://0 1 5
                                ApplyRoadTile(7, 2, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 2);
                                break;
                            default:
                                break;
                        }
                        break;
                    case 2: //0 2
                        switch (ind3 - ind22)
                        {
                            case 1://0 2 3
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 1, true);
                                break;
                            case 2://0 2 4
                                ApplyRoadTile(6, 2, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind22);
                                break;
                            case 3://0 2 5
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 2);
                                break;
                            default:
                                break;
                        }
                        break;
                    case 3: //0 3
                        switch (ind3 - ind22)
                        {
                            case 1://0 3 4
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12);
                                break;
                            case 2://0 3 5
                                ApplyRoadTile(6, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 - 2, true);
                                break;
                            default:
                                break;
                        }
                        break;
                    case 4: //0 4 5
                        ApplyRoadTile(7, 2, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind12 + 1);
                        break;
                    default:
                        break;
                }                
                break;
            // With four road slots the two non-road slots are located instead. For example,
            // non-road slots 1 and 2 give gap 1 and tile (6,5) turned -1 step.
            case 4:
                int ind13 = 0;
                int ind23 = 5;
                for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] != HexConnectionType.Road)
                    {
                        ind13 = i;
                        break;
                    }                    
                }
                for (int i = ind13 + 1; i < hex.m_ConnectionTypes.Length; i++)
                {
                    if (hex.m_ConnectionTypes[i] != HexConnectionType.Road)
                    {
                        ind23 = i;
                        break;
                    }
                }
                switch (ind23 - ind13)
                {
                    case 1:
                        ApplyRoadTile(6, 5, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind13 - 2);                        
                        break;
                    case 2:
                        ApplyRoadTile(7, 4, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind13 - 2);                        
                        break;
                    case 3:
                        ApplyRoadTile(6, 4, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind13 - 1);
                        break;
                    case 4:
                        ApplyRoadTile(7, 4, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind13 + 2);
                        break;
                    case 5:
                        ApplyRoadTile(6, 5, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, ind13 + 3);
                        break;
                    default:
                        break;
                }
                break;
            // A five-corner tile with all five edges on roads takes the full-junction tile (7,3).
            // On a six-corner tile the single non-road slot i sets the rotation i + 1 for tile
            // (7,5).
            case 5:
                if (hex.m_ConnectionTypes.Length == 5)
                {
                    ApplyRoadTile(7, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount);
                }
                else
                {
                    for (int i = 0; i < hex.m_ConnectionTypes.Length; i++)
                    {
                        if (hex.m_ConnectionTypes[i] != HexConnectionType.Road)
                        {
                            ApplyRoadTile(7, 5, uvs4, hex.m_StartVertIndex, hex.m_PointsCount, i + 1);
                            break;
                        }
                    }
                }
                break;
            case 6:
                ApplyRoadTile(7, 3, uvs4, hex.m_StartVertIndex, hex.m_PointsCount);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For every neighbour that is a road, writes the state into both this tile's slot and the
    /// matching slot on the neighbour, then retiles the neighbour. Edges to non-road neighbours
    /// keep their previous state.
    /// </summary>
    private void ChangeMyNeighborsState(PointInfoSkirt sk, HexConnectionType state, Vector2[] uvs4)
    {
        for (int i = 0; i < sk.m_ConnectedHex.Length; i++)
        {
            if (m_Roads.ContainsKey(sk.m_ConnectedHex[i].m_MyKey))
            {
                sk.m_ConnectionTypes[i] = state;                
                var con = sk.m_ConnectedHex[i];
                for (int j = 0; j < con.m_ConnectedHex.Length; j++)
                {
                    if (con.m_ConnectedHex[j] == sk)
                    {
                        con.m_ConnectionTypes[j] = state;
                        break;
                    }
                }
                ApplyRoadTextureToHex(con, uvs4);
            }
        }
    }

    /// <summary>
    /// Shows a tile with another terrain type's base texture and the flat detail layer, and uploads
    /// uv, uv4 and vertices at once. m_GridType is not changed, so RemoveMaskFromHex can restore
    /// the tile's own type.
    /// </summary>
    public void ApplyNewMaskOnHexAsTexture(int key, GridType type)
    {
        PointInfoSkirt masked_hex = GetHexForKey(key) as PointInfoSkirt;
        if (masked_hex == null)
            return;

        ApplySolidTexture(m_CachedUVs4, masked_hex);
        ApplyTextureToHex(masked_hex, type, m_CachedUVs, m_CachedVertices, false);

        m_MyMesh.uv = m_CachedUVs;
        m_MyMesh.uv4 = m_CachedUVs4;
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Restores the tile's own base texture, recomputes uv2 as that texture moved to its alternate
    /// type's cell, and lays the detail layer with the given rotation.
    /// </summary>
    public void RemoveMaskFromHex(int key, byte rotation)
    {
        PointInfoSkirt masked_hex = GetHexForKey(key) as PointInfoSkirt;
        if (masked_hex == null)
            return;

        ApplyTextureToHex(masked_hex, masked_hex.m_GridType, m_CachedUVs, m_CachedVertices, false);
        Vector2 distanceBetweenTextures = GetDistanceInTexture(masked_hex.m_GridType, GetAdditionalType(masked_hex.m_GridType));
        int start = masked_hex.m_StartVertIndex;
        for (int i = start, count = start + masked_hex.m_PointsCount; i < count; i++)
        {
            m_CachedUVs2[i] = m_CachedUVs[i] + distanceBetweenTextures;
        }

        ApplySolidTexture(m_CachedUVs4, masked_hex, rotation);

        m_MyMesh.uv = m_CachedUVs;
        m_MyMesh.uv2 = m_CachedUVs2;
        m_MyMesh.uv4 = m_CachedUVs4;
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Paints a tile with three layers. uv2 and uv3 are the main uv moved from the tile's current
    /// type cell to the second and third types' cells, and uv4 takes atlas tile (tx, ty) turned
    /// rotation steps. With updateInstantly false, nothing reaches the mesh until UpdateAllMasks or
    /// another upload.
    /// </summary>
    public void ApplyNewMaskOnHex(PointInfo point, int tx, int ty, GridType secondTexture, GridType thirdTexture, byte rotation, bool updateInstantly)
    {
        PointInfoSkirt masked_hex = point as PointInfoSkirt;
        int mtx, mty;
        GetGridPositionOnTexture(masked_hex.m_GridType, out mtx, out mty);
        int stx, sty, ttx, tty;
        GetGridPositionOnTexture(secondTexture, out stx, out sty);
        GetGridPositionOnTexture(thirdTexture, out ttx, out tty);
        Vector2 distanceBetweenSecondTextures = new Vector2((stx - mtx) / (float)TexturesCountX, (sty - mty) / (float)TexturesCountY);
        Vector2 distanceBetweenThirdTextures = new Vector2((ttx - mtx) / (float)TexturesCountX, (tty - mty) / (float)TexturesCountY);
        int start = masked_hex.m_StartVertIndex;
        for (int i = start, count = start + masked_hex.m_PointsCount; i < count; i++)
        {
            m_CachedUVs2[i] = m_CachedUVs[i] + distanceBetweenSecondTextures;
            m_CachedUVs3[i] = m_CachedUVs[i] + distanceBetweenThirdTextures;
        }

        ApplyRoadTile(tx, ty, m_CachedUVs4, start, masked_hex.m_PointsCount, rotation);

        if (updateInstantly)            
        {
            m_MyMesh.uv2 = m_CachedUVs2;
            m_MyMesh.uv3 = m_CachedUVs3;
            m_MyMesh.uv4 = m_CachedUVs4;
        }
    }

    /// <summary>
    /// Uploads the three mask layers, so many ApplyNewMaskOnHex calls with updateInstantly false
    /// cost a single mesh update.
    /// </summary>
    public void UpdateAllMasks()
    {        
        m_MyMesh.uv2 = m_CachedUVs2;
        m_MyMesh.uv3 = m_CachedUVs3;
        m_MyMesh.uv4 = m_CachedUVs4;        
    }
    
    /// <summary>
    /// Toggles a road on a six-corner tile: it adds or removes the key, updates connection states
    /// on both sides of each road edge, retiles this tile and its road neighbours, and redoes the
    /// uv4 of the skirts between this tile and road neighbours. Passing uvs4 lets a caller batch
    /// edits, because the mesh is updated here only when uvs4 was null.
    /// </summary>
    public virtual void ChangeRoad(BasePointInfo info, Vector2[] uvs4 = null, bool runtime = true)
    {
        PointInfoSkirt sk = info as PointInfoSkirt;
		if (sk != null && sk.m_PointsCount == 6)
        {
            bool apply_uv4 = false;
            if (uvs4 == null)
            {
                uvs4 = m_CachedUVs4;
                apply_uv4 = true;
            }
            if (m_Roads.ContainsKey(sk.m_MyKey))
            {
                m_Roads.Remove(sk.m_MyKey);
                ChangeMyNeighborsState(sk, HexConnectionType.Open, uvs4);
            }
            else
            {
                RoadInfo ri = new RoadInfo();
                m_Roads.Add(sk.m_MyKey, ri);
                ChangeMyNeighborsState(sk, HexConnectionType.Road, uvs4);
            }

            ApplyRoadTextureToHex(sk,uvs4);

            // Corner i's group owns at most two of the skirts touching this tile. The edge slot
            // behind a skirt depends on whether this tile is the group's first, second or third
            // entry.
            for (int i = 0; i < sk.m_PointsCount; i++)
            {
                var changedHex = m_HexNeighbours[sk.m_PointsKeys[i]];
                if (changedHex.m_StartVertIndexLeft != 0)
                {
                    int ind = -1;
                    if (changedHex.m_List[0].m_Point == sk)
                    {
                        // As m_List[0], this tile's left skirt runs from corner i back to corner
                        // i-1, which is edge slot i-1, wrapping to the last slot for i = 0. As
                        // m_List[1], its edge runs from corner i to i+1, which is slot i.
                        ind = i == 0 ? sk.m_ConnectionTypes.Length - 1 : i - 1;
                    }
                    else if (changedHex.m_List[1].m_Point == sk)
                    {
                        ind = i;
                    }
                    if (ind >= 0)
                    {
                        // Only skirts toward road neighbours change. The road tile is applied when
                        // the edge is now Road; otherwise the default tile is applied when runtime
                        // is set.
                        if (IsRoad(sk.m_ConnectedHex[ind].m_MyKey))
                        {
                            ApplyConnectionTexture(uvs4, changedHex.m_StartVertIndexLeft, sk.m_ConnectionTypes[ind] == HexConnectionType.Road, runtime);
                        }                        
                    }
                }
                if (changedHex.m_StartVertIndexRight != 0)
                {
                    int ind = -1;
                    if (changedHex.m_List[0].m_Point == sk)
                    {
                        // The right skirt mirrors the left: as m_List[0], the edge runs from
                        // corner i to i+1 (slot i); as m_List[2], it runs to corner i-1 (slot
                        // i-1).
                        ind = i;
                    }
                    else if (changedHex.m_List[2].m_Point == sk)
                    {
                        ind = i == 0 ? sk.m_ConnectionTypes.Length - 1 : i - 1;
                    }
                    if (ind >= 0)
                    {
                        if (IsRoad(sk.m_ConnectedHex[ind].m_MyKey))
                        {
                            ApplyConnectionTexture(uvs4, changedHex.m_StartVertIndexRight, sk.m_ConnectionTypes[ind] == HexConnectionType.Road, runtime);
                        }                        
                    }
                }
            }

            if(apply_uv4)
                m_MyMesh.uv4 = uvs4;
        }
    }

    /// <summary>
    /// Follows a road chain from key, away from lastKey, appending every visited key but not key
    /// itself. The first step picks a branch. After that the walk goes on only while exactly one
    /// new road neighbour exists, so it stops at a dead end or a fork.
    /// </summary>
    protected void GetRoad(List<int> road, int key, int lastKey)
    {
        
        PointInfoSkirt sk = GetHexForKey(key) as PointInfoSkirt;
        int [] roads = new int[] { -1, -1 };
        int count = sk.m_ConnectedHex.Length;
		int roadCount = 0;
		// Collects at most two road neighbours other than the one the walk came from.
		for (int i = 0; i < count && roadCount < 2; i++)
        {
			int icKey = sk.m_ConnectedHex[i].m_MyKey;
            if (m_Roads.ContainsKey(icKey) && icKey != lastKey)
            {
                roads[roadCount] = icKey;
                roadCount++;
            }
        }
        if (roads[0] == -1)
            return;
        // Exactly one candidate, so the walk simply steps onto it.
        if (roads[1] == -1)
        {
            lastKey = key;
            key = roads[0];
            road.Add(key);
        }
        else
        {
            // With two candidates, the walk takes the second candidate if the first one touches
            // lastKey, and the first candidate otherwise.
            sk = GetHexForKey(roads[0]) as PointInfoSkirt;
            bool validRoad = false;
			for (int i = 0; i < sk.m_ConnectedHex.Length && !validRoad; i++)
			{
				int val = sk.m_ConnectedHex[i].m_MyKey;
                if (m_Roads.ContainsKey(val) && val == lastKey)
                    validRoad = true;
			}
            if (validRoad)
            {
                lastKey = key;
                key = roads[1];
                road.Add(key);
            }
            else
            {
                lastKey = key;
                key = roads[0];
                road.Add(key);
            }
        }
        bool doIt = true;
        while (doIt)
        {
            doIt = false;
            roads[0] = roads[1] = -1;
            sk = GetHexForKey(key) as PointInfoSkirt;
            roadCount = 0;
            for (int i = 0, dm = sk.m_ConnectedHex.Length; i < dm && roadCount < 2; i++)
			{
				int con = sk.m_ConnectedHex[i].m_MyKey;
				if (m_Roads.ContainsKey(con) && con != lastKey)
				{
                    roads[roadCount] = con;
				    doIt = true;
                    roadCount++;
                }
			}
			// Continuing needs exactly one onward road neighbour. Zero or two or more candidates
			// end the walk at the current tile.
			if (doIt && roads[1] == -1)
            {
                lastKey = key;
                key = roads[0];
                road.Add(key);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Recomputes a tile's centre as the average of its current corner vertices. With
    /// updateTriangles set, it also refreshes the centre of the corner group at one corner, or of
    /// every corner group when index is -1.
    /// </summary>
    void UpdateRealCenterPoint(PointInfoSkirt hex, bool updateTriangles = false, int index = -1)
    {
        hex.m_RealCenterPoint = Vector3.zero;
        for (int i = 0; i < hex.m_PointsCount; i++)
        {
            hex.m_RealCenterPoint += m_CachedVertices[hex.m_StartVertIndex + i];
        }
        hex.m_RealCenterPoint /= hex.m_PointsCount;
        if (updateTriangles)
        {
            if (index == -1)
            {
                for (int i = 0; i < hex.m_PointsCount; i++)
                {
                    UpdateTriangleAtIndex(hex, i);
                }
            }
            else
            {                
                UpdateTriangleAtIndex(hex, index);
            }
        }
    }

    void UpdateTriangleAtIndex(PointInfoSkirt hex, int index)
    {
        HexNeighbours nei = m_HexNeighbours[hex.m_PointsKeys[index]];
        UpdateTriangle(nei);
    }

    /// <summary>
    /// Sets the corner group's centre to the average of its tiles' current corner vertices and
    /// refreshes each of those tiles' centres. The call passes no triangle update, so the two
    /// methods never recurse into each other.
    /// </summary>
    void UpdateTriangle(HexNeighbours nei)
    {
        nei.m_RealCenterPoint = Vector3.zero;
        for (int i = 0; i < nei.m_List.Count; i++)
        {
            var n = nei.m_List[i];
            nei.m_RealCenterPoint += m_CachedVertices[n.m_Point.m_StartVertIndex + n.m_PointIndex];
            PointInfoSkirt mainPoint = n.m_Point;
            UpdateRealCenterPoint(mainPoint);
        }
        nei.m_RealCenterPoint /= nei.m_List.Count;
    }
   
    /// <summary>
    /// Raises each tile with a non-zero height to a jittered offset from its original corners.
    /// Heights of 0 are left untouched.
    /// </summary>
    public virtual void RandomizeHeigths()
    {
        float koef_height = 0.5f * m_Sphere_R;
        foreach (var item in m_Hexes)
        {
            PointInfoSkirt sk = item.Value as PointInfoSkirt;
            if (sk.m_HexHeight != 0)
            {
                // Random.value lies in [0,1], so the jitter (value - 0.25) * 0.7 lies in [-0.175,
                // 0.525]. Height 1 therefore gives between 0.825 and 1.525 times 0.5 * m_Sphere_R.
                float height = koef_height * (sk.m_HexHeight + (UnityEngine.Random.value - 0.25f) * 0.7f);
                for (int i = 0; i < sk.m_PointsCount; i++)
                {
                    int key = GetKeyForVector(sk.m_PointsAround[i]);
                    if (m_VerticesAtTheSamePoint.ContainsKey(key))
                    {
                        List<int> verts = m_VerticesAtTheSamePoint[key].m_Vertices;
                        // The new position is built from the stored corner, not from the current
                        // vertex, so repeated calls do not add up. The whole coincident group
                        // moves together.
                        Vector3 r = sk.m_PointsAround[i] + m_CachedVertices[verts[0]].normalized * height;
                        for (int j = 0; j < verts.Count; j++)
                        {
                            m_CachedVertices[verts[j]] = r;
                        }
                    }
                }
            }
        }
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Same as RandomizeHeigths without the jitter: every non-zero tile sits exactly 0.5 *
    /// m_Sphere_R * height above its stored corners.
    /// </summary>
    public virtual void NormalizeHeights()
    {
        float koef_height = 0.5f * m_Sphere_R;
        foreach (var item in m_Hexes)
        {
            PointInfoSkirt sk = item.Value as PointInfoSkirt;
            if (sk.m_HexHeight != 0)
            {                
                for (int i = 0; i < sk.m_PointsCount; i++)
                {
                    int key = GetKeyForVector(sk.m_PointsAround[i]);
                    if (m_VerticesAtTheSamePoint.ContainsKey(key))
                    {
                        List<int> verts = m_VerticesAtTheSamePoint[key].m_Vertices;
                        Vector3 r = sk.m_PointsAround[i] + m_CachedVertices[verts[0]].normalized * (koef_height * sk.m_HexHeight);
                        for (int j = 0; j < verts.Count; j++)
                        {
                            m_CachedVertices[verts[j]] = r;
                        }
                    }
                }
            }
        }
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Pushes each corner group outward along its radius by power, so a vertex at radius r ends at
    /// r + power. It returns the last radius computed, or 0 when no corner had a group.
    /// </summary>
    virtual protected float ChangeHexHeight(PointInfoSkirt sk, Vector3[] verts, float power)
    {
        float len = 0;
        for (int i = 0; i < sk.m_PointsCount; i++)
        {
            int key = GetKeyForVector(sk.m_PointsAround[i]);
            if (m_VerticesAtTheSamePoint.ContainsKey(key))
            {
                List<int> l = m_VerticesAtTheSamePoint[key].m_Vertices;
                Vector3 first = verts[l[0]];
                float initialLen = first.magnitude;
                len = initialLen + power;
                first = first * len / initialLen;
                for (int j = 0; j < l.Count; j++)
                {
                    verts[l[j]] = first;
                }
            }
        }
        return len;
    }

    /// <summary>
    /// Level 0 is Grass and every other level, negative ones included, is Dirt.
    /// </summary>
    public GridType GetGridTypeForHeight(int height)
    {
        return height == 0 ? GridType.Grass : GridType.Dirt;
    }

    protected void SaveNewHeight(PointInfoSkirt sk, int height)
    {
        sk.m_HexHeight = height;
    }

    /// <summary>
    /// Maps a height level to a radius on the unit-scale sphere: level 0 gives 1, and each level
    /// adds HexGridFlatModel.PushPower * m_Sphere_R. If that product were 0.01, level 2 would give
    /// 1.02.
    /// </summary>
    float GetScaleFromHeight(int height)
    { 
        return height * HexGridFlatModel.PushPower * m_Sphere_R + 1f;
    }

    /// <summary>
    /// Sets an absolute height level by putting every corner group of the tile at exactly the
    /// radius for that level. optimized skips the centre refresh and the neighbour normals. update
    /// pushes vertices, retexturing, reblending and normals to the mesh; without it only the cached
    /// arrays and stored height change.
    /// </summary>
    public void SetHeight(BasePointInfo info, int height, bool update = true, bool optimized = false)
    {
        PointInfoSkirt sk = info as PointInfoSkirt;
        if (sk != null)
        {
            SaveNewHeight(sk, height);
            float ns = GetScaleFromHeight(height);
            for (int i = 0; i < sk.m_PointsCount; i++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[i]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    List<int> vertList = m_VerticesAtTheSamePoint[key].m_Vertices;                                        
                    Vector3 first = m_CachedVertices[vertList[0]];                    
                    // The radius is set, not added, so the result depends only on the height and
                    // the vertex direction, never on earlier offsets.
                    first = ns * first.normalized;
                    for (int j = 0; j < vertList.Count; j++)
                    {
                        m_CachedVertices[vertList[j]] = first;
                    }
                }
            }            
            if (!optimized)
            {
                UpdateRealCenterPoint(sk, true);
            }
            if (update)
            {
                m_MyMesh.vertices = m_CachedVertices;
                ChangeGridType(sk, GetGridTypeForHeight(sk.m_HexHeight), update, true);
                // Neighbour normals are recomputed too, because their corners smooth across the
                // moved skirts. Without this, lighting would show a seam along the edited border.
                CalculateNormals(sk);
                if (!optimized)
                {
                    for (int i = 0; i < sk.m_PointsCount; i++)
                    {
                        CalculateNormals(sk.m_ConnectedHex[i]);
                    }
                }
                m_MyMesh.normals = m_CachedNormals;
            }
        }        
    }

    /// <summary>
    /// Moves the listed vertices from their current positions to the radius for newH over about
    /// AnimationTime seconds, easing with SunnyFunctions.GetSinScaleFromTime. The final frame also
    /// refreshes neighbour normals before the last upload.
    /// </summary>
    IEnumerator AnimateIncHeight(PointInfoSkirt sk, List<int> verts, int newH)
    {
        float newScale = GetScaleFromHeight(newH);        
        int count = verts.Count;
        List<Vector3> startPositions = new List<Vector3>(count);
        List<Vector3> finalPositions = new List<Vector3>(count);
        for (int i = 0; i < count; i++)
        {
            Vector3 start = m_CachedVertices[verts[i]];
            startPositions.Add(start);
            // Stores the full displacement to the target, so each frame computes start +
            // displacement * koeff rather than stepping from the previous frame.
            finalPositions.Add(start.normalized * newScale - start);
        }
        
        float t = 0f;
        bool bCircle = true;

        do
        {
            // t is clamped to 1 on the last step, which makes the final position exactly the
            // target radius whatever the frame time.
            t += Time.deltaTime / AnimationTime;
            if (t >= 1f)
            {
                bCircle = false;
                t = 1f;
            }
            float koeff = SunnyFunctions.GetSinScaleFromTime(t);
            for (int i = 0; i < count; i++)
            {
                m_CachedVertices[verts[i]] = startPositions[i] + finalPositions[i] * koeff;
            }
            CalculateNormals(sk);

            // Intermediate frames upload and wait for the end of the frame. The last step skips
            // this and goes straight to the final neighbour normal update below.
            if (bCircle)
            {
                m_MyMesh.normals = m_CachedNormals;
                m_MyMesh.vertices = m_CachedVertices;

                yield return PrefabManager.m_WaitForEndOfFrame;
            }            
        }
        while (bCircle);

        for (int i = 0; i < sk.m_PointsCount; i++)
        {
            CalculateNormals(sk.m_ConnectedHex[i]);
        }
        m_MyMesh.normals = m_CachedNormals;
        m_MyMesh.vertices = m_CachedVertices;        
    }

    /// <summary>
    /// Changes a tile's height by a relative amount with animation. The stored height, the picking
    /// centre and the textures update immediately, and the vertices follow over the next frames.
    /// </summary>
    public void ChangeHeightWithAnimation(BasePointInfo info, int height)
    {
        PointInfoSkirt sk = info as PointInfoSkirt;
        if (sk != null)
        {
            int h = sk.m_HexHeight;
            SaveNewHeight(sk, sk.m_HexHeight + height);
            List<int> allVerts = new List<int>();
            for (int i = 0; i < sk.m_PointsCount; i++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[i]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    allVerts.AddRange(m_VerticesAtTheSamePoint[key].m_Vertices);
                }
            }

            // Scales the picking centre by the ratio of the new and old radii, so GetClosestPoint
            // sees the new height before the animation ends. Going from level 0 to 1 multiplies it
            // by 1 + PushPower * m_Sphere_R.
            sk.m_RealCenterPoint *= GetScaleFromHeight(sk.m_HexHeight) / GetScaleFromHeight(h);
            ChangeGridType(sk, GetGridTypeForHeight(sk.m_HexHeight), true, true);

            StartCoroutine(AnimateIncHeight(sk, allVerts, sk.m_HexHeight));
        }
    }

    /// <summary>
    /// Scales the listed vertices radially around their starting positions each frame. The sign
    /// cycles through -1, 0 and 1, giving in, rest and out frames, and the swing grows from half
    /// the amplitude to the full amplitude over the duration. speed is not read.
    /// </summary>
    IEnumerator AnimateShaking(List<int> verts, float duration, float speed, float amplitude)
    {
        int count = verts.Count;
        List<Vector3> startPositions = new List<Vector3>(count);
        for (int i = 0; i < count; i++)
        {
            Vector3 start = m_CachedVertices[verts[i]];
            startPositions.Add(start);
        }

        float t = 0f;
        int sign = -1;
        while (t < duration)
        {
            t += Time.deltaTime;
            // Example: with amplitude 0.02 at t = duration / 2 and sign -1, the factor is 1 - 0.75
            // * 0.02 = 0.985.
            float koeff = 1 + (0.5f + t / duration/2) * amplitude * sign;
            for (int i = 0; i < count; i++)
            {                
                m_CachedVertices[verts[i]] = startPositions[i] * koeff;
            }
            sign++;
            if (sign >= 2)
                sign = -1;
            m_MyMesh.vertices = m_CachedVertices;
            yield return PrefabManager.m_WaitForEndOfFrame;
        }        
    }

    /// <summary>
    /// Splits the cells into two alternating sets, so neighbouring tiles shake out of step. The
    /// first set starts, the second starts two frames later, and this coroutine ends when the
    /// second finishes.
    /// </summary>
    public IEnumerator ShakeGround(List<PointInfoSkirt> cells, float duration, float speed, float amplitude)
    {
        List<int> verts1 = new List<int>();        
        List<int> verts2 = new List<int>();
        // Pairs of cells go to the two sets. With 5 cells the loop handles indices 0 to 3, and
        // index 4 goes to the second set below.
        for (int i = 0, sizeMinusOne = cells.Count / 2; i < sizeMinusOne; i++)
        {
            PointInfoSkirt sk = cells[i * 2];
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    verts1.AddRange(m_VerticesAtTheSamePoint[key].m_Vertices);
                }
            }
            sk = cells[i * 2 + 1];
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    verts2.AddRange(m_VerticesAtTheSamePoint[key].m_Vertices);
                }
            }
        }
        if (cells.Count % 2 != 0)
        {
            PointInfoSkirt sk = cells[cells.Count - 1];
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    verts2.AddRange(m_VerticesAtTheSamePoint[key].m_Vertices);
                }
            }
        }

        // The amplitude is divided by m_PlanetRadius because the vertices live in unit-sphere
        // space. An empty first set is not started at all.
        if(verts1.Count != 0)
            StartCoroutine(AnimateShaking(verts1, duration, speed, amplitude / m_PlanetRadius));
        yield return PrefabManager.m_WaitForEndOfFrame;
        yield return PrefabManager.m_WaitForEndOfFrame;
        yield return StartCoroutine(AnimateShaking(verts2, duration, speed, amplitude / m_PlanetRadius));
    }

    /// <summary>
    /// Animates several cells to one height level. Each step waits for the end of the frame first,
    /// so the first movement shows on the next frame. Normals are recomputed for every cell each
    /// step and once more at the end.
    /// </summary>
    IEnumerator AnimateIncHeight(List<int> verts, int newH, List<PointInfoSkirt> cells)
    {
        float newScale = GetScaleFromHeight(newH);
        int count = verts.Count;
        List<Vector3> startPositions = new List<Vector3>(count);
        List<Vector3> finalPositions = new List<Vector3>(count);
        for (int i = 0; i < count; i++)
        {
            Vector3 start = m_CachedVertices[verts[i]];
            startPositions.Add(start);
            finalPositions.Add(start.normalized * newScale - start);
        }

        float t = 0f;
        bool bCircle = true;

        while (bCircle)
        {
            yield return PrefabManager.m_WaitForEndOfFrame;
            t += Time.deltaTime / AnimationTime;
            if (t >= 1f)
            {
                bCircle = false;
                t = 1f;
            }
            float koeff = SunnyFunctions.GetSinScaleFromTime(t);
            for (int i = 0; i < count; i++)
            {
                m_CachedVertices[verts[i]] = startPositions[i] + finalPositions[i] * koeff;
            }            
            for (int i = 0; i < cells.Count; i++)
            {
                CalculateNormals(cells[i]);
            }

            if (bCircle)
            {
                m_MyMesh.normals = m_CachedNormals;
                m_MyMesh.vertices = m_CachedVertices;
            }
        }

        for (int i = 0; i < cells.Count; i++)
        {
            CalculateNormals(cells[i]);
        }
        m_MyMesh.normals = m_CachedNormals;
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Sets an absolute height level on many cells with animation. Textures are changed without
    /// uploading per cell (update2 false), then all four UV layers go to the mesh once before one
    /// coroutine moves every gathered vertex.
    /// </summary>
    public void ChangeHeightWithAnimation(List<PointInfoSkirt> cells, int height)
    {
        List<int> allVerts = new List<int>();
        for (int i = 0; i < cells.Count; i++)
        {
            PointInfoSkirt sk = cells[i];
            int h = sk.m_HexHeight;
            sk.m_HexHeight = height;
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    allVerts.AddRange(m_VerticesAtTheSamePoint[key].m_Vertices);
                }
            }            
            sk.m_RealCenterPoint *= GetScaleFromHeight(sk.m_HexHeight) / GetScaleFromHeight(h);
            ChangeGridType(sk, GetGridTypeForHeight(sk.m_HexHeight), true, false);
        }

        m_MyMesh.uv = m_CachedUVs;
        m_MyMesh.uv2 = m_CachedUVs2;
        m_MyMesh.uv3 = m_CachedUVs3;
        m_MyMesh.uv4 = m_CachedUVs4;

        StartCoroutine(AnimateIncHeight(allVerts, height, cells));        
    }

    /// <summary>
    /// Sets an absolute height level on many cells at once without animation. Each cell's vertices
    /// move before its normals are recomputed, so the normals match the new shape, and all arrays
    /// go to the mesh once at the end.
    /// </summary>
    public void ChangeHeight(List<PointInfoSkirt> cells, int height)
    {
        float newScale = GetScaleFromHeight(height);
        for (int i = 0; i < cells.Count; i++)
        {
            PointInfoSkirt sk = cells[i];
            int h = sk.m_HexHeight;
            sk.m_HexHeight = height;
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    List<int> verticesList = m_VerticesAtTheSamePoint[key].m_Vertices;                    
                    for (int v = 0; v < verticesList.Count; v++)
                    {
                        Vector3 start = m_CachedVertices[verticesList[v]];
                        m_CachedVertices[verticesList[v]] = start.normalized * newScale;
                    }
                }
            }
            sk.m_RealCenterPoint *= GetScaleFromHeight(sk.m_HexHeight) / GetScaleFromHeight(h);
            CalculateNormals(sk);
            ChangeGridType(sk, GetGridTypeForHeight(sk.m_HexHeight), true, false);
        }

        m_MyMesh.uv = m_CachedUVs;
        m_MyMesh.uv2 = m_CachedUVs2;
        m_MyMesh.uv3 = m_CachedUVs3;
        m_MyMesh.uv4 = m_CachedUVs4;
        m_MyMesh.normals = m_CachedNormals;
        m_MyMesh.vertices = m_CachedVertices;
    }

    /// <summary>
    /// Collapses every vertex of the given tiles to the origin, which makes their surfaces
    /// degenerate. apply false leaves the change in the cached array until a later upload.
    /// </summary>
    public void MakeZeroCells(List<PointInfoSkirt> cells, bool apply)
    {        
        for (int i = 0; i < cells.Count; i++)
        {
            PointInfoSkirt sk = cells[i];            
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    List<int> verts = m_VerticesAtTheSamePoint[key].m_Vertices;                    
                    for (int k = 0; k < verts.Count; k++)
                    {
                        m_CachedVertices[verts[k]] = Vector3.zero;
                    }                    
                }
            }
        }
        if (apply)
        {            
            m_MyMesh.vertices = m_CachedVertices;            
        }
    }

    /// <summary>
    /// Same as the list-of-tiles overload, with tiles looked up by key.
    /// </summary>
    public void MakeZeroCells(List<int> cells, bool apply)
    {
        for (int i = 0; i < cells.Count; i++)
        {
            PointInfoSkirt sk = GetHexForKey(cells[i]) as PointInfoSkirt;
            for (int j = 0; j < sk.m_PointsCount; j++)
            {
                int key = GetKeyForVector(sk.m_PointsAround[j]);
                if (m_VerticesAtTheSamePoint.ContainsKey(key))
                {
                    List<int> verts = m_VerticesAtTheSamePoint[key].m_Vertices;
                    for (int k = 0; k < verts.Count; k++)
                    {
                        m_CachedVertices[verts[k]] = Vector3.zero;
                    }
                }
            }
        }
        if (apply)
        {
            m_MyMesh.vertices = m_CachedVertices;
        }
    }

    /// <summary>
    /// Adds a relative number of levels through SetHeight.
    /// </summary>
    public void ApplyChanges(BasePointInfo info, int height, bool update = true, bool optimized = false)
    {
        PointInfoSkirt sk = info as PointInfoSkirt;
        if (sk != null)
        {
            SetHeight(sk, sk.m_HexHeight + height, update, optimized);
        }
    }

    /// <summary>
    /// Pushes a tile, a corner group or an edge outward by a raw amount scaled by m_Sphere_R. For a
    /// tile, it also counts the stored level one up for positive power and one down otherwise.
    /// </summary>
    public void ApplyChanges(BasePointInfo info, float power, bool update = true)
    {
        power *= m_Sphere_R;
        PointInfoSkirt sk = info as PointInfoSkirt;
        float len = 0;
        if (sk != null)
        {
            // The level moves by exactly one whatever the size of power, and zero power counts as
            // a step down.
            sk.m_HexHeight += power > 0 ? 1 : -1;
			len = ChangeHexHeight(sk, m_CachedVertices, power);
			UpdateRealCenterPoint (sk, true);
			if (update) 
			{
				m_MyMesh.vertices = m_CachedVertices;                
                // Level 1 and above shows as Dirt, anything lower as Grass, matching
                // GetGridTypeForHeight only for levels of 0 and above.
                ChangeGridType(sk, sk.m_HexHeight >= 1 ? GridType.Dirt : GridType.Grass, update, true);
            }
        }
        else
        {
            // For a corner group, each of its tiles' corners at that point moves outward by power,
            // then the group and tile centres are refreshed.
            HexNeighbours nei = info as HexNeighbours;
            if (nei != null)
            {
                for (int i = 0; i < nei.m_List.Count; i++)
                {
                    var n = nei.m_List[i];
                    int key = GetKeyForVector(n.m_Point.m_PointsAround[n.m_PointIndex]);
                    if (m_VerticesAtTheSamePoint.ContainsKey(key))
                    {
                        List<int> l = m_VerticesAtTheSamePoint[key].m_Vertices;
                        Vector3 first = m_CachedVertices[l[0]];
                        len = first.magnitude;
                        first = first * (len + power) / len;
                        for (int j = 0; j < l.Count; j++)
                        {
                            m_CachedVertices[l[j]] = first;
                        }
                    }
                }
                m_MyMesh.vertices = m_CachedVertices;
                UpdateTriangle(nei);
            }
            else
            {
                // An edge moves the corners of both of its groups, which raises the two corners at
                // either end of the shared edge.
                EdgeNeighbours en = info as EdgeNeighbours;
                if (en != null)
                {
                    nei = en.m_N1;
                    for (int i = 0; i < nei.m_List.Count; i++)
                    {
                        var n = nei.m_List[i];
                        int key = GetKeyForVector(n.m_Point.m_PointsAround[n.m_PointIndex]);
                        if (m_VerticesAtTheSamePoint.ContainsKey(key))
                        {
                            List<int> l = m_VerticesAtTheSamePoint[key].m_Vertices;
                            Vector3 first = m_CachedVertices[l[0]];
                            len = first.magnitude;
                            first = first * (len + power) / len;
                            for (int j = 0; j < l.Count; j++)
                            {
                                m_CachedVertices[l[j]] = first;
                            }
                        }
                    }
                    nei = en.m_N2;
                    for (int i = 0; i < nei.m_List.Count; i++)
                    {
                        var n = nei.m_List[i];
                        int key = GetKeyForVector(n.m_Point.m_PointsAround[n.m_PointIndex]);
                        if (m_VerticesAtTheSamePoint.ContainsKey(key))
                        {
                            List<int> l = m_VerticesAtTheSamePoint[key].m_Vertices;
                            Vector3 first = m_CachedVertices[l[0]];
                            len = first.magnitude;
                            first = first * (len + power) / len;
                            for (int j = 0; j < l.Count; j++)
                            {
                                m_CachedVertices[l[j]] = first;
                            }
                        }
                    }
                    m_MyMesh.vertices = m_CachedVertices;
                    UpdateTriangle(en.m_N1);
                    UpdateTriangle(en.m_N2);
                }
            }
        }
    }
	
	/// <summary>
	/// Copies the tile's current corner positions into the first m_PointsCount slots of verts, so
	/// verts must hold at least that many.
	/// </summary>
	public void SaveVerticesForHex(PointInfoSkirt point, Vector3 [] verts)
	{
		for (int i = 0; i < point.m_PointsCount; i++)
		{
            verts[i] = m_CachedVertices[point.m_StartVertIndex + i];
		}
	}

	/// <summary>
	/// Returns the local corner index (0 to count-1) nearest to p, plus that corner's position. On
	/// a tie the first corner wins because the test is strictly less.
	/// </summary>
	public int GetClosestVerticeIndex (PointInfoSkirt point, Vector3 p, out Vector3 closestPoint)
	{
		int ind = 0;
		float dist = float.MaxValue;
		for (int i = 0; i < point.m_PointsCount; i++) 
		{
            float newDist = (m_CachedVertices[point.m_StartVertIndex + i] - p).sqrMagnitude;
			if (newDist < dist) 
			{
				dist = newDist;
				ind = i;
			}
		}
        closestPoint = m_CachedVertices[point.m_StartVertIndex + ind];
        return ind;
	}

	/// <summary>
	/// Writes each of the group's corners twice, at i and i + 3, so a six-slot array holds the
	/// triangle repeated.
	/// </summary>
	public void SaveVerticesForHex (HexNeighbours nei, Vector3 [] verts)
	{
		for (int i = 0; i < nei.m_List.Count; i++)
		{
			var n = nei.m_List [i];
			verts [i + 3] = verts [i] = m_CachedVertices [n.m_Point.m_StartVertIndex + n.m_PointIndex];
		}
	}

	/// <summary>
	/// Collects the corners of both corner groups from the mesh's own vertex array, then
	/// bubble-sorts them around the centre of the two groups so they follow one rotational
	/// direction, using the same test as SortSmallTriangles.
	/// </summary>
	public void SaveVerticesForHex(EdgeNeighbours edge, Vector3[] verts)
	{
	    // Reads m_MyMesh.vertices rather than the cached array, so only changes already uploaded
	    // to the mesh are seen.
	    Vector3[] vertices = m_MyMesh.vertices;
		bool sorting = true;
		List<Vector3> vertsList = new List<Vector3>();
		for (int i = 0; i < edge.m_N1.m_List.Count; i++) 
		{
            vertsList.Add(vertices[edge.m_N1.m_List[i].m_Point.m_StartVertIndex + edge.m_N1.m_List[i].m_PointIndex]);
			vertsList.Add(vertices[edge.m_N2.m_List[i].m_Point.m_StartVertIndex + edge.m_N2.m_List[i].m_PointIndex]);
		}
		Vector3 nCenter = (edge.m_N1.m_RealCenterPoint + edge.m_N2.m_RealCenterPoint) / 2f;
		while (sorting) 
		{
			sorting = false;
			for (int i = 0; i < vertsList.Count - 1; i++) 
			{
				Vector3 pr = Vector3.Cross(vertsList [i] - nCenter, vertsList[i + 1] - nCenter);
				if (Vector3.Dot (pr, nCenter) < 0) 
				{
					sorting = true;
					Vector3 n = vertsList [i];
					vertsList [i] = vertsList [i + 1];
					vertsList [i + 1] = n;
				}
			}
			Vector3 prr = Vector3.Cross(vertsList [vertsList.Count - 1] - nCenter, vertsList[0] - nCenter);
			if (Vector3.Dot (prr, nCenter) < 0) 
			{
				sorting = true;
				Vector3 n = vertsList [0];
				vertsList [0] = vertsList [vertsList.Count - 1];
				vertsList [vertsList.Count - 1] = n;
			}
		}
		for (int i = 0; i < vertsList.Count; i++) 
		{
			verts [i] = vertsList [i];
		}
	}

	/// <summary>
	/// Fills the UVs of a left skirt quad in three layers. uv carries the first tile's texture
	/// across the gap, uv2 the second tile's, and the inverse flag from ApplyConnectionTexture
	/// swaps the two roles. uv3 takes a cliff texture when a suitable tile sits higher, and
	/// otherwise the second tile's third layer.
	/// </summary>
	protected void UpdateSkirtLeft(int ind, Vector2 [] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3 [] verts, HexNeighbours nei, bool inverse)
	{
		NeighbourInfo info1 = nei.m_List [0];
		int ind1 = info1.m_PointIndex - 1;
		if (ind1 < 0) 
		{
			ind1 += info1.m_Point.m_PointsCount;
		}
		NeighbourInfo info2 = nei.m_List [1];
		int ind2 = (info2.m_PointIndex + 1) % info2.m_Point.m_PointsCount;

		// dist1 is the gap crossed at the shared corner (vertex 0 to 1) and dist2 the gap at the
		// far corners (vertex 2 to 3). They scale the direction vectors, so the stretch follows
		// the real gap width.
		float dist1 = (verts [ind + 1] - verts [ind]).magnitude;
		float dist2 = (verts [ind + 3] - verts [ind + 2]).magnitude;
        
        Vector2[] uvsMain = uvs;
        if (inverse)
        {
            uvs = uvs2;
            uvs2 = uvsMain;
        }
        
        // Vertices 0 and 2 lie on the first tile and copy that tile's corner UVs. Vertices 1 and 3
        // extend them along the first tile's direction vectors, so the texture continues smoothly
        // into the skirt.
        uvs [ind] = uvsMain [info1.m_Point.m_StartVertIndex + info1.m_PointIndex];
		uvs [ind + 1] = uvs [ind]  + info1.m_Point.m_LeftNeighboursUV[info1.m_PointIndex] * dist1;
		uvs [ind + 2] = uvsMain [info1.m_Point.m_StartVertIndex + ind1];
		uvs [ind + 3] = uvs [ind + 2]  + info1.m_Point.m_RightNeighboursUV[ind1] * dist2;

        // The second tile's corners are vertices 1 and 3, so the extension runs the other way,
        // using its right vector at the shared corner and its left vector at the far corner.
        uvs2[ind + 1] = uvsMain[info2.m_Point.m_StartVertIndex + info2.m_PointIndex];
        uvs2[ind] = uvs2[ind + 1] + info2.m_Point.m_RightNeighboursUV[info2.m_PointIndex] * dist1;
        uvs2[ind + 3] = uvsMain[info2.m_Point.m_StartVertIndex + ind2];
        uvs2[ind + 2] = uvs2[ind + 3] + info2.m_Point.m_LeftNeighboursUV[ind2] * dist2;

        // On a height step with a suitable upper tile, uv3 copies that tile's extended layer moved
        // into the Mountain cell, which textures the wall as rock while keeping the same mapping.
        if (info1.m_Point.m_HexHeight != info2.m_Point.m_HexHeight)
        {
            if (info1.m_Point.m_HexHeight > info2.m_Point.m_HexHeight)
            {
                if (IsTopTextureGoodForDifferentHeights(info1.m_Point))
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(info1.m_Point.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 4; i < count; i++)
                    {
                        uvs3[i] = uvs[i] + distanceBetwenTextures;
                    }
                    return;
                }
            }
            else
            {
                if (IsTopTextureGoodForDifferentHeights(info2.m_Point))
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(info2.m_Point.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 4; i < count; i++)
                    {
                        uvs3[i] = uvs2[i] + distanceBetwenTextures;
                    }
                    return;
                }
            }
        }

        // With no cliff, uv3 extends the second tile's own third layer, read from its corner slots
        // in uvs3.
        uvs3[ind + 1] = uvs3[info2.m_Point.m_StartVertIndex + info2.m_PointIndex];
        uvs3[ind] = uvs3[ind + 1] + info2.m_Point.m_RightNeighboursUV[info2.m_PointIndex] * dist1;
        uvs3[ind + 3] = uvs3[info2.m_Point.m_StartVertIndex + ind2];
        uvs3[ind + 2] = uvs3[ind + 3] + info2.m_Point.m_LeftNeighboursUV[ind2] * dist2;
    }

    /// <summary>
    /// Mirror of UpdateSkirtLeft for the skirt toward m_List[2]. The first tile's far corner is the
    /// next corner and the second tile's is the previous one, so the left and right direction
    /// vectors trade places.
    /// </summary>
    protected void UpdateSkirtRight(int ind, Vector2 [] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3 [] verts, HexNeighbours nei, bool inverse)
	{
		NeighbourInfo info1 = nei.m_List [0];
		int ind1 = (info1.m_PointIndex + 1) % info1.m_Point.m_PointsCount;

		NeighbourInfo info2 = nei.m_List [2];
		int ind2 = info2.m_PointIndex - 1;
		if (ind2 < 0) 
		{
			ind2 = info2.m_Point.m_PointsCount - 1;
		}

		float dist1 = (verts [ind + 1] - verts [ind]).magnitude;
		float dist2 = (verts [ind + 3] - verts [ind + 2]).magnitude;

        Vector2 [] uvsMain = uvs;
        if (inverse)
        {
            uvs = uvs2;
            uvs2 = uvsMain;
        }

        uvs[ind] = uvsMain[info1.m_Point.m_StartVertIndex + info1.m_PointIndex];
        uvs[ind + 1] = uvs[ind] + info1.m_Point.m_RightNeighboursUV[info1.m_PointIndex] * dist1;
        uvs[ind + 2] = uvsMain[info1.m_Point.m_StartVertIndex + ind1];
        uvs[ind + 3] = uvs[ind + 2] + info1.m_Point.m_LeftNeighboursUV[ind1] * dist2;

        uvs2[ind + 1] = uvsMain[info2.m_Point.m_StartVertIndex + info2.m_PointIndex];
        uvs2[ind] = uvs2[ind + 1] + info2.m_Point.m_LeftNeighboursUV[info2.m_PointIndex] * dist1;
        uvs2[ind + 3] = uvsMain[info2.m_Point.m_StartVertIndex + ind2];
        uvs2[ind + 2] = uvs2[ind + 3] + info2.m_Point.m_RightNeighboursUV[ind2] * dist2;

        if (info1.m_Point.m_HexHeight != info2.m_Point.m_HexHeight)
        {
            if (info1.m_Point.m_HexHeight > info2.m_Point.m_HexHeight)
            {
                if (IsTopTextureGoodForDifferentHeights(info1.m_Point))
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(info1.m_Point.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 4; i < count; i++)
                    {
                        uvs3[i] = uvs[i] + distanceBetwenTextures;
                    }
                    return;
                }
            }
            else
            {
                if (IsTopTextureGoodForDifferentHeights(info2.m_Point))
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(info2.m_Point.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 4; i < count; i++)
                    {
                        uvs3[i] = uvs2[i] + distanceBetwenTextures;
                    }
                    return;
                }
            }
        }
        uvs3[ind + 1] = uvs3[info2.m_Point.m_StartVertIndex + info2.m_PointIndex];
        uvs3[ind] = uvs3[ind + 1] + info2.m_Point.m_LeftNeighboursUV[info2.m_PointIndex] * dist1;
        uvs3[ind + 3] = uvs3[info2.m_Point.m_StartVertIndex + ind2];
        uvs3[ind + 2] = uvs3[ind + 3] + info2.m_Point.m_RightNeighboursUV[ind2] * dist2;        
    }

    /// <summary>
    /// Fills the three layers of a corner triangle so each tile's texture spreads from its own
    /// corner across the triangle. The rotation from ApplyConnectionTriangle decides which array
    /// holds which tile. Source UVs always come from the main uv array. Groups with a count other
    /// than three are skipped.
    /// </summary>
    protected void UpdateSkirtTriangle(int ind, Vector2[] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3 [] verts, HexNeighbours nei, int rotation)
    {
        if (nei.m_List.Count != 3)
            return;
        NeighbourInfo n1 = nei.m_List[0];
        NeighbourInfo n2 = nei.m_List[1];
        NeighbourInfo n3 = nei.m_List[2];

        // dist1, dist2 and dist3 are the triangle's side lengths, between vertices 0-1, 0-2 and
        // 1-2, used to scale each tile's direction vectors toward the other two corners.
        float dist1 = (verts[ind + 1] - verts[ind]).magnitude;
        float dist2 = (verts[ind + 2] - verts[ind]).magnitude;
        float dist3 = (verts[ind + 2] - verts[ind + 1]).magnitude;

        Vector2[] backUVS = uvs;
        Vector2[] backUVS2 = uvs2;
        Vector2[] backUVS3 = uvs3;
                
        bool verticalTransition = false;
        // Rotation 1 routes the first tile's texture to the uv3 array, the second to uv and the
        // third to uv2. Rotation 2 routes them to uv2, uv3 and uv. verticalTransition records
        // whether the tile pair that the blend runs across steps down.
        switch (rotation)
        {
            case 0:
                verticalTransition = n2.m_Point.m_HexHeight > n3.m_Point.m_HexHeight;
                break;
            case 1:
                uvs = uvs3;
                uvs3 = uvs2;
                uvs2 = backUVS;
                verticalTransition = n3.m_Point.m_HexHeight > n1.m_Point.m_HexHeight;
                break;
            case 2:
                uvs = uvs2;
                uvs2 = uvs3;
                uvs3 = backUVS;
                verticalTransition = n2.m_Point.m_HexHeight < n3.m_Point.m_HexHeight;                
                break;
            default:
                break;
        }

        uvs[ind + 0 % 3] = backUVS[n1.m_Point.m_StartVertIndex + n1.m_PointIndex];
        uvs[ind + 1 % 3] = uvs[ind] + n1.m_Point.m_LeftNeighboursUV[n1.m_PointIndex] * dist1;
        uvs[ind + 2 % 3] = uvs[ind] + n1.m_Point.m_RightNeighboursUV[n1.m_PointIndex] * dist2;

        uvs2[ind + 1 % 3] = backUVS[n2.m_Point.m_StartVertIndex + n2.m_PointIndex];
        uvs2[ind + 0 % 3] = uvs2[ind + 1] + n2.m_Point.m_RightNeighboursUV[n2.m_PointIndex] * dist1;
        uvs2[ind + 2 % 3] = uvs2[ind + 1] + n2.m_Point.m_LeftNeighboursUV[n2.m_PointIndex] * dist3;

        uvs3[ind + 2 % 3] = backUVS[n3.m_Point.m_StartVertIndex + n3.m_PointIndex];
        uvs3[ind + 0 % 3] = uvs3[ind + 2] + n3.m_Point.m_LeftNeighboursUV[n3.m_PointIndex] * dist2;
        uvs3[ind + 1 % 3] = uvs3[ind + 2] + n3.m_Point.m_RightNeighboursUV[n3.m_PointIndex] * dist3;

        int grassCount = 0;
        int mountainCount = 0;

        if (IsTopTextureGoodForDifferentHeights(n1.m_Point))
            grassCount++;
        else if (IsMountainTexture(n1.m_Point))
            mountainCount++;

        if (IsTopTextureGoodForDifferentHeights(n2.m_Point))
            grassCount++;
        else if (IsMountainTexture(n2.m_Point))
            mountainCount++;

        if (IsTopTextureGoodForDifferentHeights(n3.m_Point))
            grassCount++;
        else if (IsMountainTexture(n3.m_Point))
            mountainCount++;

        // Blending changes only when the three tiles are not all at one height.
        if (n1.m_Point.m_HexHeight != n2.m_Point.m_HexHeight || n1.m_Point.m_HexHeight != n3.m_Point.m_HexHeight)
        {
            // With three suitable tiles, a vertical transition moves uv2 into the Mountain cell
            // and rebuilds uv3 from the main layer in the Mountain cell, so the step shows rock.
            // Otherwise uv2 and uv3 both become the third layer moved from Grass to Mountain.
            if (grassCount == 3)
            {
                if (verticalTransition)
                {
                    Vector2 distanceBetwenTexturesGrass = GetDistanceInTexture(n1.m_Point.m_GridType, GridType.Mountain);
                    Vector2 distanceBetwenTexturesMountain = GetDistanceInTexture(n2.m_Point.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 3; i < count; i++)
                    {
                        backUVS2[i] = backUVS2[i] + distanceBetwenTexturesMountain;
                        backUVS3[i] = backUVS[i] + distanceBetwenTexturesGrass;
                    }
                }
                else
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(GridType.Grass, GridType.Mountain);
                    for (int i = ind, count = ind + 3; i < count; i++)
                    {
                        backUVS2[i] = backUVS3[i] = backUVS3[i] + distanceBetwenTextures;
                    }
                }

                return;
            }
            else if (mountainCount == 1 && grassCount == 2)
            {
                // Rotates the local names to match the layer routing above, so n1 and n2 name the
                // tiles whose textures sit in the main and second arrays.
                switch (rotation)                
                {
                    case 1:
                        var n = n1;
                        n1 = n2;
                        n2 = n3;
                        n3 = n;
                        break;
                    case 2:
                        var n12 = n1;
                        n1 = n3;
                        n3 = n2;
                        n2 = n12;
                        break;
                    default:
                        break;
                }
                Vector2[] uvsToCopy = null;
                PointInfoSkirt morePointedHex = null;
                // If those two are both suitable and differ in height, uv2 becomes the higher
                // one's layer moved into the Mountain cell. Equal heights fall through to the
                // default blend below.
                if (IsTopTextureGoodForDifferentHeights(n1.m_Point) && IsTopTextureGoodForDifferentHeights(n2.m_Point))
                {
                    if (n1.m_Point.m_HexHeight > n2.m_Point.m_HexHeight)
                    {
                        uvsToCopy = backUVS;
                        morePointedHex = n1.m_Point;
                    }
                    else if(n1.m_Point.m_HexHeight < n2.m_Point.m_HexHeight)
                    {
                        uvsToCopy = backUVS2;
                        morePointedHex = n2.m_Point;
                    }
                }

                if (uvsToCopy != null)
                {
                    Vector2 distanceBetwenTextures = GetDistanceInTexture(morePointedHex.m_GridType, GridType.Mountain);
                    for (int i = ind, count = ind + 3; i < count; i++)
                    {
                        backUVS2[i] = uvsToCopy[i] + distanceBetwenTextures;
                    }
                    return;
                }
            }
        }

        // Default for one mountain and two suitable tiles: moves uv3 and uv2 into the Mountain
        // cell from the types of the current n3 and n2, which after the rotation above depend on
        // the rotation.
        if (mountainCount == 1 && grassCount == 2)
        {
            Vector2 distanceBetwenTexturesNx = GetDistanceInTexture(n2.m_Point.m_GridType, GridType.Mountain);
            Vector2 distanceBetwenTexturesPr = GetDistanceInTexture(n3.m_Point.m_GridType, GridType.Mountain);
            for (int i = ind, count = ind + 3; i < count; i++)
            {
                backUVS3[i] = backUVS3[i] + distanceBetwenTexturesPr;
                backUVS2[i] = backUVS2[i] + distanceBetwenTexturesNx;
            }            
        }        
    }

    /// <summary>
    /// Returns the outward radial direction at a position, since the mesh is centred on the origin.
    /// </summary>
    public virtual Vector3 GetVectorUp(Vector3 pos)
    {      
        return pos.normalized;
    }   

    /// <summary>
    /// Writes three outputs: a binary file with the mesh, the tile and corner-group layout, the
    /// road, cell, tree and path lists; a JSON file with the version and per-cell codes; and a
    /// separate landscape JSON. Readers must use the same field order, because the binary format
    /// has no tags.
    /// </summary>
    virtual public void SaveToFile()
    {        
        JSONClass save = new JSONClass();
        save["__context"].AsInt = 0;
        save["Version"].AsInt = m_Version;
        
        FileStream fs = File.Open(Application.dataPath + "/Resources/PlanetTest2.txt", FileMode.Create);
        BinaryWriter bw = new BinaryWriter(fs);

        Vector3[] verts = m_MyMesh.vertices;
        Vector3[] normals = m_MyMesh.normals;
        int[] indices = m_MyMesh.triangles;

        // The binary layout starts with the NewPlanet marker, then the vertex count and six floats
        // per vertex (position, then normal), then the index count and the indices.
        bw.Write(NewPlanet);
        bw.Write(verts.Length);
        for (int i = 0, count = verts.Length; i < count; i++)
        {
            bw.Write(verts[i].x);
            bw.Write(verts[i].y);
            bw.Write(verts[i].z);

            bw.Write(normals[i].x);
            bw.Write(normals[i].y);
            bw.Write(normals[i].z);
        }
        bw.Write(indices.Length);
        for (int i = 0, count = indices.Length; i < count; i++)
        {
            bw.Write(indices[i]);
        }

        // Each tile record is key, first vertex index and terrain type as one byte. Each
        // corner-group record is key and the triangle, left-skirt and right-skirt start indices.
        bw.Write(m_Hexes.Count);
        foreach (var hex in m_Hexes)
        {
            PointInfoSkirt p = (PointInfoSkirt)hex.Value;
            bw.Write(hex.Key);
            bw.Write(p.m_StartVertIndex);
            bw.Write((byte)p.m_GridType);
        }

        bw.Write(m_HexNeighbours.Count);
        foreach (var hex in m_HexNeighbours)
        {
            bw.Write(hex.Key);
            bw.Write(hex.Value.m_StartVertIndex);
            bw.Write(hex.Value.m_StartVertIndexLeft);
            bw.Write(hex.Value.m_StartVertIndexRight);            
        }

        // Then m_MainHouse and m_MainMine, followed by length-prefixed lists of road keys,
        // available cells and tree cells, and finally every path as a count followed by its keys.
        bw.Write(m_MainHouse);
        bw.Write(m_MainMine);        
        bw.Write(m_Roads.Count);
        foreach (var road in m_Roads)
        {
            bw.Write(road.Key);
        }

        bw.Write(m_AvailableCells.Count);
        for (int i = 0, count = m_AvailableCells.Count; i < count; i++)
        {
            bw.Write(m_AvailableCells[i]);
        }

        bw.Write(m_CellsWithTrees.Count);
        for (int i = 0, count = m_CellsWithTrees.Count; i < count; i++)
        {
            bw.Write(m_CellsWithTrees[i]);
        }

        bw.Write(m_AllPaths.Count);
        foreach (var path in m_AllPaths)
        {
            bw.Write(path.m_Path.Count);
            foreach (var node in path.m_Path)
            {
                bw.Write(node);
            }
        }

        JSONClass saveLandscape = new JSONClass();        
        saveLandscape["Depth"].AsInt = m_Depth;
        JSONArray cells = new JSONArray();
        saveLandscape["Cells"] = cells;
        int count2 = 0;
        // Cells are written in the order of GetSortedKeys, so the JSON array's position i stands
        // for the i-th sorted key.
        var sorting = this.GetSortedKeys();        
        for (int i = 0; i < sorting.Count; i++)
        {
            PointInfoSkirt sk = GetHexForKey(sorting[i]) as PointInfoSkirt;
            // Tree cells get a number that cycles 1 to 20 in the order they are met, and other
            // cells get 0. The number is packed with height, road flag, terrain type and
            // availability by HexGridEditable.GetCodeForInfo.
            cells[i].AsInt = HexGridEditable.GetCodeForInfo(m_CellsWithTrees.Contains( sorting[i]) ? (count2++ % 20 + 1) : 0, sk.m_HexHeight, IsRoad(sorting[i]), sk.m_GridType, IsHexAvailable(sk));
        }
        // The same array object is stored under both JSON roots, so both files list identical cell
        // codes.
        save["landscape"] = cells;
        
        bw.Close();
        fs.Close();

        StreamWriter file = new StreamWriter(Application.dataPath + "/Resources/PlanetNew.json");
        file.WriteLine(save.ToString());
        file.Close();

        string landscapeJson = saveLandscape.ToString();
        file = new StreamWriter(Application.dataPath + "/Resources/Landscape.txt");
        file.WriteLine(landscapeJson);
        file.Close();

        Debug.LogWarning("landscapeJson size = " + landscapeJson.Length + " ? " + landscapeJson);
    }

    protected bool CanChangeMountainAndGrass(PointInfoSkirt sk)
    {
        return false;
    }
    
    /// <summary>
    /// Builds the whole mesh in three passes that append to one vertex run: every tile's corners
    /// and fan triangles, then one triangle per corner group, then one quad per shared edge. At the
    /// end it keeps the arrays as the m_Cached copies and uploads them with computed normals.
    /// </summary>
    virtual protected void CreateMeshes()
    {        
        // Array sizes derive from the tile count less PrefabManager.HexCount12; the number of
        // skirt quads actually built decides how much of each array is filled.
        int countV = (m_Hexes.Count - PrefabManager.HexCount12) * 6 + 60 + ((m_Hexes.Count - PrefabManager.HexCount12) * 6 + 60) * 9 / 3;
        int countI = (m_Hexes.Count - PrefabManager.HexCount12) * (3 + 3) * 2 + PrefabManager.HexCount12 * 3 * 3 + ((m_Hexes.Count - PrefabManager.HexCount12) * 6 + 60) * (3 * 4) / 3;

        Vector3[] verts = new Vector3[countV];
        int[] indices = new int[countI];
        Vector3[] normals = new Vector3[countV];
        Vector2[] uvs = new Vector2[countV];
        Vector2[] uvs2 = new Vector2[countV];
        Vector2[] uvs3 = new Vector2[countV];
        Vector2[] uvs4 = new Vector2[countV];

        int startVertIndex = 0;        
        int polygonIndex = 0;

        foreach (var hex in m_Hexes)
        {
            var hexPoints = hex.Value.m_PointsAround;

            int countHex = hexPoints.Count;
            PointInfoSkirt main_hex = (PointInfoSkirt)hex.Value;
            
            main_hex.m_StartVertIndex = startVertIndex;

            for (int i = 0; i < countHex; i++)
			{               
                AddVertex(verts, startVertIndex + i, hexPoints[i]);
			}
            
            // Fan triangles (1,3,0), (2,3,1) and (3,4,0) cover five corners, and (4,5,0) closes a
            // six-corner tile.
            AddPolygon(indices, ref polygonIndex, startVertIndex + 1, startVertIndex + 3, startVertIndex);
            AddPolygon(indices, ref polygonIndex, startVertIndex + 2, startVertIndex + 3, startVertIndex + 1);            
            AddPolygon(indices, ref polygonIndex, startVertIndex + 3, startVertIndex + 4, startVertIndex);
            if (countHex == 6)
                AddPolygon(indices, ref polygonIndex, startVertIndex + 4, startVertIndex + 5, startVertIndex);

            // Every tile starts as Grass. uv2 gets its alternate type and uv3 gets Sand, which
            // gives the three base layers the per-type offsets that later mask and blend code
            // relies on.
            GridType g1 = GridType.Grass;
            
            main_hex.m_GridType = g1;
            ApplyTextureToHex(main_hex, g1, uvs, verts, true);
            if (CanChangeMountainAndGrass(main_hex))
            {
                ApplyTextureToHex(main_hex, GetAdditionalInverseType(g1), uvs2, verts, true);
            }
            else
            {
                ApplyTextureToHex(main_hex, GetAdditionalType(g1), uvs2, verts, true);
            }

            ApplyTextureToHex(main_hex, GridType.Sand, uvs3, verts, false);

            ApplySolidTexture(uvs4, main_hex);

            startVertIndex += hexPoints.Count;
		}

        // Corner triangles come after all tile vertices, which is why skirt and triangle start
        // indices are never 0 while tiles exist. Each vertex is added in the sorted m_List order.
        foreach (var nei in m_HexNeighbours)
        {
            HexNeighbours triPoints = nei.Value;
            triPoints.m_StartVertIndex = startVertIndex;

            for (int i = 0, count = triPoints.m_List.Count; i < count; i++)
            {
                var n = triPoints.m_List[i];
                AddVertex(verts, startVertIndex + i, n.m_Point.m_PointsAround[n.m_PointIndex]);
                AddOneIndex(indices, ref polygonIndex, startVertIndex + i);
            }

            UpdateSkirtTriangle(startVertIndex, uvs, uvs2, uvs3, verts, triPoints,
                ApplyConnectionTriangle(uvs4, startVertIndex, triPoints.m_List[0].m_Point, triPoints.m_List[1].m_Point, triPoints.m_List[2].m_Point));

            startVertIndex += triPoints.m_List.Count;
        }

        // For each of its two edges, a group records the neighbouring group's key and builds the
        // skirt only if that neighbour has not already recorded this group. Whichever end is met
        // first builds the quad, and the other end leaves its start index at 0.
        foreach (var nei in m_HexNeighbours)
        {
            HexNeighbours oneHex = nei.Value;
            NeighbourInfo first = oneHex.m_List[0];

            int ind1 = first.m_PointIndex - 1;
            if (ind1 < 0)
                ind1 += first.m_Point.m_PointsCount;
            oneHex.m_ConnectedPoints.Add(first.m_Point.m_PointsKeys[ind1]);
            if (!m_HexNeighbours[first.m_Point.m_PointsKeys[ind1]].m_ConnectedPoints.Contains(nei.Key))
            {
                NeighbourInfo second = oneHex.m_List[1];
                int ind2 = (second.m_PointIndex + 1) % second.m_Point.m_PointsCount;

                oneHex.m_StartVertIndexLeft = startVertIndex;
                AddVertex(verts, startVertIndex, first.m_Point.m_PointsAround[first.m_PointIndex]);
                AddVertex(verts, startVertIndex + 1, second.m_Point.m_PointsAround[second.m_PointIndex]);
                AddVertex(verts, startVertIndex + 2, first.m_Point.m_PointsAround[ind1]);
                AddVertex(verts, startVertIndex + 3, second.m_Point.m_PointsAround[ind2]);

                // The left quad is two triangles over vertices 0 and 2 on the first tile and 1 and
                // 3 on the second tile.
                AddPolygon(indices, ref polygonIndex, startVertIndex + 2, startVertIndex + 1, startVertIndex);
                AddPolygon(indices, ref polygonIndex, startVertIndex + 2, startVertIndex + 3, startVertIndex + 1);

                UpdateSkirtLeft(startVertIndex, uvs, uvs2, uvs3, verts, oneHex, ApplyConnectionTexture(uvs4, startVertIndex, first.m_Point, second.m_Point));

                startVertIndex += 4;

                // Both tiles learn of each other in matching slots: the first tile's edge slot
                // ind1 and the second tile's slot at its own corner index name the same edge. All
                // edges start Open.
                first.m_Point.m_ConnectedHex[ind1] = second.m_Point;
                first.m_Point.m_ConnectionTypes[ind1] = HexConnectionType.Open;
                second.m_Point.m_ConnectedHex[second.m_PointIndex] = first.m_Point;
                second.m_Point.m_ConnectionTypes[second.m_PointIndex] = HexConnectionType.Open;
            }

            ind1 = (first.m_PointIndex + 1) % first.m_Point.m_PointsCount;
            oneHex.m_ConnectedPoints.Add(first.m_Point.m_PointsKeys[ind1]);
            if (!m_HexNeighbours[first.m_Point.m_PointsKeys[ind1]].m_ConnectedPoints.Contains(nei.Key))
            {                
                NeighbourInfo second = oneHex.m_List[2];
                int ind2 = second.m_PointIndex - 1;
                if (ind2 < 0)
                    ind2 = second.m_Point.m_PointsCount - 1;

                oneHex.m_StartVertIndexRight = startVertIndex;
                AddVertex(verts, startVertIndex, first.m_Point.m_PointsAround[first.m_PointIndex]);
                AddVertex(verts, startVertIndex + 1, second.m_Point.m_PointsAround[second.m_PointIndex]);
                AddVertex(verts, startVertIndex + 2, first.m_Point.m_PointsAround[ind1]);
                AddVertex(verts, startVertIndex + 3, second.m_Point.m_PointsAround[ind2]);

                // The right quad uses the opposite winding from the left one, because its far
                // corners lie on the other side of the shared corner.
                AddPolygon(indices, ref polygonIndex, startVertIndex, startVertIndex + 1, startVertIndex + 2);
                AddPolygon(indices, ref polygonIndex, startVertIndex + 1, startVertIndex + 3, startVertIndex + 2);
                
                UpdateSkirtRight(startVertIndex, uvs, uvs2, uvs3, verts, oneHex, ApplyConnectionTexture(uvs4, startVertIndex, first.m_Point, second.m_Point));

                startVertIndex += 4;

                first.m_Point.m_ConnectedHex[first.m_PointIndex] = second.m_Point;
                first.m_Point.m_ConnectionTypes[first.m_PointIndex] = HexConnectionType.Open;
                second.m_Point.m_ConnectedHex[ind2] = first.m_Point;
                second.m_Point.m_ConnectionTypes[ind2] = HexConnectionType.Open;
            }
        }

        // From here on every edit method writes into these cached arrays and then copies them to
        // m_MyMesh.
        m_CachedUVs = uvs;
        m_CachedUVs2 = uvs2;
        m_CachedUVs3 = uvs3;
        m_CachedUVs4 = uvs4;
        m_CachedVertices = verts;
        m_CachedNormals = normals;
        m_CachedIndices = indices;
        
        // Reading mf.mesh gives this object its own mesh instance, and later edits write to that
        // instance.
        var mf = GetComponent<MeshFilter>();        
        var m = mf.mesh;
       
        m_MyMesh = m;
        
        ApplyMeshData(indices, normals);
    }

    public void ApplyMeshForServer()
    {
        ApplyMeshData(null, null);
    }
	
    /// <summary>
    /// Uploads vertices and all four UV layers but not normals or triangles.
    /// </summary>
    protected void ApplyVertexData()
    {
        m_MyMesh.vertices = m_CachedVertices;
        m_MyMesh.uv = m_CachedUVs;
        m_MyMesh.uv2 = m_CachedUVs2;
        m_MyMesh.uv3 = m_CachedUVs3;
        m_MyMesh.uv4 = m_CachedUVs4;
    }
	
	/// <summary>
	/// Recomputes smooth normals for the whole mesh from the cached arrays and uploads them.
	/// </summary>
	public void RecalculateNormals()
	{        
		CalculateAllNormals (m_CachedVertices, m_CachedNormals, m_CachedIndices);
		m_MyMesh.normals = m_CachedNormals;
	}
		
    /// <summary>
    /// Normals are computed before the upload, so the mesh receives vertices, UVs, triangles and
    /// normals that all match.
    /// </summary>
    virtual protected void ApplyMeshData(int [] inds, Vector3 [] normals)
    {
		CalculateAllNormals (m_CachedVertices, normals, inds);

        ApplyVertexData();

        m_MyMesh.triangles = inds;
        m_MyMesh.normals = normals;
    }

    /// <summary>
    /// Fast per-tile normal update. For each corner group it adds the face normal of just the first
    /// triangle of every vertex in the group, normalizes the sum and gives it to the whole group. A
    /// corner with no group only logs a warning.
    /// </summary>
    protected void CalculateNormals(PointInfoSkirt sk)
    {
        for (int i = 0; i < sk.m_PointsCount; i++)
        {
            int key = GetKeyForVector(sk.m_PointsAround[i]);
            if (m_VerticesAtTheSamePoint.ContainsKey(key))
            {
                List<int> l = m_VerticesAtTheSamePoint[key].m_Vertices;
                Vector3 normal = Vector3.zero;
                for (int j = 0; j < l.Count; j++)
                {
                    List<int> polys = m_VerticesInfo[l[j]].m_Polygons;
                    // polys[0] is the first triangle recorded for that vertex by AddOneIndex, and
                    // it is multiplied by three to reach its first index.
                    int polyIndex = polys[0] * 3;
                    int ind1 = m_CachedIndices[polyIndex];
                    int ind2 = m_CachedIndices[polyIndex + 1];
                    int ind3 = m_CachedIndices[polyIndex + 2];
                    Vector3 v0 = m_CachedVertices[ind1];
                    Vector3 v1 = m_CachedVertices[ind2] - v0;
                    Vector3 v2 = m_CachedVertices[ind3] - v0;
                    normal += Vector3.Cross(v1, v2).normalized;
                }
                normal.Normalize();
                for (int j = 0; j < l.Count; j++)
                {
                    m_CachedNormals[l[j]] = normal;
                }
            }
            else
            {
                Debug.LogWarning("No same keys " + key + " <> " + i);
            }
        }
    }

    /// <summary>
    /// Full smooth-normal pass. It computes every face normal, then for each coincident vertex
    /// group sums the normals of all triangles touching any of its vertices. Tile tops, corner
    /// triangles and skirts at one point therefore share a single normal, which hides seams in the
    /// lighting.
    /// </summary>
    protected void CalculateAllNormals(Vector3 [] verts, Vector3 [] normals, int [] inds)
    {        
        m_PolygonInfo.Clear();

        for (int i = 0, count = inds.Length / 3; i < count; i++)
        {
            int key = i * 3;
            PolygonInfo pInfo = new PolygonInfo();
            Vector3 v1 = verts[inds[key + 1]] - verts[inds[key]];
            Vector3 v2 = verts[inds[key + 2]] - verts[inds[key]];
            pInfo.m_Normal = Vector3.Cross(v1, v2).normalized;
            m_PolygonInfo.Add(i, pInfo);
        }

        // A group's normal is the normalized sum, so each triangle counts equally whatever its
        // size.
        foreach (var item in m_VerticesAtTheSamePoint)
        {        
            Vector3 n = Vector3.zero;
            for (int i = 0; i < item.Value.m_Vertices.Count; i++)
            {
                int ivert = item.Value.m_Vertices[i];
                for (int j = 0, count = m_VerticesInfo[ivert].m_Polygons.Count; j < count; j++)
                {
                    n += m_PolygonInfo[m_VerticesInfo[ivert].m_Polygons[j]].m_Normal;
                }
            }
            n.Normalize();

            for (int j = 0, count = item.Value.m_Vertices.Count; j < count; j++)
            {
                normals[item.Value.m_Vertices[j]] = n;
            }
        }
    }

	/// <summary>
	/// Breadth-first search over road tiles, starting from endPoint. When start[0] is reached, it
	/// follows the predecessors from start's last entry, appending keys up to and including
	/// endPoint. For the road chain S-A-E, start [S] becomes [S, A, E]. If start[0] cannot be
	/// reached, start is left unchanged.
	/// </summary>
	protected void FindPathBetweenPoints(ref List<int> start, int endPoint)
	{
		Dictionary<int, int> dictPrevPoint = new Dictionary<int, int>();

		List<int> current = new List<int>();
		List<int> next = new List<int>();

		// endPoint maps to itself and every other visited key maps to the tile it was reached
		// from, one step closer to endPoint.
		dictPrevPoint.Add(endPoint, endPoint);
		current.Add(endPoint);

		while (current.Count != 0)
		{		
			foreach (int i in current)
            {                
                PointInfoSkirt icPoint = GetHexForKey(i) as PointInfoSkirt;
				foreach (var conect in icPoint.m_ConnectedHex)
				{
					// Only road tiles enter the search, and each only once, so a tile that is not
					// a road is never found unless it is endPoint itself.
					if (!dictPrevPoint.ContainsKey(conect.m_MyKey) &&
						!next.Contains(conect.m_MyKey) &&
						IsRoad(conect.m_MyKey))
					{
						next.Add(conect.m_MyKey);
						dictPrevPoint.Add(conect.m_MyKey, i);
					}
				}				
			}
            // The check runs after each full layer, so the first layer that reaches start[0] gives
            // a shortest route.
            if (dictPrevPoint.ContainsKey(start[0])) //start found
            {
                while (true)
                {                    
                    int val = dictPrevPoint[start[start.Count - 1]];
                    start.Add(val);
                    if (val == endPoint) //met end
                        break;
                }                
				break;
            }
            else
            {
                // The lists swap so the new layer becomes current, and the old current list is
                // cleared and reused for the next layer.
                var ch = next;
                next = current;
                current = ch;
                next.Clear();
            }
        }
    }	

    /// <summary>
    /// The order is required: shared corners are grouped while they still coincide, then shrunk,
    /// then sorted for winding, and only then turned into mesh data that depends on all three.
    /// </summary>
    override protected void CreateHexes()
    {        
        FindNeighbours();

        CreateSmallHexes();

        SortSmallTriangles();

		CreateMeshes();
    }
}
