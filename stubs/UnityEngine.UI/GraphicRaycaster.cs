// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): the component a canvas needs to receive pointer input; only its enabled flag is used.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
