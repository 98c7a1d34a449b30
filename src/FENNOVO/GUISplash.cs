using UnityEngine;

namespace FENNOVO
{
    public class GUISplash : MonoBehaviour
    {
        public GameObject m_MainPicture;
        public GameObject m_TravelPicture;

        public void ShowMainPicture()
        {
            gameObject.SetActive(true);
            m_MainPicture.SetActive(true);
            m_TravelPicture.SetActive(false);
        }

        public void ShowTravelPicture()
        {
            gameObject.SetActive(true);
            m_MainPicture.SetActive(false);
            m_TravelPicture.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
