// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (Unity networking): done when its request has finished; a coroutine may yield it.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone
        {
            get { return webRequest.isDone; }
        }

        // Called by the request once its results are in place (from its worker thread; completed listeners run on the main thread).
        internal void MarkDone()
        {
            Complete();
        }
    }
}
