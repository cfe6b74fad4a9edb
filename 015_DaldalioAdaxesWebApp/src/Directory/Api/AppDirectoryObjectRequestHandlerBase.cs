/*
 * Adds app-level restriction helpers to the core directory object request handler. It exposes the
 * context's host app restrictions as the app restrictor interface, and provides a static guard
 * that throws when a restrictor operation is not permitted. Both members are protected, so only
 * derived handlers can use them.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using CoreDirectoryApi = Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.AdvancedUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Directory;
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    public class AppDirectoryObjectRequestHandlerBase : CoreDirectoryApi.DirectoryObjectRequestHandlerBase
    {
        public AppDirectoryObjectRequestHandlerBase(CoreDirectoryApi.IDirectoryObjectRequestHandlerContext context) : base(context)
        {
        }

        protected IAppConfigurationRestrictor ConfigurationRestrictor
        {
            // The direct cast throws InvalidCastException if the context holds restrictions of
            // another type, so the host must supply an IAppConfigurationRestrictor.
            get { return (IAppConfigurationRestrictor)Context.HostAppRestrictions; }
        }

        /// <summary>
        /// A null operation throws ArgumentNullException, a disallowed one throws the error from
        /// ErrorUtils.CreateActionNotAllowedException, and an allowed one returns without effect.
        /// </summary>
        protected static void EnsureOperationIsAllowed(IConfigurationRestrictorOperation operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException(nameof(operation));
            }

            if (!operation.IsAllowed)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }
        }
    }
}
