/*
 * Builds a flat hexagonal grid in the XZ plane with a single mesh for it, and can save that grid
 * to a binary scene or load it back. HexGridFlat lays out staggered rows of six-cornered hexes,
 * orders the junctions where hex corners meet, and fills one vertex and index buffer in a fixed
 * order: hex faces, then three-hex junction triangles, then two-triangle quads along shared edges.
 * Each hex and junction records where its vertices start in that buffer. SaveToFile writes that
 * state as length-prefixed sections. In HexGridFlatModel, CreateFlatHexes opens the file and reads
 * the zone, and CreateMeshes then reads the remaining sections in the same order from the
 * still-open reader before closing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using Game.Utils;

/// <summary>
/// Flat version of the skirted hex grid: the up vector is constant, and the hexes come from a
/// rectangular layout rather than a sphere.
/// </summary>
public class HexGridFlat : HexGridSphereWithSkirts
{
    protected const float HexSide = 0.1f;
    /// <summary>
    /// Rows sit 1.5 × HexSide apart along forward. Columns sit VerticalDistance apart along right,
    /// which is about √3 × HexSide, so hexes whose corners point along forward meet edge to edge
    /// within a row.
    /// </summary>
    protected const float HorizontalDistance = HexSide * 1.5f;
    protected const float VerticalDistance = 0.1732f;

    /// <summary>
    /// Half-extents of the layout. Rows run from -VertSize to VertSize and columns from -HorSize to
    /// HorSize, so the defaults give 13 × 31 = 403 hexes.
    /// </summary>
    public int HorSize = 15;
    public int VertSize = 6;

    /// <summary>
    /// Runs as the prefab manager's callback. The hex infos must exist before CreateHexes runs, and
    /// SendReadyRequest comes last so readiness is signalled only after the grid is built.
    /// </summary>
    void WaitForAssets()
    {
	m_Hexes5Count = 0;
	CreateFlatHexes();
	CreateHexes();
	SendReadyRequest();
    }

    protected override void Start()
    {
	// Grid building is deferred until the prefab manager invokes WaitForAssets.
	PrefabManager.m_Instance.InitPrefabManager(WaitForAssets);
    }

    /// <summary>
    /// Writes the grid to Resources/FlatScene.txt under the data path as binary. Every list is
    /// preceded by its count, so a reader must consume the sections in exactly this order.
    /// </summary>
    public override void SaveToFile()
    {
	string path = Application.dataPath;
	string dir = path + "/Resources/FlatScene.txt";
	FileStream file = File.Open(dir, FileMode.Create);
	BinaryWriter bw = new BinaryWriter(file);

	Vector3[] vertices = m_MyMesh.vertices;
	Vector3[] normals = m_MyMesh.normals;
	int[] indices = m_MyMesh.triangles;

	// The leading int is the format version. Readers compare it against 4 to decide whether an
	// optional trailing section is present.
	bw.Write(7);
	bw.Write(m_AllZone.Count);
	for (int i = 0; i < m_AllZone.Count; i++)
	{
	    bw.Write(m_AllZone[i]);
	}

	// Each vertex is written as six floats, position then normal, so the normals array is indexed
	// in step with vertices.
	bw.Write(vertices.Length);
	for (int i = 0; i < vertices.Length; i++)
	{
	    bw.Write(vertices[i].x);
	    bw.Write(vertices[i].y);
	    bw.Write(vertices[i].z);
	    bw.Write(normals[i].x);
	    bw.Write(normals[i].y);
	    bw.Write(normals[i].z);
	}

	bw.Write(indices.Length);
	for (int i = 0; i < indices.Length; i++)
	{
	    bw.Write(indices[i]);
	}

	// The hex and neighbour sections each take two passes: one counts the entries that qualify,
	// because the count has to be written before the entries themselves.
	int count = 0;
	foreach (KeyValuePair<int, PointInfo> pair in m_Hexes)
	{  
	    if (m_AllZone.Contains(pair.Key))
	    {
		count++;
	    }
	}

	bw.Write(count);
	foreach (KeyValuePair<int, PointInfo> pair in m_Hexes)
	{  
	    if (!m_AllZone.Contains(pair.Key))
	    {
		continue;
	    }

	    PointInfoSkirt info = pair.Value as PointInfoSkirt;
	    bw.Write(pair.Key);
	    bw.Write(info.m_StartVertIndex);
	    bw.Write((byte)info.m_GridType);
	    bw.Write(((PointInfoSkirt)pair.Value).m_HexHeight);
	}

	// A junction is saved only if every hex in its list is in the zone, so junctions on the zone
	// border are left out.
	count = 0;
	foreach (KeyValuePair<int, HexNeighbours> pair in m_HexNeighbours)
	{
	    bool save = true;
	    for (int k = 0; k < pair.Value.m_List.Count; k++)
	    {
		if (!m_AllZone.Contains(pair.Value.m_List[k].m_Point.m_MyKey))
		{
		    save = false;
		    break;
		}
	    }

	    if(save)
	    {
		count++;
	    }
	}

	bw.Write(count);
	foreach (KeyValuePair<int, HexNeighbours> pair in m_HexNeighbours)
	{
	    bool save = true;
	    for (int k = 0; k < pair.Value.m_List.Count; k++)
	    {
		if (!m_AllZone.Contains(pair.Value.m_List[k].m_Point.m_MyKey))
		{
		    save = false;
		    break;
		}
	    }

	    if(!save)
	    {
		continue;
	    }

	    bw.Write(pair.Key);
	    bw.Write(pair.Value.m_StartVertIndex);
	    bw.Write(pair.Value.m_StartVertIndexLeft);
	    bw.Write(pair.Value.m_StartVertIndexRight);
	}

	// Everything after the junction section is gameplay data keyed by hex key: the main house and
	// mine, road hexes, available cells, tree cells, and paths written as a count followed by
	// keys.
	bw.Write(m_MainHouse);
	bw.Write(m_MainMine);
	bw.Write(m_Roads.Count);
	foreach (KeyValuePair<int, RoadInfo> pair in m_Roads)
	{
	    bw.Write(pair.Key);
	}

	bw.Write(m_AvailableCells.Count);
	for (int k = 0; k < m_AvailableCells.Count; k++)
	{
	    bw.Write(m_AvailableCells[k]);
	}

	bw.Write(m_CellsWithTrees.Count);
	for (int k = 0; k < m_CellsWithTrees.Count; k++)
	{
	    bw.Write(m_CellsWithTrees[k]);
	}

	bw.Write(m_AllPaths.Count);
	foreach (PathInfo path_info in m_AllPaths)
	{
	    bw.Write(path_info.m_Path.Count);
	    foreach (int i in path_info.m_Path)
	    {
		bw.Write(i);
	    }
	}

	bw.Close();
	file.Close();
    }
    /// <summary>
    /// Creates one PointInfo per layout slot, keyed by its center position, and adds every key to
    /// m_AllZone. The corner order around each hex is what the mesh code relies on when it steps
    /// indices forward and back.
    /// </summary>
    protected virtual void CreateFlatHexes()
    {
	float[] hsize = new float[6];
	float[] vsize = new float[6];
	float r = 0f;
	for (int i = 0; i < 6; i++)
	{
	    // Corner k lies at k × 60° measured from forward toward right. Corner 0 points straight
	    // along forward, and corner 1 is at (sin 60°, cos 60°) × HexSide.
	    r = 2 * Mathf.PI * i/6f;
	    hsize[i] = Mathf.Sin(r);
	    vsize[i] = Mathf.Cos(r);
	}

	for (int i = -VertSize; i <= VertSize; i++)
	{
	    for (int j = -HorSize; j <= HorSize; j++)
	    {
		// Odd rows shift half a column to the right. Mathf.Abs matters because -1 % 2 is -1 in C#:
		// row -1 would otherwise shift left, while with it row -1 shifts right like row 1.
		// Example: i = 1, j = 0 gives a center at (0.0866, 0, 0.15).
		Vector3 centerPoint = 
		    (Vector3.forward * (float)i)  * HorizontalDistance 
		    + Vector3.right * ((float)j + Mathf.Abs(i%2*0.5f)) * VerticalDistance;

		int key = GetKeyForVector(centerPoint);
		PointInfo info = CreatePointInfo();

		info.m_PointsAround = new List<Vector3>();
		info.m_CenterPoint = info.m_RealCenterPoint = centerPoint;
		info.m_NormalPoint = Vector3.up;
		info.m_MyKey = key;

		// Dictionary.Add throws if two slots produce the same key, so GetKeyForVector must
		// separate distinct centers.
		m_Hexes.Add(key, info);
		for (int k = 0; k < 6; k++)
		{
		    Vector3 v = centerPoint + HexSide * (vsize[k] * Vector3.forward + hsize[k] * Vector3.right);
		    info.m_PointsAround.Add(v);
		}

		m_AllZone.Add(key);
	    }
	}

	// The outer radius is the hex side. The inner radius is derived from it using MS3.
	m_Sphere_R = HexSide;
	m_Sphere_r = m_Sphere_R*MS3/2f;
	HexesWereGenerated();
    }

    /// <summary>
    /// The grid is flat, so every position shares the same up direction.
    /// </summary>
    public override Vector3 GetVectorUp(Vector3 pos)
    {
	return Vector3.up;
    }

    /// <summary>
    /// Reorders each junction's neighbour list so that, as seen from the junction center, each
    /// consecutive pair of corner points turns with its cross product pointing up. The junction
    /// triangle is later emitted in this list order, so the order sets its winding.
    /// </summary>
    protected override void SortSmallTriangles()
    {
	foreach (KeyValuePair<int, HexNeighbours> pair in m_HexNeighbours)
	{  
	    HexNeighbours main_info = pair.Value;
	    List<NeighbourInfo> list = main_info.m_List;

	    if (list.Count < 2)
	    {
		continue;
	    }

	    // Bubble sort: passes repeat until one completes with no swaps.
	    bool continue_sorting = true;
	    while (continue_sorting)
	    {
		continue_sorting = false;
		for (int i = 0; i < list.Count - 1; i++)
		{
		    int info_index = list[i].m_PointIndex;
		    int info_next = list[i+1].m_PointIndex;

		    Vector3 cross = Vector3.Cross(
			list[i].m_Point.m_PointsAround[info_index] - main_info.m_CenterPoint,
			list[i+1].m_Point.m_PointsAround[info_next] - main_info.m_CenterPoint);
		    // A negative dot with up means this pair runs the wrong way around the center, so the
		    // two entries are swapped.
		    if (Vector3.Dot(cross, Vector3.up) < 0)
		    {
			continue_sorting = true;

			NeighbourInfo inf = list[i];
			list[i] = list[i+1];
			list[i+1] = inf;
		    }

		}

		// With three or more entries the list is treated as a ring, so the last-to-first pair is
		// checked too, and those two entries are swapped if it turns the wrong way.
		if (list.Count >= 3)
		{
		    int info_index = list[list.Count - 1].m_PointIndex;
		    int info_next = list[0].m_PointIndex;

		    Vector3 cross = Vector3.Cross(
			list[list.Count - 1].m_Point.m_PointsAround[info_index] - main_info.m_CenterPoint,
			list[0].m_Point.m_PointsAround[info_next] - main_info.m_CenterPoint);

		    if (Vector3.Dot(cross, Vector3.up) < 0)
		    {
			continue_sorting = true;

			NeighbourInfo inf = list[0];
			list[0] = list[list.Count - 1];
			list[list.Count - 1] = inf;
		    }
		}
	    }
	}
    }

    /// <summary>
    /// Vertices are laid out in three blocks: hex corners first, then three-corner junction
    /// triangles, then edge quads. Start offsets are stored on each hex and junction so they can be
    /// edited or saved later.
    /// </summary>
    protected override void CreateMeshes()
    {
	// Capacity per hex is 6 corner vertices plus 18 for junctions and quads (24 in all), and 12
	// plus 24 indices (36). Example: 403 hexes gives 9672 vertices and 14508 indices. Unused tail
	// slots stay zero.
	int verticesCount = m_Hexes.Count * 6 + m_Hexes.Count * (6 * 9 / 3);
	int indicesCount = m_Hexes.Count * 12 + m_Hexes.Count * (6 * 12 / 3);

	Vector3[] vertices = new Vector3[verticesCount];
	int[] indices = new int[indicesCount];
	Vector3[] normals = new Vector3[verticesCount];

	Vector2[] cachedUVs = new Vector2[verticesCount];
	Vector2[] cachedUVs2 = new Vector2[verticesCount];
	Vector2[] cachedUVs3 = new Vector2[verticesCount];
	Vector2[] cachedUVs4 = new Vector2[verticesCount];
	int vertexNum = 0;
	int indicesNum = 0;

	foreach (KeyValuePair<int, PointInfo> pair in m_Hexes)
	{  
	    PointInfoSkirt info = pair.Value as PointInfoSkirt;
	    List<Vector3> points = pair.Value.m_PointsAround;
	    info.m_StartVertIndex = vertexNum;
	    for (int i = 0; i < points.Count; i++)
	    {
		AddVertex(vertices, vertexNum + i, points[i]);
	    }

	    // The hex face is a fan of four triangles. The last one is added only when the hex has six
	    // corners.
	    AddPolygon(indices, ref indicesNum, vertexNum + 1, vertexNum + 3, vertexNum);
	    AddPolygon(indices, ref indicesNum, vertexNum + 2, vertexNum + 3, vertexNum + 1);
	    AddPolygon(indices, ref indicesNum, vertexNum + 3, vertexNum + 4, vertexNum);
	    GridType grid_type = GridType.Grass;
	    info.m_GridType = grid_type;
	    if (points.Count == 6)
	    {
		AddPolygon(indices, ref indicesNum, vertexNum + 4, vertexNum + 5, vertexNum);
	    }

	    // Every hex starts as Grass. The four UV sets carry its base texture, its additional (or
	    // inverse additional) texture, Sand, and a solid texture at index 0.
	    ApplyTextureToHex(info, grid_type, cachedUVs, vertices, true);

	    if (CanChangeMountainAndGrass(info))
	    {
		ApplyTextureToHex(info, GetAdditionalInverseType(grid_type), cachedUVs2, vertices, true);
	    }
	    else
	    {
		ApplyTextureToHex(info, GetAdditionalType(grid_type), cachedUVs2, vertices, true);
	    }
	    ApplyTextureToHex(info, GridType.Sand, cachedUVs3, vertices, false);
	    ApplySolidTexture(cachedUVs4, info, 0);

	    vertexNum += points.Count;
	}

	// Only junctions where exactly three hexes meet get a triangle. Its three vertices are the
	// meeting corners, indexed in the order that SortSmallTriangles left the list.
	foreach (KeyValuePair<int, HexNeighbours> pair in m_HexNeighbours)
	{
	    HexNeighbours main_info = pair.Value;
	    if (main_info.m_List.Count != 3)
	    {
		continue;
	    }
	    main_info.m_StartVertIndex = vertexNum;
	    for (int i = 0; i < main_info.m_List.Count; i++)
	    {
		NeighbourInfo info = main_info.m_List[i];
		AddVertex(vertices, vertexNum + i, 
		    info.m_Point.m_PointsAround[info.m_PointIndex]);
		AddOneIndex(indices, ref indicesNum, vertexNum + i);
	    }

	    UpdateSkirtTriangle(vertexNum, cachedUVs,  cachedUVs2, 
		cachedUVs3, vertices, main_info,  ApplyConnectionTriangle(
		    cachedUVs4, vertexNum, main_info.m_List[0].m_Point,
		    main_info.m_List[1].m_Point, main_info.m_List[2].m_Point));
	    vertexNum += main_info.m_List.Count;
	}

	// Edge quads join two adjacent hexes along their shared edge. Each edge has a junction at both
	// ends, and m_ConnectedPoints records which end has already built the quad so that the edge is
	// emitted only once.
	foreach (KeyValuePair<int, HexNeighbours> pair in m_HexNeighbours)
	{
	    HexNeighbours main_info = pair.Value;
	    if (main_info.m_List.Count < 2)
	    {
		continue;
	    }

	    NeighbourInfo info_first = main_info.m_List[0];
	    // The index of the previous corner wraps around: corner 0's previous corner is corner
	    // count − 1, for example 5 on a hexagon.
	    int first_index_last = info_first.m_PointIndex - 1;
	    if (first_index_last < 0)
	    {
		first_index_last += info_first.m_Point.m_PointsCount;
	    }

	    main_info.m_ConnectedPoints.Add(info_first.m_Point.m_PointsKeys[first_index_last]);
	    // The indexer throws if that corner key has no junction, so every corner key must have an
	    // entry in m_HexNeighbours.
	    if (!m_HexNeighbours[info_first.m_Point.m_PointsKeys[first_index_last]]
		.m_ConnectedPoints.Contains(pair.Key))
	    {
		main_info.m_StartVertIndexLeft = vertexNum;
		NeighbourInfo info_second = main_info.m_List[1];
		int second_index_next = (info_second.m_PointIndex + 1) % info_second.m_Point.m_PointsCount;

		AddVertex(vertices, vertexNum,
		    info_first.m_Point.m_PointsAround[info_first.m_PointIndex]);
		AddVertex(vertices, vertexNum + 1,
		    info_second.m_Point.m_PointsAround[info_second.m_PointIndex]);
		AddVertex(vertices, vertexNum + 2,
		    info_first.m_Point.m_PointsAround[first_index_last]);
		AddVertex(vertices, vertexNum + 3,
		    info_second.m_Point.m_PointsAround[second_index_next]);

		// The quad is made from the first hex's edge (its corner and previous corner) and the
		// second hex's edge (its corner and next corner), split into two triangles.
		AddPolygon(indices, ref indicesNum, vertexNum + 2, vertexNum + 1, vertexNum);
		AddPolygon(indices, ref indicesNum, vertexNum + 2, vertexNum + 3, vertexNum + 1);

		UpdateSkirtLeft(vertexNum, cachedUVs,  cachedUVs2, 
		    cachedUVs3, vertices, main_info,  ApplyConnectionTexture(
		     cachedUVs4, vertexNum, info_first.m_Point, info_second.m_Point));

		vertexNum += 4;

		// Both hexes record each other across that edge and mark it Open. The first hex uses the
		// index of its previous corner, and the second uses its own corner index.
		info_first.m_Point.m_ConnectedHex[first_index_last] = info_second.m_Point;
		info_first.m_Point.m_ConnectionTypes[first_index_last] = HexConnectionType.Open;
		info_second.m_Point.m_ConnectedHex[info_second.m_PointIndex] = info_first.m_Point;
		info_second.m_Point.m_ConnectionTypes[info_second.m_PointIndex] = HexConnectionType.Open;
	    }

	    if (main_info.m_List.Count < 3)
	    {
		continue;
	    }

	    // The right side mirrors the left side using the third list entry: the first hex's next
	    // corner is paired with the third hex's previous corner.
	    first_index_last = (info_first.m_PointIndex + 1) % info_first.m_Point.m_PointsCount;

	    main_info.m_ConnectedPoints.Add(info_first.m_Point.m_PointsKeys[first_index_last]);
	    if (!m_HexNeighbours[info_first.m_Point.m_PointsKeys[first_index_last]]
		.m_ConnectedPoints.Contains(pair.Key))
	    {
		main_info.m_StartVertIndexRight = vertexNum;
		NeighbourInfo info_second = main_info.m_List[2];
		int second_index_next = info_second.m_PointIndex - 1;
		if (second_index_next < 0)
		{
		    second_index_next = info_second.m_Point.m_PointsCount - 1;
		}

		AddVertex(vertices, vertexNum,
		    info_first.m_Point.m_PointsAround[info_first.m_PointIndex]);
		AddVertex(vertices, vertexNum + 1,
		    info_second.m_Point.m_PointsAround[info_second.m_PointIndex]);
		AddVertex(vertices, vertexNum + 2,
		    info_first.m_Point.m_PointsAround[first_index_last]);
		AddVertex(vertices, vertexNum + 3,
		    info_second.m_Point.m_PointsAround[second_index_next]);

		AddPolygon(indices, ref indicesNum, vertexNum, vertexNum + 1, vertexNum + 2);
		AddPolygon(indices, ref indicesNum, vertexNum + 1, vertexNum + 3, vertexNum + 2);

		UpdateSkirtRight(vertexNum, cachedUVs,  cachedUVs2, 
		    cachedUVs3, vertices, main_info,  ApplyConnectionTexture(
		     cachedUVs4, vertexNum, info_first.m_Point, info_second.m_Point));
		vertexNum += 4;
		info_first.m_Point.m_ConnectedHex[info_first.m_PointIndex] = info_second.m_Point;
		info_first.m_Point.m_ConnectionTypes[info_first.m_PointIndex] = HexConnectionType.Open;
		info_second.m_Point.m_ConnectedHex[second_index_next] = info_first.m_Point;
		info_second.m_Point.m_ConnectionTypes[second_index_next] = HexConnectionType.Open;
	    }
	}

	// The normals array is assigned exactly as filled above. The logs compare the space used
	// against the lengths that were allocated.
	MeshFilter mf = GetComponent<MeshFilter>();
	Mesh mesh = mf.mesh;
	mesh.vertices = vertices;
	mesh.triangles = indices;
	mesh.normals = normals;
	mesh.uv = cachedUVs;
	mesh.uv2 = cachedUVs2;
	mesh.uv3 = cachedUVs3;
	mesh.uv4 = cachedUVs4;
	Debug.Log("tris count = " + mesh.triangles.Length + " == " + indicesNum);
	Debug.Log("Inds count = " + mesh.vertices.Length + " == " + vertexNum);

	// The finished mesh and its arrays are cached in fields so later edits and SaveToFile can
	// reuse them.
	m_MyMesh = mesh;
	m_CachedUVs = cachedUVs;
	m_CachedUVs2 = cachedUVs2;
	m_CachedUVs3 = cachedUVs3;
	m_CachedUVs4 = cachedUVs4;

	m_CachedVertices = vertices;
	m_CachedNormals = normals;
	m_CachedIndices = indices;
    }
}

/// <summary>
/// Rebuilds a grid from a saved binary scene instead of generating the full layout.
/// </summary>
public class HexGridFlatModel : HexGridFlat
{
    /// <summary>
    /// Extra data for a special point: its level and its kind.
    /// </summary>
    public class HouseType
    {
	public int m_Level;
	public SpecialPointType m_Type;
    }
    public enum SpecialPointType
    {
	None,
	Team_Respawn,
	Boss_Respawn,
	Goblin_Base,
	Station_Start,
	Station_Finish,
	Train_Cart,
	Flag,
    }
    public class HexBuildingType
    {
	public int m_MobTag;
	public BuildingType m_Type;
    }

    /// <summary>
    /// Both dictionaries are keyed by hex key and are filled from the file's trailing sections.
    /// </summary>
    public Dictionary<int, HouseType> m_AllPoints = new Dictionary<int, HouseType>();
    public Dictionary<int, HexBuildingType> m_AllHouses = new Dictionary<int, HexBuildingType>();

    /// <summary>
    /// The reader and version are shared between CreateFlatHexes and CreateMeshes. They are valid
    /// only from OpenFileForReading until CloseFile.
    /// </summary>
    System.IO.Stream stream;
    System.IO.BinaryReader br;
    int version;

    /// <summary>
    /// Reads the header: the version, then the zone keys, replacing any zone already held. The
    /// stream is left positioned at the vertex count.
    /// </summary>
    void OpenFileForReading()
    {
	string path = PrefabManager.GetPathForFile("Scene_Test.txt");

	stream = System.IO.File.OpenRead(path);
	br = new BinaryReader(stream);

	version = br.ReadInt32();
	m_AllZone.Clear();
	int count = br.ReadInt32();

	Debug.LogWarning("c = " + count + " version = " + version);
	for (int i = 0; i < count; i++)
	{
	    m_AllZone.Add(br.ReadInt32());
	}
    }

    void CloseFile()
    {
	br.Close();
	stream.Dispose();
    }

    /// <summary>
    /// Uses the same layout formula as the base class, but creates a hex only if its key was listed
    /// in the file's zone. The file keeps the file open so CreateMeshes can continue reading.
    /// </summary>
    protected override void CreateFlatHexes()
    {
	OpenFileForReading();
	float[] hsize = new float[6];
	float[] vsize = new float[6];
	float r = 0f;
	for (int i = 0; i < 6; i++)
	{
	    r = 2 * Mathf.PI * i/6f;
	    // Here the offsets are scaled by HexSide ahead of time, so the corners are the same as in
	    // the base class.
	    hsize[i] = Mathf.Sin(r) * HexSide;
	    vsize[i] = Mathf.Cos(r) * HexSide;
	}

	for (int i = -VertSize; i <= VertSize; i++)
	{
	    for (int j = -HorSize; j <= HorSize; j++)
	    {
		Vector3 centerPoint = 
		    (Vector3.forward * (float)i)  * HorizontalDistance 
		    + Vector3.right * ((float)j + Mathf.Abs(i%2*0.5f)) * VerticalDistance;

		int key = GetKeyForVector(centerPoint);

		if (m_AllZone.Contains(key))
		{
		    PointInfo info = CreatePointInfo();

		    info.m_PointsAround = new List<Vector3>();
		    info.m_CenterPoint = info.m_RealCenterPoint = centerPoint;
		    info.m_NormalPoint = Vector3.up;
		    info.m_MyKey = key;

		    m_Hexes.Add(key, info);
		    for (int k = 0; k < 6; k++)
		    {
			Vector3 v = centerPoint;
			v.z += vsize[k];
			v.x += hsize[k];
			info.m_PointsAround.Add(v);
		    }
		}
	    }
	}

	m_Sphere_R = HexSide;
	m_Sphere_r = m_Sphere_R*MS3/2f;
	HexesWereGenerated();
    }

    /// <summary>
    /// Scale from a saved integer height to the world-space offset passed to ApplyChanges.
    /// </summary>
    public static float PushPower = 0.5f;

    /// <summary>
    /// Fallback used when the stored vertex count doesn't match what this grid would produce. It
    /// builds a fresh mesh and replays only the per-hex heights, textures and gameplay data from
    /// the file.
    /// </summary>
    void CreateMeshes2(int vertsCount)
    {
	Debug.LogWarning("CreateMeshes2 = " + vertsCount);
	// The fresh mesh comes from HexGridFlat.CreateMeshes. The file's vertices, normals and indices
	// below are only read through so the stream keeps its position.
	base.CreateMeshes();
	Vector3[] vertices = new Vector3[vertsCount];
	Vector3[] normals = new Vector3[vertsCount];
	for (int i = 0; i < vertices.Length; i++)
	{
	    vertices[i] = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
	    normals[i] = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
	}
	int indicesCount = br.ReadInt32();
	int[] indices = new int[indicesCount]; 
	for (int i = 0; i < indices.Length; i++)
	{
	    br.ReadInt32();
	}
	int pointsCount = br.ReadInt32();
	// On a hex-count mismatch the file is closed and the remaining sections stay unread.
	if (pointsCount != m_Hexes.Count)
	{
	    Debug.LogError("Wrong Hexes amount!! " + pointsCount + " <> " + m_Hexes.Count);
	    CloseFile();
	    return;
	}
	for (int i = 0; i < pointsCount; i++)
	{
	    int key = br.ReadInt32();
	    PointInfoSkirt pointInfo = m_Hexes[key] as PointInfoSkirt;
	    br.ReadInt32();
	    GridType grid_type = (GridType)br.ReadByte();
	    SaveNewHeight(pointInfo, br.ReadInt32());

	    // A non-zero height is moved one step toward zero before it is applied. Example: 3 becomes
	    // 2, and ApplyChanges gets 2 × 0.5 = 1.0; -1 becomes 0 and gets 0.
	    if (pointInfo.m_HexHeight != 0)
	    {
		pointInfo.m_HexHeight -= (pointInfo.m_HexHeight > 0 ? 1: -1);
		ApplyChanges(pointInfo, pointInfo.m_HexHeight * PushPower, true);
	    }

	    if (pointInfo.m_GridType != grid_type)
	    {
		ChangeTexture(pointInfo, grid_type);
	    }
	}

	// The junction records are skipped: four ints each. A count mismatch is only logged, and that
	// many records are still read.
	int neighboursCount = br.ReadInt32();
	if (neighboursCount != m_HexNeighbours.Count)
	{
	    Debug.LogError("Wrong Neighbors amount " + neighboursCount + " : " + m_HexNeighbours.Count);
	}
	for (int i = 0; i < neighboursCount; i++)
	{
	    br.ReadInt32();
	    br.ReadInt32();
	    br.ReadInt32();
	    br.ReadInt32();
	}

	m_MainHouse = br.ReadInt32();
	m_MainMine = br.ReadInt32();
	int roadsCount = br.ReadInt32();
	for (int i = 0; i < roadsCount; i++)
	{
	    int key = br.ReadInt32();
	    ChangeRoad(m_Hexes[key], null, true);
	}

	int corn_count = br.ReadInt32();
	for (int i = 0; i < corn_count; i++)
	{
	    m_AvailableCells.Add(br.ReadInt32());
	}
	
	int m_TreeCount = br.ReadInt32();
	for (int i = 0; i < m_TreeCount; i++)
	{
	    m_CellsWithTrees.Add(br.ReadInt32());
	}

	int m_PathCount = br.ReadInt32();
	for (int i = 0; i < m_PathCount; i++)
	{
	    PathInfo path_info = new PathInfo();
	    m_AllPaths.Add(path_info);

	    int pcount = br.ReadInt32();
	    path_info.m_Path = new List<int>(pcount);
	    for (int j = 0; j < pcount; j++)
	    {
		path_info.m_Path.Add(br.ReadInt32());
	    }
	}

	int houses_count = br.ReadInt32();
	for (int i = 0; i < houses_count; i++)
	{
	    int key = br.ReadInt32();
	    int mob_tag = br.ReadInt32();

	    string type_string = br.ReadString();

	    HexBuildingType house_type = new HexBuildingType();
	    house_type.m_MobTag = mob_tag;
	    house_type.m_Type = EnumHelper.ParseEnum<BuildingType>(type_string);
	    m_AllHouses.Add(key, house_type);
	}

	// The special-points section is present only from format version 4 onward.
	int points_count = version >= 4 ? br.ReadInt32() : 0;
	for (int i = 0; i < points_count; i++)
	{
	    int key = br.ReadInt32();
	    int level = br.ReadInt32();

	    string type_string = br.ReadString();

	    HouseType house_type = new HouseType();
	    house_type.m_Level = level;
	    house_type.m_Type = EnumHelper.ParseEnum<SpecialPointType>(type_string);
	    m_AllPoints.Add(key, house_type);
	}

	CloseFile();
    }

    public override void ChangeRoad(HexGridSphere.BasePointInfo info, Vector2[] uvs4 = null, bool runtime = true)
    {
	base.ChangeRoad(info, uvs4, runtime);
    }

    /// <summary>
    /// Restores the mesh layout data directly from the file when the vertex count matches, and
    /// hands over to CreateMeshes2 when it doesn't. In both paths the reader is closed before
    /// returning.
    /// </summary>
    protected override void CreateMeshes()
    {
	MeshFilter mf = GetComponent<MeshFilter>();
	Mesh mesh = mf.mesh;
	// This uses the same per-hex capacity as HexGridFlat.CreateMeshes (24 vertices per hex), so a
	// file written for a different zone size takes the fallback path.
	int verticesCount = m_Hexes.Count * 6 + m_Hexes.Count * (6 * 9 / 3);

	int vertsCount;
	vertsCount = br.ReadInt32();
	if (vertsCount != verticesCount)
	{
	    Debug.LogWarning("vertices " + vertsCount + " == " + verticesCount);
	    CreateMeshes2(vertsCount);
	    return;
	}

	Vector3[] vertices = new Vector3[vertsCount];
	for (int i = 0; i < vertices.Length; i++)
	{
	    vertices[i] = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
	    // Normals are read and discarded; each vertex still takes six floats.
	    br.ReadSingle();
	    br.ReadSingle();
	    br.ReadSingle();
	}

	int indicesCount = br.ReadInt32();
	int[] indices = new int[indicesCount]; 
	for (int i = 0; i < indices.Length; i++)
	{
	    indices[i] = br.ReadInt32();
	}

	
	int pointsCount = br.ReadInt32();
	if (pointsCount != m_Hexes.Count)
	{
	    Debug.LogError("Wrong Hexes amount!! " + pointsCount + " <> " + m_Hexes.Count);
	    CloseFile();
	    return;
	}
	for (int i = 0; i < pointsCount; i++)
	{
	    int key = br.ReadInt32();
	    PointInfoSkirt pointInfo = m_Hexes[key] as PointInfoSkirt;
	    pointInfo.m_StartVertIndex = br.ReadInt32();
	    // The real center is recomputed as the mean of the hex's stored corner vertices, so it
	    // reflects the saved geometry. Example: corners all at y = 0.2 give a center at y = 0.2.
	    pointInfo.m_RealCenterPoint = PrefabManager.Vector3Zero;
	    for (int j = 0; j < pointInfo.m_PointsAround.Count; j++)
	    {
		pointInfo.m_RealCenterPoint += vertices[pointInfo.m_StartVertIndex + j];
	    }
	    pointInfo.m_RealCenterPoint /= pointInfo.m_PointsAround.Count;
	    GridType grid_type = (GridType)br.ReadByte();
	    SaveNewHeight(pointInfo, br.ReadInt32());
	    pointInfo.m_GridType = grid_type;
	}

	// Rebuilds the Open edge connections that CreateMeshes set up. The index formulas match the
	// left and right cases there.
	int neighboursCount = br.ReadInt32();
	if (neighboursCount != m_HexNeighbours.Count)
	{
	    Debug.LogError("Wrong Neighbors amount");
	}
	for (int i = 0; i < neighboursCount; i++)
	{
	    int key = br.ReadInt32();
	    HexNeighbours main_info = m_HexNeighbours[key];
	    main_info.m_StartVertIndex = br.ReadInt32();
	    main_info.m_StartVertIndexLeft = br.ReadInt32();
	    main_info.m_StartVertIndexRight = br.ReadInt32();

	    NeighbourInfo info_first = main_info.m_List[0];
	    int first_index_last = info_first.m_PointIndex - 1;
	    if (first_index_last < 0)
	    {
		first_index_last += info_first.m_Point.m_PointsAround.Count;
	    }

	    // A non-zero start index marks a side that has a quad. Quads never start at 0, because hex
	    // corners fill the front of the buffer.
	    if (main_info.m_StartVertIndexLeft != 0)
	    {
		NeighbourInfo info_second = main_info.m_List[1];

		info_first.m_Point.m_ConnectedHex[first_index_last] = info_second.m_Point;
		info_first.m_Point.m_ConnectionTypes[first_index_last] = HexConnectionType.Open;
		info_second.m_Point.m_ConnectedHex[info_second.m_PointIndex] = info_first.m_Point;
		info_second.m_Point.m_ConnectionTypes[info_second.m_PointIndex] = HexConnectionType.Open;
	    }

	    first_index_last = (info_first.m_PointIndex + 1) % info_first.m_Point.m_PointsAround.Count;
	    if (main_info.m_StartVertIndexRight != 0)
	    {
		NeighbourInfo info_second = main_info.m_List[2];
		int second_index_next = info_second.m_PointIndex - 1;
		if (second_index_next < 0)
		{
		    second_index_next = info_second.m_Point.m_PointsAround.Count - 1;
		}

		info_first.m_Point.m_ConnectedHex[info_first.m_PointIndex] = info_second.m_Point;
		info_first.m_Point.m_ConnectionTypes[info_first.m_PointIndex] = HexConnectionType.Open;
		info_second.m_Point.m_ConnectedHex[second_index_next] = info_first.m_Point;
		info_second.m_Point.m_ConnectionTypes[second_index_next] = HexConnectionType.Open;
	    }
	}

	m_MainHouse = br.ReadInt32();
	m_MainMine = br.ReadInt32();
	int roadsCount = br.ReadInt32();
	for (int i = 0; i < roadsCount; i++)
	{
	    int key = br.ReadInt32();
	    // Roads are reapplied with runtime false here, whereas the fallback path passes true.
	    ChangeRoad(m_Hexes[key], null, false);
	}

	int corn_count = br.ReadInt32();
	for (int i = 0; i < corn_count; i++)
	{
	    m_AvailableCells.Add(br.ReadInt32());
	}
	
	int m_TreeCount = br.ReadInt32();
	for (int i = 0; i < m_TreeCount; i++)
	{
	    m_CellsWithTrees.Add(br.ReadInt32());
	}

	int m_PathCount = br.ReadInt32();
	for (int i = 0; i < m_PathCount; i++)
	{
	    PathInfo path_info = new PathInfo();
	    m_AllPaths.Add(path_info);

	    int pcount = br.ReadInt32();
	    path_info.m_Path = new List<int>(pcount);
	    for (int j = 0; j < pcount; j++)
	    {
		path_info.m_Path.Add(br.ReadInt32());
	    }
	}

	int houses_count = br.ReadInt32();
	for (int i = 0; i < houses_count; i++)
	{
	    int key = br.ReadInt32();
	    int mob_tag = br.ReadInt32();

	    string type_string = br.ReadString();

	    HexBuildingType house_type = new HexBuildingType();
	    house_type.m_MobTag = mob_tag;
	    house_type.m_Type = EnumHelper.ParseEnum<BuildingType>(type_string);
	    m_AllHouses.Add(key, house_type);
	}

	if (version >= 4)
	{
	    int points_count = br.ReadInt32();
	    for (int i = 0; i < points_count; i++)
	    {
		int key = br.ReadInt32();
		int level = br.ReadInt32();

		string type_string = br.ReadString();

		HouseType house_type = new HouseType();
		house_type.m_Level = level;
		house_type.m_Type = EnumHelper.ParseEnum<SpecialPointType>(type_string);
		m_AllPoints.Add(key, house_type);
	    }
	}

	CloseFile();
	// After a full load the object is deactivated. The CreateMeshes2 path returns before reaching
	// this line, so the object stays active in that case.
	gameObject.SetActive(false);
    }

}
