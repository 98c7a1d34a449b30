/*
 * Places a team's spawn points on a spherical planet. Awake records the starting position and
 * rotation of every mob spawn and of this object itself. UpdateLocations later treats those
 * recorded positions as directions from a planet center. It moves this object onto a sphere of the
 * given radius and turns it and every mob spawn toward a target point, while mob spawn positions
 * stay where they are.
 */
using UnityEngine;

public class TeamRespawnLocation : TransformBase
{
    #region Public interface
    public Transform[] m_MobsRespawn;
    public int[] m_HeroesInLine;

    private Vector3[] m_InitialPos;
    private Quaternion[] m_InitialRotation;

    public int GetLineBySlot(int slot)
    {
        for (int i = 0; i < m_HeroesInLine.Length; i++)
        {
            if (slot < m_HeroesInLine[i]) return i + 1;
            slot = slot - m_HeroesInLine[i];
        }
        return 1;
    }

    protected override void Awake()
    {
        base.Awake();

        // Each array gets one extra entry; the last index holds this object's own transform, after
        // all mob spawns.
        m_InitialPos = new Vector3[m_MobsRespawn.Length + 1];
        m_InitialRotation = new Quaternion[m_MobsRespawn.Length + 1];
        for (int i = 0; i < m_MobsRespawn.Length; i++)
        {
            m_InitialPos[i] = m_MobsRespawn[i].position;
            m_InitialRotation[i] = m_MobsRespawn[i].rotation;
        }
        int index = m_InitialPos.Length - 1;
        m_InitialPos[index] = m_Transform.position;
        m_InitialRotation[index] = m_Transform.rotation;
    }

    public void UpdateLocations(Vector3 planetCenter, float radius, Vector3 lookAt)
    {
        int index = m_InitialPos.Length - 1;
        Vector3 oldNormal = (m_InitialPos[index] - planetCenter).normalized;
        m_Transform.position = planetCenter + oldNormal * radius;
        m_Transform.rotation = Quaternion.LookRotation(PrefabManager.GetLookVectorProjection((lookAt - m_Transform.position), oldNormal), oldNormal);
        bool firstTrasformIsAlreadyProcessed = false;
        Vector3 vectorUp = Vector3.zero;
        for (int i = 0; i < m_MobsRespawn.Length; i++)
        {
            oldNormal = (m_InitialPos[i] - planetCenter).normalized;
            if (!firstTrasformIsAlreadyProcessed)
            {
                firstTrasformIsAlreadyProcessed = true;
                // Every spawn uses the direction from the first spawn to lookAt, so they all face
                // the same way, each projected onto its own recorded up normal.
                vectorUp = lookAt - m_MobsRespawn[i].position;
            }
            m_MobsRespawn[i].rotation = Quaternion.LookRotation(PrefabManager.GetLookVectorProjection(vectorUp, oldNormal), oldNormal);
        }
    }
    #endregion
}
