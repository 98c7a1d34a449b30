using UnityEngine;

namespace IxvotraWorld.Utilities
{
    public class ScriptableObjectSingleton<T> : DorsaLor.Utilities.ScriptableObjectSingleton<T> where T : ScriptableObject
    {
    }
}
