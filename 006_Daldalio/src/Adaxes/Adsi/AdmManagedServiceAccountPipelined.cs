using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
    #region AdmManagedServiceAccountPipelined
    /// <summary>
    /// Represents managed service account.
    /// </summary>
    [ComVisible(true)]
    public class AdmManagedServiceAccountPipelined : AdmPersonPipelined
    {
        #region Init
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmManagedServiceAccountPipelined"/> class.
        /// </summary>
        /// <param name="nonPipelinedObject">Simple <see cref="AdmManagedServiceAccount"/> instance.</param>
        public AdmManagedServiceAccountPipelined(AdmManagedServiceAccount nonPipelinedObject)
            : base(nonPipelinedObject)
        { }
        #endregion
    }
    #endregion
}
