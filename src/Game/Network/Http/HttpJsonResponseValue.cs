/*
 * Empty base for payload types that HttpJsonResponse.GetValue<T> can produce.
 */
namespace Game.Network.Http
{
    public class HttpJsonResponseValue
    {
        public HttpJsonResponseValue()
        {
        }
    }
}
