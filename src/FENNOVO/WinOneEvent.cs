using UnityEngine;

namespace FENNOVO
{
    /// <summary>
    /// The window of one event; while an event's icon is set here, resources fly with that icon.
    /// </summary>
    public class WinOneEvent : GUIWindow
    {
        public static Sprite m_EventIconSprite;
    }
}
