/*
 * Creates a legacy authentication manager for a given service by calling a delegate supplied at
 * construction, and is registered as the ILegacyAuthenticationManagerFactory service. Both the
 * delegate and the service argument are checked for null up front, so a missing value fails at the
 * call site rather than inside the delegate.
 */
using System;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    [ServiceRegistration(typeof(ILegacyAuthenticationManagerFactory))]
    public class LegacyAuthenticationManagerFactory : ILegacyAuthenticationManagerFactory
    {
        private Func<IAdaxesService, WebUIAuthenticationManagerLegacy> managerCreator;

        public LegacyAuthenticationManagerFactory(Func<IAdaxesService, WebUIAuthenticationManagerLegacy> managerCreator)
        {
            if (managerCreator == null)
                throw new ArgumentNullException("managerCreator");

            this.managerCreator = managerCreator;
        }

        #region ILegacyAuthenticationManagerFactory Members

        public IAuthenticationManager Create(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            // Each call invokes the delegate again; whether a fresh manager comes back every time
            // depends on that delegate.
            return managerCreator(adaxesService);
        }

        #endregion
    }
}
