/*
 * Remotable object whose CurrentDateTime gives the local time of the service's machine; returning
 * null from InitializeLifetimeService gives it an unlimited remoting lifetime.
 */
using System;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Adsi.Utils
{
    public sealed class ServiceDateTime : MarshalByRefObjectBase, IServiceDateTime
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public DateTime CurrentDateTime
        {
            get
            {
                return DateTime.Now; // return service machine time here
            }
        }
    }
}
