/*
 * Serves attribute friendly names for a requested language, and their change sequence number, by
 * forwarding each call to a remote provider activated through the service. Both public methods
 * reject a null service argument first. On ServiceUnavailableException, GetUsnChanged reports 0
 * and GetAttributeFriendlyNames falls back to AttributeFriendlyNamesDocument.ReadDefault for the
 * same language. Other exceptions propagate. Unlike the alias provider, activation goes through a
 * generic provider wrapper.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Provides information about friendly names of attributes.
    /// </summary>
    [System.Runtime.InteropServices.Guid("480D866D-B3F5-45CB-B6BA-D7C30C98C81D")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Adaxes.AdmAttributeFriendlyNamesProvider")]
    public class AdmAttributeFriendlyNamesProvider : IAdmAttributeFriendlyNamesProvider
    {
        #region IAdmAttributeFriendlyNamesProvider Members

        public IADsLargeInteger GetUsnChanged(IAdmService admServiceArg)
        {
            if (admServiceArg == null)
            {
                throw new ArgumentNullException(nameof(admServiceArg));
            }

            try
            {
                return new AdsLargeInteger(GetRemoteObject(admServiceArg).GetUsnChanged());
            }
            catch (ServiceUnavailableException)
            {
                return new AdsLargeInteger(0);
            }
        }

        public IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(IAdmService admServiceArg, string languageArg)
        {
            if (admServiceArg == null)
            {
                throw new ArgumentNullException(nameof(admServiceArg));
            }

            try
            {
                // languageArg is passed on unchecked, so a null or unknown language is handled by
                // the remote provider.
                return GetRemoteObject(admServiceArg).GetFriendlyNames(languageArg);
            }
            catch (ServiceUnavailableException)
            {
                // The fallback receives the same language argument as the remote call would have.
                return AttributeFriendlyNamesDocument.ReadDefault(languageArg);
            }
        }

        #endregion

        private static IAttributeFriendlyNamesProvider GetRemoteObject(IAdmService admService)
        {
            // Activation returns an IRemoteObjectProvider wrapper, and GetInstance is then called
            // on it to get the actual friendly-names provider. Both steps repeat on every call.
            // The cast to IAdaxesService fails if the service object does not implement it.
            return ((IRemoteObjectProvider<IAttributeFriendlyNamesProvider>)
                    ((IAdaxesService)admService).ActivateRemoteObject(typeof(IRemoteObjectProvider<IAttributeFriendlyNamesProvider>),
                        "AttributeFriendlyNamesProvider.rem"))
                .GetInstance();
        }
    }
}
