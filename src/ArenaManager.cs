using System.Collections;
using UnityEngine;

public class ArenaManager
{
    private const float SearchTime = 2f;

    private GameManager m_GameManager;
    private Coroutine m_Search;

    public ArenaManager(GameManager gameManager)
    {
        m_GameManager = gameManager;
    }

    public void StartArenaSearch()
    {
        CancelArena();
        Debug.Log("Arena: searching for an opponent");
        m_Search = m_GameManager.StartCoroutine(SearchForOpponent());
    }

    public void CancelArena()
    {
        if (m_Search != null)
        {
            Debug.Log("Arena: search cancelled");
            m_GameManager.StopCoroutine(m_Search);
            m_Search = null;
        }
    }

    private IEnumerator SearchForOpponent()
    {
        yield return new WaitForSeconds(SearchTime);
        m_Search = null;
        m_GameManager.StartArenaBattle();
    }
}
