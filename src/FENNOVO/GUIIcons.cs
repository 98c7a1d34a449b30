using UnityEngine;

namespace FENNOVO
{
    public class GUIIcons : MonoBehaviour
    {
    }
}
