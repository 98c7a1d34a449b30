// Stand-in for the SimpleJSON namespace (SimpleJSON JSON library): DeltaSaver.cs and AnimationsManager.cs import it and use none of its types, so the namespace only has to exist (the hex grid's classes are in SimpleJSONExt).
namespace SimpleJSON
{
    internal static class SimpleJSONNamespace
    {
    }
}
