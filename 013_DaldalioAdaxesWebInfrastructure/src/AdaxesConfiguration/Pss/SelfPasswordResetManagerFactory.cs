/*
 * Creates, looks up and releases self password reset managers through the service's manager
 * factory, and wraps each raw manager with the injected creator. CreateManager starts a session
 * for a user name and returns a cookie; GetManager and ReleaseManager take that cookie to find or
 * end the same session. Each factory call is traced on entry and exit, and exceptions are
 * normalized through the context before they are rethrown.
 */
using System;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Pss
{
    [ServiceRegistration(typeof(ISelfPasswordResetManagerFactory))]
    public class SelfPasswordResetManagerFactory
        : BaseAdsiAdapter<IAdmSelfPasswordResetManagerFactory3>, ISelfPasswordResetManagerFactory
    {
        /// <summary>
        /// Turns the raw version 5 manager into the web-layer ISelfPasswordResetManager given to
        /// callers.
        /// </summary>
        private readonly Func<IAdmSelfPasswordResetManager5, ISelfPasswordResetManager> managerCreator;

        public SelfPasswordResetManagerFactory(
            IAdaxesService adaxesService,
            AdsiAdapterContext context,
            Func<IAdmSelfPasswordResetManager5, ISelfPasswordResetManager> managerCreator)
            : base(GetAdaptee(adaxesService), context)
        {
            if (managerCreator == null)
            {
                throw new ArgumentNullException(nameof(managerCreator));
            }

            this.managerCreator = managerCreator;
        }

        public ISelfPasswordResetManager CreateManager(string userName, UsernameParameters usernameParams, string userHostAddress, out string cookie)
        {
            // An empty user name is rejected in the same way as null; usernameParams must not be
            // null.
            ExceptionHelper.ThrowIfNullOrEmpty(userName, nameof(userName));
            if (usernameParams == null) throw new ArgumentNullException(nameof(usernameParams));

            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.CreateManagerEx");
            IAdmSelfPasswordResetManager5 manager;
            try
            {
                // The default domain and user name properties from usernameParams tell the factory
                // how to resolve the user name; the cookie comes back as an out value.
                manager = (IAdmSelfPasswordResetManager5)Adaptee.CreateManagerEx(
                    userName,
                    usernameParams.DefaultDomain,
                    usernameParams.UsernameProperties,
                    userHostAddress,
                    out cookie);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.CreateManagerEx");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmSelfPasswordResetManagerFactory3.CreateManagerEx", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            // The wrapper is created outside the try, so a failure in managerCreator is not
            // normalized.
            return managerCreator(manager);
        }

        public ISelfPasswordResetManager GetManager(string cookie)
        {
            // A cookie from an earlier CreateManager call is required; null or empty is rejected
            // before the factory is called.
            ExceptionHelper.ThrowIfNullOrEmpty(cookie, nameof(cookie));

            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.GetManager");
            IAdmSelfPasswordResetManager5 manager;
            try
            {
                // The returned object must implement the version 5 manager interface, or this cast
                // throws and the exception is normalized below.
                manager = (IAdmSelfPasswordResetManager5)Adaptee.GetManager(cookie);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.GetManager");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmSelfPasswordResetManagerFactory3.GetManager", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            return managerCreator(manager);
        }

        public void ReleaseManager(string cookie)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.ReleaseManager");
            try
            {
                // Unlike GetManager, the cookie is passed to the factory without being checked
                // first.
                Adaptee.ReleaseManager(cookie); 
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmSelfPasswordResetManagerFactory3.ReleaseManager");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmSelfPasswordResetManagerFactory3.ReleaseManager", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        private static Lazy<IAdmSelfPasswordResetManagerFactory3> GetAdaptee(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            // The method group is only invoked when the Lazy is first evaluated, so the factory is
            // fetched on first use rather than at construction.
            return new Lazy<IAdmSelfPasswordResetManagerFactory3>(adaxesService.GetSelfPasswordResetManagerFactory);
        }
    }
}
