// Stand-in for OpenCVForUnity.DisposableObject: base of the classes that own native memory;
// Dispose releases it once (a second Dispose does nothing).
using System;
using System.Threading;

namespace OpenCVForUnity
{
    public abstract class DisposableObject : IDisposable
    {
        int disposed;

        public bool IsDisposed
        {
            get { return Volatile.Read(ref disposed) != 0; }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 0)
                ReleaseNative();
        }

        protected abstract void ReleaseNative();
    }
}
