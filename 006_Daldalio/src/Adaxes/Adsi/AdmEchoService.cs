/*
 * A remotable object whose members return their argument unchanged.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Resources;
using Daldalio.Remoting;
using System.Security;


namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Implementation of the Echo service.
    /// </summary>
    public sealed class AdmEchoService : MarshalByRefObjectBase, IAdmEchoService
    {
        #region Methods

        /// <see cref="MarshalByRefObject.InitializeLifetimeService"/>
        public override object InitializeLifetimeService ()
        {
            // A null lease means the remoting runtime never expires this object.
            return null;
        }

        /// <see cref="IAdmEchoService.Echo"/>
        public int Echo (int value)
        {
            return value;
        }

        /// <see cref="IAdmEchoService.Echo"/>
        public string Echo (string value)
        {
            return value;
        }

#pragma warning disable 1998
        /// <summary>
        /// No await is needed because the result is a task already completed with value, and
        /// warning 1998 is silenced for that.
        /// </summary>
        public async Task<string> EchoAsync(string value)
        {
            return value;
        }
#pragma warning restore 1998

        #endregion
    }
}
