/*
 * Edits the landscape of a hexagon grid on a sphere, where each cell's state is packed into one
 * integer holding its grid type, road flag, height, tree type and availability flag. The cells
 * come from the "Landscape" text resource and are kept twice: the original array, and a working
 * copy that edits change. Each Edit_ method checks its rules, charges or refunds energy against
 * the cell's original value, changes the mesh, and then calls UpdateValueForHex, which stores the
 * new code, records an undo step and updates the change JSON. The static key-to-index map is
 * filled by the first ApplyLandScapeJson, and edits, undo and path search all need it.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;

public class HexGridEditable : HexGridSphereWithSkirts
{
    const int Energy_ChangeHeight = 1;
    const int Energy_ChangeRoad = 1;
    const int Energy_ChangeTexture = 1;
    const int Energy_ChangeTree = 1;
    const int Energy_FreeCell = 1;
    public const string Key_Cells = "Cells";
    /// <summary>
    /// Negative heights are stored as 10 minus the height, so -1 is stored as 11 and -5 as 15,
    /// which fits the 4-bit height field.
    /// </summary>
    private const int NegativeHeightOffset = 10;
    /// <summary>
    /// Bit layout of a cell code: grid type in bits 0–3, road in bit 4, height in bits 5–8, tree
    /// type in bits 9–13 and availability in bit 14.
    /// </summary>
    private const int Offset_Road = 4;
    private const int Offset_Height = 5;
    private const int Offset_Tree = 9;
    private const int Offset_Available = 14;
    /// <summary>
    /// Edit_ChangeHeight rejects any height above this value.
    /// </summary>
    private const int MaxHeightAvailable = 2;
    private const int StoryMaxSize = 200;
    /// <summary>
    /// Maps a hex key to its position in the cells arrays, which is the same as its position in
    /// GetSortedKeys. It is static, so every instance shares it, and only the first
    /// ApplyLandScapeJson call fills it.
    /// </summary>
    static Dictionary<int, int> m_HexKeysToOrder = new Dictionary<int, int>();
    /// <summary>
    /// Stays at int.MaxValue until SetEnergy is called. ApplyLandScapeJson copies it into
    /// EnergyCount on every load.
    /// </summary>
    int m_InitialEnergyCount = int.MaxValue;
    int m_EnergyCount = int.MaxValue;
    int DistanceBetweenMHandLP;
	/// <summary>
	/// Holds only the cells whose working value differs from the original, keyed by the cell index
	/// as a string.
	/// </summary>
	JSONClass m_JsonWithChanges = new JSONClass();
    JSONArray m_MyCells;
    JSONArray m_OriginalCells;
    /// <summary>
    /// Set while UndoOperation replays Edit_ calls, so that UpdateValueForHex writes values without
    /// recording new undo steps.
    /// </summary>
    bool m_Undoing;
    Dictionary<int, int> m_LastConnectedCells;

    /// <summary>
    /// One undo step: the hex and its full cell code before and after a change.
    /// </summary>
    struct StoryInfo
    {
        public PointInfoSkirt m_Hex;
        public int m_PreviosValue;
        public int m_NewValue;
    }

    List<StoryInfo> m_StoryInfo = new List<StoryInfo>(StoryMaxSize);
    /// <summary>
    /// Energy already charged for each cell key, measured against its original value.
    /// TryToTakeEnergy charges only the difference between this and the new price.
    /// </summary>
    Dictionary<int, int> m_EnergyPricePerCell;
    private const int MaxTreesEachType = 2;
    const int DifferentTreesCount = 20;
    /// <summary>
    /// Slot t-1 counts the hexes that hold tree type t. Type 0 means no tree.
    /// </summary>
    int[] m_CurrentTreesCountPerType = new int[DifferentTreesCount];
    Dictionary<int, int> m_TreesInHex = new Dictionary<int, int>();
    public int EnergyCount {
		get { return m_EnergyCount; }
		set { m_EnergyCount = value; }
	}
    /// <summary>
    /// Example: grid type g, road false, height 2, tree 3, available true gives g | 64 | 1536 |
    /// 16384 = g + 17984. A height of 0 or a tree of 0 leaves its field at zero.
    /// </summary>
    public static int GetCodeForInfo(int tree, int height, bool road, HexGridSphere.GridType gridType, bool available)
    {
        int value = (int)gridType;
        if (road)
            value |= 1 << Offset_Road;
        if (height != 0)
        {
            if (height < 0)
                height = NegativeHeightOffset - height; //offset
            value |= height << Offset_Height;
        }
        if (tree != 0)
            value |= tree << Offset_Tree;
        if (available)
            value |= 1 << Offset_Available;
        return value;
    }
    public static int GetTree(int key) { return (key >> Offset_Tree) & 0x1F; }
    /// <summary>
    /// Reverses the height offset: a stored 11 becomes -1. Values up to 10 are returned as they
    /// are.
    /// </summary>
    public static int GetHeight(int key) {
        int value = (key >> Offset_Height) & 0xF; 
        if (value > NegativeHeightOffset)
            value = -(value - NegativeHeightOffset); 
        return value; }
    public static bool GetRoad(int key) { return (key & (1 << Offset_Road)) != 0; }
    public static bool GetAvailability(int key) { return (key & (1 << Offset_Available)) != 0; }
    /// <summary>
    /// Reads the low 4 bits, the same bits GetCodeForInfo fills from the grid type.
    /// </summary>
    static HexGridSphere.GridType GetGridType(int key) { return (HexGridSphere.GridType)(key & 0xF); }
    public void LoadPlanetJson(JSONArray json)
    {
        m_OriginalCells = json;
    }

    /// <summary>
    /// The landscape is applied before the base mesh data is pushed, so the first upload already
    /// shows the loaded heights, roads and textures.
    /// </summary>
    private void ApplyData(int[] inds, Vector3[] normals)
    {
        ApplyLandScapeJson(m_OriginalCells);
        base.ApplyMeshData(inds, normals);
    }

    /// <summary>
    /// Reads the "Cells" array and the "P" and "B" integers from the resource, then builds the mesh
    /// with them.
    /// </summary>
    protected override void ApplyMeshData(int[] inds, Vector3[] normals)
    {
        TextAsset t = Resources.Load<TextAsset>("Landscape");
        JSONClass gm = JSONNode.Parse(t.text) as JSONClass;
		LoadPlanetJson(gm[Key_Cells].AsArray);
		m_MainHouse = gm["P"].AsInt;
		m_MainMine = gm["B"].AsInt;
		ApplyData(inds, normals);
    }
    /// <summary>
    /// Rebuilds the skirt geometry and connection UVs that join each group of neighbouring hexes,
    /// based on the hexes' current state. A left or right start index of 0 means that side has no
    /// skirt strip, so it is skipped.
    /// </summary>
    private void UpdateNeighbors()
    {
        foreach (var kvp in m_HexNeighbours)
        {
            int key = kvp.Key;
            HexNeighbours val = kvp.Value;
            
            UpdateSkirtTriangle(val.m_StartVertIndex,
                                m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, val,
                                ApplyConnectionTriangle(m_CachedUVs4, val.m_StartVertIndex,
                                                         val.m_List[0].m_Point, val.m_List[1].m_Point, val.m_List[2].m_Point)
                               );
            NeighbourInfo prevPoint = val.m_List[0];
            int index = prevPoint.m_PointIndex - 1;
            if (index < 0) index += prevPoint.m_Point.m_PointsCount;
            NeighbourInfo thisPoint;
            if (val.m_StartVertIndexLeft != 0)
            {
                thisPoint = val.m_List[1];
                UpdateSkirtLeft(val.m_StartVertIndexLeft,
                                    m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, val,
                                    ApplyConnectionTexture(m_CachedUVs4, val.m_StartVertIndexLeft,
                                                           prevPoint.m_Point, thisPoint.m_Point)
                                   );
            }
            index = (prevPoint.m_PointIndex + 1) % prevPoint.m_Point.m_PointsCount;
            
            if (val.m_StartVertIndexRight != 0)
            {
                thisPoint = val.m_List[2];
                int prev = thisPoint.m_PointIndex - 1;
                if (prev < 0) prev = thisPoint.m_Point.m_PointsCount - 1;
                UpdateSkirtRight(val.m_StartVertIndexRight,
                                     m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, val,
                                     ApplyConnectionTexture(m_CachedUVs4, val.m_StartVertIndexRight,
                                                            prevPoint.m_Point, thisPoint.m_Point)
                                    );
            }
        }

    }
    /// <summary>
    /// Resets energy, makes the given array the original, copies it into a fresh working array, and
    /// brings every hex in line with it. Heights, textures, roads and availability change without
    /// animation, and only where they differ from the hex's current state.
    /// </summary>
    public void ApplyLandScapeJson(JSONArray json)
    {
        var keys = GetSortedKeys();
        EnergyCount = m_InitialEnergyCount;
        m_OriginalCells = json;
        m_MyCells = new JSONArray();
        for (int i = 0; i < m_OriginalCells.Count; i++)
            m_MyCells[i].AsInt = m_OriginalCells[i].AsInt;
        // The order map is filled only on the first load. Later loads reuse it, so cell i must
        // always belong to the i-th sorted key.
        bool initOrder = m_HexKeysToOrder.Count == 0;
        for (int i = 0; i < keys.Count; i++)
        {
            PointInfoSkirt hex = GetHexForKey(keys[i]) as PointInfoSkirt;
            if (initOrder)
                m_HexKeysToOrder.Add(hex.m_MyKey, i);
            int data = m_OriginalCells[i].AsInt;
            int height = GetHeight(data);
            if (height != hex.m_HexHeight)
                SetHeight(hex, height, false, false);
            var grid = GetGridType(data);
            if (grid != hex.m_GridType)
                ChangeGridType(hex, grid, false, true);
            if (GetRoad(data) != IsRoad(hex.m_MyKey))
                ChangeRoad(hex, m_CachedUVs4, false);
            bool available = GetAvailability(data);
            if (available != IsHexAvailable(hex)) ChangePointAvailability(hex);
        }
        // Skirts are rebuilt once after all hexes are updated, because each skirt depends on
        // several neighbouring hexes.
        this.UpdateNeighbors();
        PlaceTrees(m_OriginalCells, keys);
        // Resets the per-cell price record to zero, because the freshly loaded array is now the
        // baseline.
        ClearEnergyHistory();
    }
    void ClearEnergyHistory()
    {
        m_EnergyPricePerCell = new Dictionary<int, int>();
        foreach (var hex in m_Hexes)
            m_EnergyPricePerCell.Add(hex.Key, 0);
    }

    /// <summary>
    /// Selection is allowed only when there are no recorded changes and no edit mode is active.
    /// </summary>
    public bool TryToSelectABuilding()
    {
        return !AreThereAnyChanges() && m_EditMode == EditMode.None;
    }

    public int GetLastDistance() { return DistanceBetweenMHandLP; }

    public void ChangeLastDistance(int distance) {
        DistanceBetweenMHandLP = distance;
    }

    /// <summary>
    /// The path list starts with lp, and its final length after the search becomes the stored
    /// distance.
    /// </summary>
    public void CalculatePath(int lp, int mh)
    {
        var path = new List<int>();
        path.Add(lp);
        FindPathBetweenPoints(ref path, mh);
        ChangeLastDistance(path.Count);
    }

    /// <summary>
    /// Stays silent until ApplyLandScapeJson has created the working cells.
    /// </summary>
    protected override void SendReadyRequest() {
        if (m_MyCells != null) 
            base.SendReadyRequest();
    }

    void PlaceTrees(JSONArray jArr, List<int> list)
    {
		PlaceTreesForEditorNow(jArr, list);
    }

    void AddTreeModelToHex(PointInfoSkirt hex, int tree, bool update)
    {
		m_CellsWithTrees.Add(hex.m_MyKey);
    }

	void RemoveTreeModelFromHex(PointInfoSkirt hex)
	{
		m_CellsWithTrees.Remove(hex.m_MyKey);
	}

	/// <summary>
	/// Makes the tree sets match the tree field of each cell. A hex that already has a tree only
	/// has its type changed, and a hex without one in the data loses its tree. Afterwards the
	/// per-type counts are rebuilt from scratch from m_TreesInHex.
	/// </summary>
	void PlaceTreesForEditorNow(JSONArray jArr, List<int> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
           int data = jArr[i].AsInt;
           int tree = GetTree(data);
            PointInfoSkirt hex = GetHexForKey(list[i]) as PointInfoSkirt;
			if (tree != 0)
			{
				if (!m_CellsWithTrees.Contains(hex.m_MyKey))
				{
					AddTreeModelToHex(hex, tree, false);
					m_TreesInHex.Add(hex.m_MyKey, tree);
				}
				else
					m_TreesInHex[hex.m_MyKey] = tree;
			}
			else if (m_CellsWithTrees.Contains(hex.m_MyKey))
			{
				RemoveTreeModelFromHex(hex);
				m_TreesInHex.Remove(hex.m_MyKey);
			}
		}
        for (int i = 0; i < m_CurrentTreesCountPerType.Length; i++)
            m_CurrentTreesCountPerType[i] = 0;
        foreach (var kvp in m_TreesInHex)
            m_CurrentTreesCountPerType[kvp.Value - 1]++;
    }

    /// <summary>
    /// index is a tree type numbered from 1. The search goes forward from type index+1 to 20, then
    /// wraps to types 1 through index-1. If every type is at its limit, it returns index. Example:
    /// index 20 skips the first loop and then checks types 1 to 19.
    /// </summary>
    public int GetNextAvailableTree(int index = 1)
    {
        for (int i = index; i < m_CurrentTreesCountPerType.Length; i++)
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        for (int i = 0; i < (index - 1); i++)
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        return index;
    }

    /// <summary>
    /// Mirror of GetNextAvailableTree: it checks types index-1 down to 1, then 20 down to index+1,
    /// and falls back to index.
    /// </summary>
    public int GetPreviosAvailableTree(int index = 1)
    {
        for (int i = index - 2; i >= 0; i--)
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        for (int i = m_CurrentTreesCountPerType.Length - 1; i >= index; i--)
            if (m_CurrentTreesCountPerType[i] < MaxTreesEachType)
                return i + 1;
        return index;
    }



    /// <summary>
    /// Sets both the amount restored on every reload and the current amount.
    /// </summary>
    public void SetEnergy(int energy) { m_InitialEnergyCount = energy; EnergyCount = energy; }
    public bool AreThereAnyChanges()
    {
        return m_StoryInfo.Count > 0;
    }

    private void ClearStoryInfo()
    {
        m_StoryInfo.Clear();
        ClearEnergyHistory();
    }   
    void RemoveStory(int index)
    {
        if (index >= 0 && m_StoryInfo.Count > index)
            m_StoryInfo.RemoveAt(index);
    }

    void AddStoryInfo(StoryInfo info)
    {
        m_StoryInfo.Add(info);
    }

    public JSONClass GetUpdates()
    {
        return m_JsonWithChanges;
    }

   

    /// <summary>
    /// Breadth-first search that starts at endPoint and expands one ring at a time, but only into
    /// hexes whose code in newValues has the road bit. dict records, for each reached key, the
    /// neighbour it was reached from, which is one step closer to endPoint. endPoint itself does
    /// not need to be a road.
    /// </summary>
    protected bool FindPathBetweenPoints(ref List<int> start, int endPoint, JSONArray newValues)
    {
        var dict = new Dictionary<int, int>();
        List<int> prev = new List<int>();
        List<int> next = new List<int>();
        dict.Add(endPoint, endPoint);
        prev.Add(endPoint);
        while (prev.Count != 0)
        {
            foreach (var key in prev)
            {
                PointInfoSkirt loop = GetHexForKey(key) as PointInfoSkirt;
                foreach (var connected in loop.m_ConnectedHex)
                    if (!dict.ContainsKey(connected.m_MyKey) && !next.Contains(connected.m_MyKey))
                    {
                        if (GetRoad(newValues[m_HexKeysToOrder[connected.m_MyKey]].AsInt))
                        {
                            next.Add(connected.m_MyKey);
                            dict.Add(connected.m_MyKey, key);
                        }
                    }
            }
            // Once start[0] is reached, the predecessor links are followed and appended until
            // endPoint, so start ends up holding the whole route from start to endPoint. It
            // returns false if the road network runs out first.
            if (dict.ContainsKey(start[0]))
            {
                while (true)
                {
                    int pos = dict[start[start.Count-1]];
                    start.Add(pos);
                    if (pos == endPoint) break;
                }
                return true;
            }
            // Swaps the two ring lists so the new ring is searched next. The old ring is then
            // cleared and used to collect the following ring.
            var bufferList = next;
            next = prev;
            prev = bufferList;
            next.Clear();
        }
        return false;
    }
    /// <summary>
    /// Does nothing when there are no undo steps. Otherwise it reloads the original cells, then
    /// drops the pending changes, the undo steps and the energy record, and leaves edit mode.
    /// </summary>
    public void RevertEverything()
    {
        if (AreThereAnyChanges())
        {
            ApplyLandScapeJson(m_OriginalCells);
            m_JsonWithChanges.Clear();
            ClearStoryInfo();
            ApplyVertexData();
			ResetEditor();
		}
    }
    int GetValueForIndex(int index) { return m_MyCells[index].AsInt; }
    /// <summary>
    /// Keeps m_JsonWithChanges limited to real differences: a cell edited back to its original
    /// value is removed from it.
    /// </summary>
    void SetValueForIndex(int index, int value) {
        m_MyCells[index].AsInt = value;
        var stringKey = index.ToString();
        if (m_OriginalCells[index].AsInt != value)
            m_JsonWithChanges[stringKey].AsInt = value;
        else if (m_JsonWithChanges.ContainsKey(stringKey))
            m_JsonWithChanges.Remove(stringKey);
    }
    /// <summary>
    /// Rebuilds the cell code from the hex's live state, including its tree, and compares it with
    /// the stored working value. Only a real change is recorded and stored, so an edit that ends in
    /// the same state leaves no undo step.
    /// </summary>
    void UpdateValueForHex(PointInfoSkirt hex, int price)
    {
        int index = m_HexKeysToOrder[hex.m_MyKey];
        int prev = GetValueForIndex(index);
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        int curr = GetCodeForInfo(tree, hex.m_HexHeight, IsRoad(hex.m_MyKey), hex.m_GridType, IsHexAvailable(hex));
        if (prev != curr)
        {
            //add to story list
            if (!m_Undoing)
            {
                // The undo list holds at most 200 steps. When it is full, the oldest step is
                // dropped.
                if (m_StoryInfo.Count >= StoryMaxSize)
                    RemoveStory(0);
                StoryInfo info;
                info.m_Hex = hex;
                info.m_PreviosValue = prev;
                info.m_NewValue = curr;
                AddStoryInfo(info);

            }
            SetValueForIndex(index, curr);
        }
    }

    /// <summary>
    /// Sums the per-cell prices over two arrays in the same order. newValues needs at least as many
    /// entries as oldValues.
    /// </summary>
    public static int GetTotalEnergyPrice(JSONArray oldValues, JSONArray newValues)
    {
        int total = 0;
        for (int i = 0; i < oldValues.Count; i++)
            total += GetEnergyPrice(oldValues[i].AsInt, newValues[i].AsInt);
        return total;
    }
    int GetEnergyPrice(PointInfoSkirt hex, int newValue)
    {
        int index = m_HexKeysToOrder[hex.m_MyKey];
        return GetEnergyPrice(m_OriginalCells[index].AsInt, newValue);
    }

    /// <summary>
    /// Price is the absolute height change, plus 1 each for a change in road, availability, grid
    /// type, or whether a tree is present. Example: height 0 to 2 with a new grid type costs 3.
    /// Changing from one tree type to another costs nothing.
    /// </summary>
    static int GetEnergyPrice(int oldValue, int newValue)
    {
        int result = 0;
        int oldHeight = GetHeight(oldValue);
        int newHeight = GetHeight(newValue);
        result += Mathf.Abs((oldHeight - newHeight));
        bool oldRoad = GetRoad(oldValue);
        bool newRoad = GetRoad(newValue);
        if (oldRoad != newRoad)
            result += Energy_ChangeRoad;
        bool oldAvailable = GetAvailability(oldValue);
        bool newAvailable = GetAvailability(newValue);
        if (oldAvailable != newAvailable)
            result += Energy_ChangeRoad;
        HexGridSphere.GridType oldGrid = GetGridType(oldValue);
        HexGridSphere.GridType newGrid = GetGridType(newValue);
        if (oldGrid != newGrid)
            result += Energy_ChangeTexture;
        int oldTree = GetTree(oldValue);
        int newTree = GetTree(newValue);
        if ((oldTree == 0 && newTree != 0) || (oldTree != 0 && newTree == 0))
            result += Energy_ChangeTree;
        return result;
    }
    /// <summary>
    /// Undoes the newest step by replaying each differing field through the Edit_ methods, so the
    /// mesh and the energy follow the same rules as a normal edit.
    /// </summary>
    public void UndoOperation()
    {
        if (m_StoryInfo.Count > 0)
        {
            var action = m_StoryInfo[m_StoryInfo.Count - 1];
            int index = m_HexKeysToOrder[action.m_Hex.m_MyKey];
            int prev = action.m_PreviosValue;
            int next = action.m_NewValue;
            // The flag must be set before the Edit_ calls, because each of them calls
            // UpdateValueForHex and would otherwise push a new undo step.
            m_Undoing = true;
            if(next != GetValueForIndex(index))
                Debug.LogError("Something wend wrong with undo for " + action.m_Hex.m_MyKey);
            Errors error;
            int prevHeight = GetHeight(prev);
            int nextHeight = GetHeight(next);
            if (prevHeight != nextHeight)
            {
                // Passes the height difference, so a step that raised a hex from 0 to 1 becomes a
                // change of -1.
                error = Edit_ChangeHeight(action.m_Hex, (prevHeight - nextHeight));
                if (error != 0)
                    Debug.LogError("Error in undoing Height " + error);

            }
            bool prevVal = GetRoad(prev);
            bool nextVal = GetRoad(next);
            if (prevVal != nextVal)
            {
                error = Edit_ChangeRoad(action.m_Hex);
                if (error != 0)
                    Debug.LogError("Error in undoing Road " + error);
            }
            bool prevAvailable = GetAvailability(prev);
            bool nextAvailable = GetAvailability(next);
            if(prevAvailable != nextAvailable)
            {
                error = Edit_ChangeAvailability(action.m_Hex);
                if (error != 0)
                    Debug.LogError("Error in undoing Road " + error);
            }
            HexGridSphere.GridType prevGrid = GetGridType(prev);
            HexGridSphere.GridType nextGrid = GetGridType(next);
            if (prevGrid != nextGrid)
            {
                error = Edit_ChangeGridType(action.m_Hex, prevGrid);
                if (error != 0)
                    Debug.LogError("Error in undoing Grid " + error);
            }
            int prevTreeType = GetTree(prev);
            int nextTreeType = GetTree(next);
            if (prevTreeType != nextTreeType)
            {
                error = Edit_Tree(action.m_Hex, prevTreeType);
                if (error != 0)
                    Debug.LogError("Error in undoing Tree " + error);
            }
            

            // Writes the hex's final restored state into the working cells. The step that was just
            // undone is removed afterwards.
            UpdateValueForHex(action.m_Hex, 0);
            RemoveStory(m_StoryInfo.Count - 1);
            m_Undoing = false;
			if (!AreThereAnyChanges())
				ResetEditor();
		}
    }

    /// <summary>
    /// Fails only when a positive count is more than the current energy. A negative count is a
    /// refund: with 5 energy, a count of -2 leaves 7.
    /// </summary>
    bool TryToTakeEnergy(int count)
    {
        if (EnergyCount < count && count > 0)
            return false;
        EnergyCount -= count;
        return true;
    }
    /// <summary>
    /// Charges only the difference between the new price and what this cell has already paid.
    /// Example: raising a hex from 0 to 1 pays 1, raising it to 2 pays 1 more, and lowering it back
    /// to 1 refunds 1.
    /// </summary>
    Errors TryToTakeEnergy(PointInfoSkirt hex, int tree, int height, bool road, HexGridSphere.GridType type, bool available)
    {
        int val = GetCodeForInfo(tree, height, road, type, available);
        int energy = GetEnergyPrice(hex, val);
        int diff = energy - m_EnergyPricePerCell[hex.m_MyKey];
        if (!TryToTakeEnergy(diff))
            return Errors.NoEnoughEnergy;
        m_EnergyPricePerCell[hex.m_MyKey] = energy;
        return Errors.None;
    }
    public enum EditMode
    {
        None = 0,
        Landscape,
        LandscapeAlt,
        AddTree,
        RemoveTree,
        TextureSelection,
        Texture,
        Road,
        Availability,
        Count,
    }
    public enum Errors
    {
        None = 0,
        CantUseThisTextureForMountain,
        CantUseThisTextureForValley,
        CantAddRoadOnMountain,
        ThisFeatureIsInDevelopment,
        TheMoutainIsTooHigh,
        CantAddRoadOnPentagon,
        CantAddRoadOnTree,
        CantPlaceTreeOnRoad,
        MaximumTreeTypeReached,
        NoEnoughEnergy,
        CantDoThatOnBuildings,
    }
    /// <summary>
    /// Allowed heights are 0 through 2. The price is worked out with the road removed and the grid
    /// type picked for the new height, and an existing road is cleared before the height animation
    /// starts.
    /// </summary>
    public Errors Edit_ChangeHeight(PointInfoSkirt hex, int value)
    {
        if (hex.m_HexHeight + value > MaxHeightAvailable)
            return Errors.TheMoutainIsTooHigh;
        if (hex.m_HexHeight + value < 0)
            return Errors.ThisFeatureIsInDevelopment;
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors error = TryToTakeEnergy(hex, tree, hex.m_HexHeight + value, false,
                                                   GetGridTypeForHeight(hex.m_HexHeight + value), IsHexAvailable(hex));
        if (error != 0)
            return error;
        {
            if (IsRoad(hex.m_MyKey))
                ChangeRoad(hex, null, true);
            ChangeHeightWithAnimation(hex, value);
        }
        UpdateValueForHex(hex, Mathf.Abs(value) /* cost value is always positive */);

        return Errors.None;
    }
    /// <summary>
    /// Roads need a height of 0 or less, six corners (a hex with fewer points is rejected as a
    /// pentagon) and no tree. The call toggles the road.
    /// </summary>
    public Errors Edit_ChangeRoad(PointInfoSkirt hex)
    {
        if (hex.m_HexHeight > 0)
            return Errors.CantAddRoadOnMountain;
        if (hex.m_PointsCount < 6)
            return Errors.CantAddRoadOnPentagon;
        if (m_TreesInHex.ContainsKey(hex.m_MyKey))
            return Errors.CantAddRoadOnTree;
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors error = TryToTakeEnergy(hex, tree, hex.m_HexHeight, !IsRoad(hex), hex.m_GridType, IsHexAvailable(hex));
        if (error != 0)
            return error;
        ChangeRoad(hex, null, true);
        UpdateValueForHex(hex, Energy_ChangeRoad);
        return Errors.None;
    }

    public Errors Edit_ChangeAvailability(PointInfoSkirt hex)
    {
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors error = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), hex.m_GridType, !IsHexAvailable(hex));
        if (error != 0)
            return error;
        ChangePointAvailability(hex);
        UpdateValueForHex(hex, Energy_ChangeRoad);
        return Errors.None;
    }
    /// <summary>
    /// Low hexes (height 0 or less) reject Sand, Mountain and Mountain2. Raised hexes accept only
    /// Grass and Mountain.
    /// </summary>
    public Errors Edit_ChangeGridType(PointInfoSkirt hex, HexGridSphere.GridType gridType)
    {
        if (hex.m_HexHeight <= 0)
        {
            switch (gridType)
            {
                case GridType.Sand:
                case GridType.Mountain:
                case GridType.Mountain2:
                    return Errors.CantUseThisTextureForValley;
            }
        }
        else
        {
            switch (gridType)
            {
                case GridType.Grass:
                case GridType.Mountain:
                    break;
                default:
                    return Errors.CantUseThisTextureForMountain;
            }
        }
        int tree = m_TreesInHex.ContainsKey(hex.m_MyKey) ? m_TreesInHex[hex.m_MyKey] : 0;
        Errors error = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex), gridType, IsHexAvailable(hex));
        if (error != 0)
            return error;
        ChangeTexture(hex, gridType);
        UpdateValueForHex(hex, Energy_ChangeRoad);

        return Errors.None;
    }
    /// <summary>
    /// Three cases. Clearing an existing tree is charged and removes it. Swapping to another type
    /// only checks the per-type limit, since the price ignores the type. Planting on an empty hex
    /// checks the limit and the road, then charges. The same type, or 0 on an empty hex, returns
    /// None without changes.
    /// </summary>
    public Errors Edit_Tree(PointInfoSkirt hex, int tree)
    {
        if (m_TreesInHex.ContainsKey(hex.m_MyKey))
        {
            if (tree != m_TreesInHex[hex.m_MyKey])
            {
                //paid tree removing
                if (tree == 0)
                {
                    //paid energy for this change on hex
                    Errors e = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex),
                                               hex.m_GridType, IsHexAvailable(hex));
                    if (e != 0) return e;
					m_CurrentTreesCountPerType[m_TreesInHex[hex.m_MyKey] - 1]--;
					m_TreesInHex.Remove(hex.m_MyKey);
					RemoveTreeModelFromHex(hex);
					UpdateValueForHex(hex, Energy_FreeCell);
				}
                else
                {
                    // The limit is checked before the old type's count is decremented, so the new
                    // type must already have a free slot.
                    if (m_CurrentTreesCountPerType[tree - 1] >= MaxTreesEachType)
                        return Errors.MaximumTreeTypeReached;
                    m_CurrentTreesCountPerType[m_TreesInHex[hex.m_MyKey] - 1]--;
                    m_CurrentTreesCountPerType[tree - 1]++;
                    m_TreesInHex[hex.m_MyKey] = tree;
                    UpdateValueForHex(hex, 0);
                }
            }
        }
        else if (tree != 0)
        {
            //paid tree creating
                if (m_CurrentTreesCountPerType[tree - 1] >= MaxTreesEachType)
                    return Errors.MaximumTreeTypeReached;
            if (IsRoad(hex))
                return Errors.CantPlaceTreeOnRoad;
            //paid energy for this change on hex
            Errors e = TryToTakeEnergy(hex, tree, hex.m_HexHeight, IsRoad(hex),
                                       hex.m_GridType, IsHexAvailable(hex));
            if (e != 0) return e;
            AddTreeModelToHex(hex, tree, true);
            m_TreesInHex.Add(hex.m_MyKey, tree);
            m_CurrentTreesCountPerType[tree - 1]++;
            UpdateValueForHex(hex, Energy_ChangeTree);
        }
        
        return Errors.None;
    }


    public EditMode m_EditMode { get; private set; }
    bool m_AlternativeClick;
    bool m_RightClickLast;
    bool m_TouchStarted;
    float m_StartTouchTime;
    Vector3 m_TotalDeltaMove;
    Vector3 m_LastTouchPosition;
    /// <summary>
    /// LandscapeAlt is stored as Landscape with the alternative-click flag set. Every other mode
    /// clears that flag.
    /// </summary>
    public void ChangeMode(EditMode mode)
    {
        if (mode == EditMode.LandscapeAlt)
        {
            mode = EditMode.Landscape;
            m_AlternativeClick = true;
        }
        else 
            m_AlternativeClick = false;
        m_EditMode = mode;
    }
    public void ResetEditor()
    {
        ChangeMode(EditMode.None);
    }
    HexGridSphere.GridType m_ActiveTexture;
    public void ChangeActiveTexture(HexGridSphere.GridType gridType)
    {
        m_ActiveTexture = gridType;
        ChangeMode(EditMode.Texture);
    }

    /// <summary>
    /// Ends the current touch. The alternative-click flag is cleared only when the last click was a
    /// right click.
    /// </summary>
    void StopRightClicks()
    {
        m_TouchStarted = false;
        if (m_RightClickLast)
        {
            m_AlternativeClick = false;
            m_RightClickLast = false;
        }
    }
}
