// Stand-in for UnityEngine.Rendering (Unity engine): the enums the game sets on renderers.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
