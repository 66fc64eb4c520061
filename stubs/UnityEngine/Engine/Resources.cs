// Stand-in for UnityEngine.Resources: unloading unused assets is left to the garbage collector.
namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Done at once here, unlike Unity, where the operation finishes on a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_IsDone = true };
        }
    }
}
