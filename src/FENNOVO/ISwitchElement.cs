using UnityEngine;

namespace FENNOVO
{
    public interface ISwitchElement
    {
        RectTransform GetRectTransform();
    }
}
