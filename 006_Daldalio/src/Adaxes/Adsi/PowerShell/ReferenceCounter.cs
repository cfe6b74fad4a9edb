/*
 * Shares one object among several users and defers its disposal until all of them have let go.
 * AddRef hands out the object and counts a user, and RemoveRef uncounts one. While users remain,
 * Dispose only marks the counter as finished; the last RemoveRef after that disposes the object if
 * it is IDisposable and clears it, so later AddRef calls throw. The counter also records how long
 * the object has sat unused.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;

    internal class ReferenceCounter<T> : IDisposable where T : class
    {
        private readonly object syncRoot = new object();

        private T targetObject;
        private int referenceCount;
        private bool disposed;
        /// <summary>
        /// Set at construction and whenever the count drops to zero. Null while at least one
        /// reference is held.
        /// </summary>
        private DateTime? startIdleTime;

        public ReferenceCounter(T targetObject)
        {
            this.targetObject = targetObject;
            startIdleTime = DateTime.Now;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Count
        {
            get
            {
                lock (syncRoot)
                {
                    return referenceCount;
                }
            }
        }

        /// <summary>
        /// Zero while in use. Otherwise it is the time since the last release, or since
        /// construction if the object was never referenced; for example, a counter created and
        /// never used, read five minutes later, gives about five minutes.
        /// </summary>
        public TimeSpan IdleTime
        {
            get
            {
                lock (syncRoot)
                {
                    if (!startIdleTime.HasValue)
                    {
                        return TimeSpan.Zero;
                    }

                    return DateTime.Now.Subtract(startIdleTime.Value);
                }
            }
        }

        /// <summary>
        /// Throws once the object has been cleared. AddRef still succeeds after Dispose while other
        /// references remain, because only the final release clears the object.
        /// </summary>
        public T AddRef()
        {
            lock (syncRoot)
            {
                if (targetObject == null)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                referenceCount++;
                startIdleTime = null;

                return targetObject;
            }
        }

        /// <summary>
        /// Nothing stops the count going below zero, so each AddRef must be paired with exactly one
        /// RemoveRef. Reaching zero after Dispose was requested disposes the object under this
        /// lock.
        /// </summary>
        public void RemoveRef()
        {
            lock (syncRoot)
            {
                referenceCount--;
                if (referenceCount == 0)
                {
                    startIdleTime = DateTime.Now;

                    // This means that the Dispose() has been requested.
                    if (disposed)
                    {
                        DisposeTargetObject();
                    }
                }
            }
        }

        /// <summary>
        /// With disposing false nothing happens, and a second call returns early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (syncRoot)
                {
                    if (disposed)
                    {
                        return;
                    }

                    disposed = true;

                    // Do not dispose the object now until some of
                    // its users releases it.
                    if (referenceCount != 0)
                    {
                        return;
                    }

                    DisposeTargetObject();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called with the object just before it is disposed and cleared.
        /// </summary>
        protected virtual void BeforeTargetDispose(T target)
        {
        }

        /// <summary>
        /// Called only while syncRoot is held. Afterwards targetObject is null and AddRef throws.
        /// </summary>
        private void DisposeTargetObject()
        {
            BeforeTargetDispose(targetObject);

            var disposableObject = targetObject as IDisposable;
            if (disposableObject != null)
            {
                disposableObject.Dispose();
            }

            targetObject = null;
        }
    }
}
