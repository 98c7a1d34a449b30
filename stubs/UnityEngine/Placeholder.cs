// Stand-in for the Unity engine: namespace placeholder.
namespace UnityEngine { }
