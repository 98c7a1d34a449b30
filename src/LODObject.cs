using UnityEngine;

public class LODObject : MonoBehaviour
{
    public GameObject m_HighQuality;
    public GameObject m_LowQuality;

    public void SetLowQuality(bool low)
    {
        m_HighQuality.SetActive(!low);
        m_LowQuality.SetActive(low);
    }

    public void ClearHDAfterChecks()
    {
        m_HighQuality.SetActive(false);
    }
}
