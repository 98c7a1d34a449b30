/*
 * Declares JsonLoaded, an empty class with no members.
 */
namespace Game.Utils.Json.Converters
{
    public class JsonLoaded
    {
    }
}
