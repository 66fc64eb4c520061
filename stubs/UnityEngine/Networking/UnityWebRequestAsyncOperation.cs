// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: the yieldable operation of
// UnityWebRequest.Send, done when the HTTP exchange has finished.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone => request.IsFinished;
    }
}
