using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// The class ClientObjRef.
    /// </summary>
    [Serializable]
    public class ClientObjRef : ObjRef
    {

        /// <summary>
        /// The name leasehashcode.
        /// </summary>
        internal const string NameLeaseHashCode = "LeaseHashCode";
        /// <summary>
        /// The leasehashcode.
        /// </summary>
        readonly int leaseHashCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientObjRef"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected ClientObjRef(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The lease hash code must be present in the serialized data; GetInt32 throws when it
            // is not.
            ExceptionHelper.ThrowIfNull(info, "info");
            leaseHashCode = info.GetInt32(NameLeaseHashCode);
        }

        /// <summary>
        /// Gets the lease hash code.
        /// </summary>
        /// <value>The lease hash code.</value>
        public int LeaseHashCode
        {
            get { return leaseHashCode; }
        }

        /// <summary>
        /// Gets the real object.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>System.Object.</returns>
        /// We need to register the proxy in lifeTime manager in overriden
        /// GetRealObject() after deserialization of the ObjRef
        public override object GetRealObject(StreamingContext context)
        {
            // Registers every deserialized service proxy with ClientLifetimeGuard, so its later
            // release can be reported to the server.
            object obj = base.GetRealObject(context);

            var clientProxy = obj as IServiceProxy;
            if (clientProxy != null)
            {
                ClientLifetimeGuard.Register(clientProxy);
            }

            return obj;
        }
    }
}
