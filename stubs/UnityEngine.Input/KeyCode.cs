// Stand-in for UnityEngine.KeyCode (Unity input): the keys the game asks about, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        KeypadEnter = 271
    }
}
