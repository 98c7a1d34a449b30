/*
 * Builds the planet, derives a road graph from its hex grid, decorates it with trees and walks the
 * game manager along random road paths. Setup runs in stages: the constructor waits for the grid's
 * ready callback, and CalculateRoads then builds m_AllRoads, places the game manager and waits for
 * the player to load. Only after that are the skin, material and trees applied. Navigation state
 * is shared across paths: m_LastPoint and m_NextPoint carry the end position and heading from one
 * path into the next, and m_IgnoredCells keeps recent cells so paths do not turn back. Update
 * advances the walk one frame at a time, so m_AllRoads must exist before CreatePath or Update run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WorldController
{
    #region Public atributes
    private PrefabManager.PrefabInfoWithComponent<HexGridEditable> m_Planet;
    private PrefabManager.PrefabInfoMaterial m_PlanetMaterial;
    private MeshRenderer m_PlanetMeshRenderer;
    private GameManager m_GameManager;
    private Transform m_StaticTrm;
    #endregion
    #region Debug atributes
    private UnityAction m_ReadyCallback;
    /// <summary>
    /// Road graph keyed by cell key, filled in CalculateRoads; every navigation method looks cells
    /// up here.
    /// </summary>
    private Dictionary<int, HexCell> m_AllRoads;
    #endregion
    #region Common atributes
    private const int c_ObsctaleId = 3;
    /// <summary>
    /// Key of the cell the next path starts from; together with m_NextPoint it carries the heading
    /// between walks, and a zero m_NextPoint means no heading.
    /// </summary>
    private int m_LastPoint;
    private int m_NextPoint;
    #endregion
    /// <summary>
    /// Holds the keys of road cells reachable from the main house through connected roads, the main
    /// house included; PutGMAtRandomLocation skips these.
    /// </summary>
    private Dictionary<int, int> m_IsolatedRoads;
    /// <summary>
    /// Quality flag flipped by SwitchQuality and pushed to every placed tree group.
    /// </summary>
    private bool Low = true;

    #region Public interface
    /// <summary>
    /// Respawns are placed with the planet center one radius below the origin, and road calculation
    /// is deferred until the hex grid reports ready.
    /// </summary>
    public WorldController(GameManager gameManager, UnityAction readyCallback)
    {
        m_GameManager = gameManager;
        m_ReadyCallback = readyCallback;
        m_Planet = PrefabManager.GetPlanet(m_GameManager.m_PlanetLocation, this);
        m_PlanetMeshRenderer = m_Planet.m_GameObject.GetComponent<MeshRenderer>();
        m_GameManager.UpdateRespawns(-Vector3.up * m_Planet.m_Component.m_PlanetRadius, m_Planet.m_Component.m_PlanetRadius);
        m_Planet.m_Component.m_ReadyCallback += CalculateRoads;

        // Parent for tree groups; its identity local transform makes a group's localPosition equal
        // to a planet-local cell center.
        GameObject go = new GameObject("Static");
        m_StaticTrm = go.transform;
        m_StaticTrm.parent = m_Planet.m_Transform;
        PrefabManager.MakeTransformIdentity(m_StaticTrm);
    }

    #region wold environment
    /// <summary>
    /// The previous material, if any, is returned to PrefabManager with DestroyImmediately before a
    /// new one is fetched and assigned as sharedMaterial.
    /// </summary>
    public void ApplyMaterial()
    {
        if (m_PlanetMaterial != null)
        {
            m_PlanetMaterial.m_ReturnBehaviour = PrefabManager.ReturnBehaviour.DestroyImmediately;
            m_PlanetMaterial.ReturnPrefab(this);
        }
        m_PlanetMaterial = PrefabManager.GetPlanetMaterial(this);
        m_PlanetMeshRenderer.sharedMaterial = m_PlanetMaterial.m_Material;
    }
    #endregion
    #region Debug and pathFinding
    /// <summary>
    /// Depth-first flood fill over road cells: each unvisited road neighbour is recorded before
    /// recursing, so the ContainsKey check stops revisits. Recursion depth grows with the length of
    /// the connected road chain.
    /// </summary>
    private void SearchForIsolatedCells(HexGridEditable hex, HexGridSphereWithSkirts.PointInfoSkirt sk)
    {
        for (int i = 0; i < sk.m_PointsCount; i++)
        {
            HexGridSphereWithSkirts.PointInfoSkirt conHex = sk.m_ConnectedHex[i];
            if (hex.IsRoad(conHex.m_MyKey))
            {
                if (!m_IsolatedRoads.ContainsKey(conHex.m_MyKey))
                {
                    m_IsolatedRoads.Add(conHex.m_MyKey, 0);

                    SearchForIsolatedCells(hex, conHex);
                }
            }
        }
    }
    /// <summary>
    /// Runs once when the grid is ready, because it unsubscribes itself first. Each road cell
    /// becomes a HexCell listing only its road neighbours, along with each neighbour's side index j
    /// so that opposite sides can be tested later.
    /// </summary>
    public void CalculateRoads()
    {
        HexGridEditable hex = m_Planet.m_Component;
        hex.m_ReadyCallback -= CalculateRoads;
        m_AllRoads = new Dictionary<int, HexCell>();
        m_LowTreeCells = new Dictionary<int, int>();
        List<int> allKeys = hex.GetSortedKeys();

        for (int i = 0; i < allKeys.Count; i++)
        {
            if (hex.IsRoad(allKeys[i]))
            {
                HexCell newCell = new HexCell();
                HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt = hex.GetHexForKey(allKeys[i]) as HexGridSphereWithSkirts.PointInfoSkirt;
                newCell.m_CellId = pointInfoSkirt.m_MyKey;
                for (int j = 0; j < pointInfoSkirt.m_PointsCount; j++)
                {
                    int key = pointInfoSkirt.m_ConnectedHex[j].m_MyKey;
                    if (hex.IsRoad(key))
                    {
                        newCell.m_ConnectedCells.Add(key);
                        newCell.m_CellsIndexes.Add(j);
                    }
                }
                m_AllRoads.Add(newCell.m_CellId, newCell);
                // Cells that branch (more than two road neighbours) or bend (no opposite pair)
                // mark all their neighbours, road or not, in m_LowTreeCells; those cells later get
                // tree groups 11 to 20 instead of 1 to 10.
                if (newCell.m_CellsIndexes.Count > 2 || !newCell.HasDirectMove())
                {
                    for (int j = 0; j < pointInfoSkirt.m_PointsCount; j++)
                    {
                        int key = pointInfoSkirt.m_ConnectedHex[j].m_MyKey;
                        if (!m_LowTreeCells.ContainsKey(key))
                        {
                            m_LowTreeCells.Add(key, 0);
                        }
                    }
                }
            }
        }
        // The seed is added before recursing so the flood fill never revisits the main house.
        m_IsolatedRoads = new Dictionary<int, int>();
        m_IsolatedRoads.Add(hex.m_MainHouse, 0);
        SearchForIsolatedCells(hex, hex.GetHexForKey(hex.m_MainHouse) as HexGridSphereWithSkirts.PointInfoSkirt);

        // The game manager needs the finished road graph, and the ready callback fires once and is
        // then cleared.
        PutGMAtRandomLocation(m_GameManager.m_Transform);
        m_GameManager.GetEventManager().AddPlayerWasLoadedListener(PlayerWasInitialized);
        
        if (m_ReadyCallback != null)
        {
            m_ReadyCallback.Invoke();
            m_ReadyCallback = null;
        }
    }
    #region Pairing tile
    /// <summary>
    /// Wraps rotation into 0..count-1 in place through ref, then faces the midpoint of the edge
    /// between corners rotation and rotation+1, wrapping to 0. On a hexagon, rotation 7 becomes 1
    /// and the target is the middle of corners 1 and 2.
    /// </summary>
    public Quaternion GetRotation(HexGridSphere.PointInfo point, ref byte rotation)
    {
        byte talesCount = (byte)point.m_PointsCount;
        rotation = (byte)(rotation % talesCount);
        return Quaternion.LookRotation(PrefabManager.GetLookVectorProjection((point.m_PointsAround[rotation] + point.m_PointsAround[(rotation < talesCount - 1) ? (rotation + 1) : 0]) * 0.5f - point.m_RealCenterPoint, point.m_NormalPoint), m_Planet.m_Component.GetVectorUp(point.m_CenterPoint));
    }
    /// <summary>
    /// Group numbers map to blocks of eight: group 1 gives type 1, subtype 7; group 11 gives type
    /// 2, subtype 5; group 20 gives type 3, subtype 4.
    /// </summary>
    protected void PutMaskForTheEnvGroup(HexGridSphere.PointInfo point, byte rotation, int groupNum, bool updateInstantly = true)
    {
        int type = 1 + (groupNum - 1) / 8;
        int subType = 7 - ((groupNum - 1) % 8);

        m_Planet.m_Component.ApplyNewMaskOnHex(point, type, subType, HexGridSphere.GridType.Dirt, HexGridSphere.GridType.Sand, rotation, updateInstantly);
    }
    #endregion
    public void SwitchQuality()
    {
        Low = Low ? false : true;
        for (int i = 0; i < m_AllTrees.Count; i++)
        {
            m_AllTrees[i].m_Component.SetLowQuality(Low);
        }
    }

    #region Environment generation
    private List<PrefabManager.PrefabInfoWithComponent<LODObject>> m_AllTrees = new List<PrefabManager.PrefabInfoWithComponent<LODObject>>();
    private Dictionary<int, int> m_LowTreeCells;
    /// <summary>
    /// Each tree cell gets a random group, a random rotation of 0..5 and a scale of a quarter of
    /// its first edge length. Masks are queued with updateInstantly false and flushed once by
    /// UpdateAllMasks after the loop.
    /// </summary>
    private void PlaceRandomTrees()
    {
        HexGridEditable hex = m_Planet.m_Component;
        Transform planetTrm = hex.transform;
        for (int i = 0; i < hex.m_CellsWithTrees.Count; i++)
        {
            int GroupRandom;
            if (m_LowTreeCells.ContainsKey(hex.m_CellsWithTrees[i]))
                GroupRandom = UnityEngine.Random.Range(11, 21);
            else
                GroupRandom = UnityEngine.Random.Range(1, 11);

            HexGridSphere.PointInfo point = hex.GetHexForKey(hex.m_CellsWithTrees[i]);
            PrefabManager.PrefabInfoWithComponent<LODObject> treeGroup = PrefabManager.GetInstantiatedEnvGroup(GroupRandom, m_StaticTrm);
            treeGroup.m_Transform.localPosition = point.m_RealCenterPoint;
            treeGroup.m_Transform.up = point.m_NormalPoint;

            byte rotation = (byte)UnityEngine.Random.Range(0, 6);
            // The ref argument wraps rotation for five-sided cells, and that wrapped value is what
            // the ground mask receives, so the tree and mask agree.
            treeGroup.m_Transform.localRotation = GetRotation(point, ref rotation);
            treeGroup.m_Transform.localScale = PrefabManager.Vector3One * ((point.m_PointsAround[1] - point.m_PointsAround[0]).magnitude * 0.25f);

            PutMaskForTheEnvGroup(point, rotation, GroupRandom, false);

            treeGroup.m_ReturnBehaviour = PrefabManager.ReturnBehaviour.DestroyImmediately;
            m_AllTrees.Add(treeGroup);
        }
        m_Planet.m_Component.UpdateAllMasks();

        for (int i = 0; i < m_AllTrees.Count; i++)
        {
            m_AllTrees[i].m_Component.SetLowQuality(false);
        }
    }
    /// <summary>
    /// Every existing tree group is returned before the list is cleared and refilled, so reskinning
    /// does not stack trees; the atmosphere is then reinitialized from the planet radius and twice
    /// that radius.
    /// </summary>
    private void UpdateTrees()
    {
        Transform planetTrm = m_Planet.m_Component.transform;
        for (int i = 0; i < m_AllTrees.Count; i++)
        {
            m_AllTrees[i].m_Component.ClearHDAfterChecks();
            m_AllTrees[i].ReturnPrefab(m_StaticTrm);
        }
        m_AllTrees.Clear();
        PlaceRandomTrees();

        Color newColor = Color.white;
        newColor.a = 0f;
        float planetSize = m_Planet.m_Component.m_PlanetRadius;
        Atmosphere.Init(Color.white, newColor, planetSize, planetSize * 2f, m_Planet.m_Transform);
    }
    #endregion
    /// <summary>
    /// One-shot, since it removes itself: a player with m_TutorialNew set gets skin 3, anyone else
    /// their own planet, and the skin update waits until PrefabManager's buffer has loaded.
    /// </summary>
    private void PlayerWasInitialized(PlayerInfo pInfo)
    {
        m_GameManager.GetEventManager().RemovePlayerWasLoadedListener(PlayerWasInitialized);
        // Specify world skin
        PrefabManager.m_Instance.ChangePlanetSkin(pInfo.m_TutorialNew == null ? pInfo.GetPlayerPlanet() : 3);
        PrefabManager.WaitForBufferToLoad(UpdateWorldSkin);
    }
    /// <summary>
    /// The path and ignore list are cleared before relocating so the next path is not built from
    /// stale cells.
    /// </summary>
    public void UpdateWorldSkinAndPos()
    {
        ResetPath();
        PutGMAtRandomLocation(m_GameManager.m_Transform);
        UpdateWorldSkin();
    }
    private void UpdateWorldSkin()
    {
        ApplyMaterial();
        UpdateTrees();
    }
    #endregion
    #region Main character navigation
    private void ResetPath()
    {
        m_CurrentPathLength = 0;
        m_IgnoredCells.Clear();
        m_LastPoint = m_NextPoint = 0;
    }
    /// <summary>
    /// The path is built before heroes start, and the per-cell duration is passed so their walk
    /// matches the one-second-per-cell timing used by Update.
    /// </summary>
    public void StartWalking()
    {
        m_Walking = true;
        m_MovingPlane = true;
        m_Timer = 0;
        CreatePath();
        m_GameManager.ResetMyMonstersPosition();
        m_GameManager.StartAllHeroesWalking(WalkingDurationOneCell);
    }
    private void StopRunningAnimation()
    {
        m_GameManager.StopAllHeroesFromWalking();
    }
    /// <summary>
    /// m_ConnectedCells and m_CellsIndexes are parallel: position i holds a road neighbour's key
    /// and the side it sits on.
    /// </summary>
    private class HexCell
    {
        public int m_CellId;
        public List<int> m_ConnectedCells = new List<int>();
        public List<int> m_CellsIndexes = new List<int>();
        public HexCell() { }

        #region move functions
        /// <summary>
        /// True when two road neighbours sit on sides whose indexes differ by 3, which are opposite
        /// sides of a hexagon, so a walker can pass straight through. Sides 1 and 4 qualify, sides
        /// 1 and 3 do not.
        /// </summary>
        public bool HasDirectMove()
        {
            for (int i = 0; i < m_CellsIndexes.Count - 1; i++)
            {
                for (int j = i + 1; j < m_CellsIndexes.Count; j++)
                {
                    if (Mathf.Abs(m_CellsIndexes[i] - m_CellsIndexes[j]) == 3)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True if neighbour key has another road neighbour on its opposite side; returns false
        /// when key is not a road neighbour.
        /// </summary>
        public bool HasDirectMove(int key)
        {
            for (int i = 0; i < m_CellsIndexes.Count; i++)
            {
                if (m_ConnectedCells[i] == key)
                {
                    for (int j = 0; j < m_CellsIndexes.Count; j++)
                    {
                        if (Mathf.Abs(m_CellsIndexes[i] - m_CellsIndexes[j]) == 3)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares the sides of two neighbours; a key that is not found counts as side 0.
        /// </summary>
        public bool HasDirectMove(int key1, int key2)
        {
            int index1 = 0;
            int index2 = 0;
            for (int i = 0; i < m_CellsIndexes.Count; i++)
            {
                if (m_ConnectedCells[i] == key1)
                {
                    index1 = m_CellsIndexes[i];
                    break;
                }
            }
            for (int i = 0; i < m_CellsIndexes.Count; i++)
            {
                if (m_ConnectedCells[i] == key2)
                {
                    index2 = m_CellsIndexes[i];
                    break;
                }
            }

            return Mathf.Abs(index1 - index2) == 3;
        }
        #endregion
    }
    /// <summary>
    /// Time dt picks segment floor(dt) and the fraction within it. Once dt reaches the
    /// second-to-last step, it clamps to the end of the last segment, so with dt 2.4 and length 10
    /// the target is 40% from step 2 to step 3.
    /// </summary>
    private void CalculateGMPositionForTime(Transform trm, float dt)
    {
        int key = (int)(dt / WalkingDurationOneCell);
        int nextKey;
        float dLerp;
        if (key >= m_CurrentPathLength - 1)
        {
            nextKey = key;
            key--;
            dLerp = 1f;
        }
        else
        {
            nextKey = key + 1;
            dLerp = (dt - WalkingDurationOneCell * key) / WalkingDurationOneCell;
        }

        Vector3 curPos = Vector3.Lerp(m_PathStep[key].m_Pos, m_PathStep[nextKey].m_Pos, dLerp);
        Vector3 lookVector = m_PathStep[nextKey].m_Pos - m_PathStep[key].m_Pos;
        float dt2 = GameManager.m_LastDeltaTime * 10;
        // A lerp between two surface points cuts below the sphere, so the result is normalized and
        // then rescaled by the walking radius.
        curPos.Normalize();
        Quaternion newRot = Quaternion.LookRotation(PrefabManager.GetLookVectorProjection(lookVector, curPos), curPos);
        Vector3 oldPos = trm.localPosition;
        // The transform eases toward the target by ten times the frame delta instead of snapping
        // to it.
        trm.localPosition = Vector3.Lerp(trm.localPosition, curPos * GetRadiusForWalking(), dt2);
        trm.localRotation = Quaternion.Lerp(trm.localRotation, newRot, dt2);
    }

    /// <summary>
    /// Walkers travel 0.3 units inside the planet radius.
    /// </summary>
    private float GetRadiusForWalking()
    {
        return m_Planet.m_Component.m_PlanetRadius - 0.3f;
    }
    /// <summary>
    /// Fills indexes 0..m_CurrentPathLength inclusive; CreatePath lowers the length by one first,
    /// so this covers every step that was added.
    /// </summary>
    private void CalculatePosForAllPathKeys()
    {
        HexGridEditable hex = m_Planet.m_Component;
        for (int i = 0; i <= m_CurrentPathLength; i++)
        {
            m_PathStep[i].m_Pos = hex.GetHexForKey(m_PathStep[i].m_Key).m_CenterPoint * GetRadiusForWalking();
        }
    }
    public void PutGMAtRandomLocation(Transform trm)
    {
        int iter = 0;
        int itRandom = UnityEngine.Random.Range(0, m_AllRoads.Count - m_IsolatedRoads.Count - MaxPathLength);
        foreach (KeyValuePair<int, HexCell> pair in m_AllRoads)
        {
            if (m_IsolatedRoads.ContainsKey(pair.Key))
                continue;

            if (iter == itRandom)
            {
                if (pair.Value.m_ConnectedCells.Count > 2)
                {
                    // this is crossroads, we want it!!
                    m_LastPoint = pair.Key;
                    break;
                }
            }
            else
            {
                iter++;
            }
        }

        m_LastPoint = 16049915;
        m_NextPoint = 44051928;

        // Places trm at the start cell and faces it toward its first road neighbour, projected
        // onto the tangent plane there.
        HexCell nextCell = m_AllRoads[m_LastPoint];
        int nextPointKey = nextCell.m_ConnectedCells[0];
        HexGridEditable hex = m_Planet.m_Component;
        float newRadius = GetRadiusForWalking();
        Vector3 pos = hex.GetHexForKey(m_LastPoint).m_CenterPoint * newRadius;
        Vector3 nWhere = hex.GetHexForKey(nextPointKey).m_CenterPoint * newRadius;
        trm.position = pos;
        Vector3 normal = pos.normalized;
        trm.LookAt(pos + PrefabManager.GetLookVectorProjection(nWhere - pos, normal), normal);
    }

    /// <summary>
    /// Appends the first neighbour of lastCell that is not in the ignore list, scanning in a random
    /// direction; with directMove set, only neighbours that allow a straight pass-through count. If
    /// none qualifies, nothing is added and lastCell stays unchanged.
    /// </summary>
    private void AddNewCell(ref HexCell lastCell, bool directMove = false)
    {
        bool reverseSearch = UnityEngine.Random.value > 0.5f;
        for (int i = 0; i < lastCell.m_ConnectedCells.Count; i++)
        {
            int index = reverseSearch ? (lastCell.m_ConnectedCells.Count - i - 1) : i;
            int key = lastCell.m_ConnectedCells[index];
            if (directMove && !m_AllRoads[key].HasDirectMove())
                continue;

            bool without = true;
            for (int j = 0; j < m_IgnoredCells.Count; j++)
            {
                if (key == m_IgnoredCells[j])
                {
                    without = false;
                    break;
                }
            }
            if (without)
            {
                AddPathStep(key);
                lastCell = m_AllRoads[key];
                break;
            }
        }
    }
    /// <summary>
    /// First-in, first-out list of at most six keys, so a cell becomes usable again once six newer
    /// keys have been added.
    /// </summary>
    private void AddIgnorableCell(int key)
    {
        if (m_IgnoredCells.Count >= MaxCellsToIgnore)
        {
            m_IgnoredCells.RemoveAt(0);
        }
        m_IgnoredCells.Add(key);
    }
    /// <summary>
    /// Every step is also ignored, which keeps later steps from turning back onto it.
    /// </summary>
    private void AddPathStep(int key)
    {
        m_PathStep[m_CurrentPathLength].m_Key = key;
        AddIgnorableCell(key);
        m_CurrentPathLength++;
    }
    /// <summary>
    /// Ignores only the first neighbour that is neither goodWay nor already ignored. At a three-way
    /// cell entered from a, which is already ignored as a step, and leaving to b, this ignores c.
    /// </summary>
    private void IgnoreThirdWay(HexCell cell, int goodWay)
    {
        for (int j = 0; j < cell.m_ConnectedCells.Count; j++)
        {
            int ignoredKey = cell.m_ConnectedCells[j];
            if (goodWay != ignoredKey)
            {
                if (!m_IgnoredCells.Contains(ignoredKey))
                {
                    AddIgnorableCell(ignoredKey);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Starts at m_LastPoint and, if a heading exists, steps to m_NextPoint first, blocking the
    /// start cell's side branch.
    /// </summary>
    public void CreatePath()
    {
        m_CurrentPathLength = 0;
        AddPathStep(m_LastPoint);
        
        HexCell cellWithTwoWays = null;
        if (m_NextPoint != 0)
        {
            cellWithTwoWays = m_AllRoads[m_PathStep[m_CurrentPathLength - 1].m_Key];
            if (cellWithTwoWays.m_ConnectedCells.Count > 2)
            {
                IgnoreThirdWay(cellWithTwoWays, m_NextPoint);
            }

            AddPathStep(m_NextPoint);
            cellWithTwoWays = m_AllRoads[m_PathStep[m_CurrentPathLength - 1].m_Key];
        }

        HexCell lastCell = m_AllRoads[m_PathStep[m_CurrentPathLength - 1].m_Key];
        #region Search for direct move. No ignoring cell for third connection
        // The first extension prefers a neighbour that allows a straight pass-through; after it,
        // the previous cell's third way is ignored relative to where the path actually went.
        AddNewCell(ref lastCell, true);

        if (cellWithTwoWays != null)
        {
            if (cellWithTwoWays.m_ConnectedCells.Count > 2)
            {
                IgnoreThirdWay(cellWithTwoWays, lastCell.m_CellId);
            }
        }

        AddNewCell(ref lastCell);

        #endregion

        bool shouldAddNewCellStraightAway = true;
        List<int> possibleCells = new List<int>();
        // Follows plain two-way cells while they pass straight through. It stops at a bend, at
        // length 18, or after one step taken at a junction.
        while (true)
        {
            // Stopping at 18 leaves room for the up to two further steps this method can add
            // within the 20-entry array.
            if (m_CurrentPathLength >= MaxPathLength - 2)
                break;
            if (lastCell.m_ConnectedCells.Count == 2)
            {
                if (lastCell.HasDirectMove())
                {
                    AddNewCell(ref lastCell);
                }
                else
                {
                    break;
                }
            }
            else
            {
                // check, which one has a way through
                int comingFrom = m_PathStep[m_CurrentPathLength - 2].m_Key;
                possibleCells.Clear();
                for (int j = 0; j < lastCell.m_ConnectedCells.Count; j++)
                {
                    if (lastCell.m_ConnectedCells[j] != comingFrom)
                    {
                        possibleCells.Add(lastCell.m_ConnectedCells[j]);
                    }
                }
                // Got possible ways
                for (int i = possibleCells.Count - 1; i >= 0; i--)
                {
                    // A branch survives if this cell passes straight from comingFrom to it, or if
                    // the branch cell itself continues straight away from this cell.
                    if (!lastCell.HasDirectMove(comingFrom, possibleCells[i]))
                    {
                        HexCell incomCell = m_AllRoads[possibleCells[i]];
                        if (!incomCell.HasDirectMove(lastCell.m_CellId))
                        {
                            possibleCells.RemoveAt(i);
                        }
                    }
                }
                if (possibleCells.Count == 0)
                    break;
                int randomIndex = UnityEngine.Random.Range(0, possibleCells.Count);
                int nextPath = possibleCells[randomIndex];
                AddPathStep(nextPath);
                IgnoreThirdWay(lastCell, nextPath);
                lastCell = m_AllRoads[nextPath];
                // After a junction step, the extra step below is skipped only when the new cell is
                // a plain two-way cell.
                shouldAddNewCellStraightAway = lastCell.m_ConnectedCells.Count != 2;
                break;
            }
        }
        // Adds one more step that is not ignored, so the path ends one cell beyond where the
        // walker stops.
        if (shouldAddNewCellStraightAway)
        {
            for (int i = 0; i < lastCell.m_ConnectedCells.Count; i++)
            {
                if (!m_IgnoredCells.Contains(lastCell.m_ConnectedCells[i]))
                {
                    int addBlue = lastCell.m_ConnectedCells[i];
                    AddPathStep(addBlue);
                    lastCell = m_AllRoads[addBlue];
                    break;
                }
            }
        }

        // With six steps at indexes 0..5, the length becomes 5: the walker moves from 0 to 4,
        // faces 5, and the next path starts at 4 heading to 5.
        m_LastPoint = m_PathStep[m_CurrentPathLength - 2].m_Key;
        m_NextPoint = m_PathStep[m_CurrentPathLength - 1].m_Key;
        m_CurrentPathLength--;

        CalculatePosForAllPathKeys();
    }
    /// <summary>
    /// Moves the game manager until the timer reaches length minus one seconds, then detaches the
    /// camera, faces the look-ahead step, and stops the heroes' animation once all of them arrive.
    /// </summary>
    public void Update()
    {
        if (m_Walking)
        {
            if (m_MovingPlane)
            {
                m_Timer += GameManager.m_LastDeltaTime;
                CalculateGMPositionForTime(m_GameManager.m_Transform, m_Timer);
                if (m_Timer >= (m_CurrentPathLength - 1) * WalkingDurationOneCell)
                {
                    m_MovingPlane = false;
                    m_GameManager.DetachCamera();
                    int last = m_CurrentPathLength - 1;
                    int next = last + 1;
                    Vector3 lookVector = m_PathStep[next].m_Pos - m_PathStep[last].m_Pos;
                    Vector3 normal = m_GameManager.m_Transform.up;
                    m_GameManager.m_Transform.localRotation = Quaternion.LookRotation(PrefabManager.GetLookVectorProjection(lookVector, normal), normal);
                }
            }
            else
            {
                if (m_GameManager.AreAllHeroesAtPoint())
                {
                    m_Walking = false;
                    StopRunningAnimation();
                }
            }
        }
    }
    private struct PathStep
    {
        public Vector3 m_Pos;
        public int m_Key;
    }

    private const float WalkingDurationOneCell = 1f;
    private const int MaxPathLength = 20;
    private const int LongPathLength = 5;
    /// <summary>
    /// Fixed 20-entry buffer; m_CurrentPathLength counts the used entries.
    /// </summary>
    private PathStep[] m_PathStep = new PathStep[MaxPathLength];
    private int m_CurrentPathLength;

    private const int MaxCellsToIgnore = 6;
    private List<int> m_IgnoredCells = new List<int>(MaxCellsToIgnore);

    #region Vars for moving GameManager
    private float m_Timer;
    public bool m_Walking;
    private bool m_MovingPlane;
    #endregion
    #endregion
    #endregion
}
