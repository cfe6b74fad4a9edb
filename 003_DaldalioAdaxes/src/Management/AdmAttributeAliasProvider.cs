/*
 * Serves attribute alias definitions and their change sequence number to COM callers by forwarding
 * each call to a remote provider object activated through the service. Both public methods reject
 * a null service argument before any remote work. Only ServiceUnavailableException is caught:
 * GetUsnChanged then reports 0 and GetAliases returns AttributeAliasesDocument.ReadDefault. Any
 * other exception from activation or the remote call reaches the caller.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Provides information about attribute aliases.
    /// </summary>
    [System.Runtime.InteropServices.Guid("0650335B-BE61-44E5-AEF9-8804FDD08648")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Adaxes.AdmAttributeAliasProvider")]
    public class AdmAttributeAliasProvider : IAdmAttributeAliasProvider
    {
        #region IAdmAttributeAliasProvider Members

        public IADsLargeInteger GetUsnChanged(IAdmService admServiceArg)
        {
            if (admServiceArg == null)
            {
                throw new ArgumentNullException(nameof(admServiceArg));
            }

            try
            {
                // The remote value is wrapped in AdsLargeInteger so it can be returned through the
                // ADSI large-integer interface.
                return new AdsLargeInteger(GetRemoteObject(admServiceArg).GetUsnChanged());
            }
            catch (ServiceUnavailableException)
            {
                return new AdsLargeInteger(0);
            }
        }

        public IAdmAttributeAlias[] GetAliases(IAdmService admServiceArg)
        {
            if (admServiceArg == null)
            {
                throw new ArgumentNullException(nameof(admServiceArg));
            }

            try
            {
                return GetRemoteObject(admServiceArg).GetAliases();
            }
            catch (ServiceUnavailableException)
            {
                // The fallback returns the locally read defaults, so callers get a result rather
                // than an error while the service is down.
                return AttributeAliasesDocument.ReadDefault();
            }
        }

        #endregion

        private static IAttributeAliasProvider GetRemoteObject(IAdmService admService)
        {
            // The cast assumes the IAdmService instance also implements IAdaxesService; any other
            // implementation fails with InvalidCastException. Activation repeats on every call,
            // because nothing is cached.
            return (IAttributeAliasProvider)((IAdaxesService)admService).ActivateRemoteObject(typeof(IAttributeAliasProvider), "AttributeAliasProvider.rem");
        }
    }
}
