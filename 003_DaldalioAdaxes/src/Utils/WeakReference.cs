using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Utils
{
    /// <exclude/>
    /// <summary>
    /// Represents a typed weak reference, which references an object while still allowing that object to be reclaimed by garbage collection.
    /// </summary>
    /// <typeparam name="T">The type of object referenced.</typeparam>
    [Serializable]
    public class WeakReference<T> : WeakReference where T : class
    {
        #region Constructors

        /// <exclude/>
        public WeakReference(T target)
            : base(target)
        {

        }

        /// <exclude/>
        public WeakReference(T target, bool trackResurrection)
            : base(target, trackResurrection)
        {

        }

        /// <exclude/>
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        protected WeakReference(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        #endregion

        /// <exclude/>
        public new T Target
        {
            // The cast yields null once the target has been collected; a non-null value of another
            // type makes the cast throw InvalidCastException.
            get { return (T)base.Target; }
            set { base.Target = value; }
        }

        /// <exclude/>
        public bool TryGetTarget(out T target)
        {
            // Reading Target once into a local means the collector cannot clear it between the
            // null check and the assignment, so a true result always comes with a live object.
            T localTarget = this.Target;

            target = localTarget;

            return localTarget != null;
        }

        /// <summary>
        /// Sets the object referenced.
        /// </summary>
        public void SetTarget(T target)
        {
            this.Target = target;
        }



    }
}
