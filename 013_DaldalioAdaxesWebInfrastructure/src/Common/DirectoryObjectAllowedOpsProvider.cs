/*
 * Reports what may be done with one directory object by copying the wrapped COM adaptee's
 * permission properties and method results into a DirectoryObjectAllowedOperations instance. All
 * work runs synchronously, and the result comes back as an already completed task. Entry and exit
 * are traced through the context logger. A COMException is logged and replaced by the exception
 * that the context's AdsiConvert.NormalizeException returns.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using Daldalio.Adaxes.Web.Core.Resources;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    /// <summary>
    /// Implementation of <see cref="IDirectoryObjectAllowedOpsProvider" /> based on standard Adaxes .NET COM API
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectAllowedOpsProvider))]
    public class DirectoryObjectAllowedOpsProvider : BaseAdmTopAdapter<IAdmAllowedOperationsInfo>, IDirectoryObjectAllowedOpsProvider
    {
        public DirectoryObjectAllowedOpsProvider(IAdmTop adaptee, AdmTopAdapterContext context)
            :base(adaptee, context)
        { }
        public Task<DirectoryObjectAllowedOperations> GetAllowedOperations()
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectoryObjectAllowedOpsProvider) + "." + nameof(GetAllowedOperations));
            // Adaptee is read once, so every value below comes from the same object.
            var adaptee = Adaptee;
            try
            {
                // CanBeDeleted is called twice: false checks the object alone, and true checks it
                // with its subtree. Each COM array is cast to string[], and a value of another
                // runtime type throws InvalidCastException, which the COMException handler does
                // not catch.
                var allowedOperations = new DirectoryObjectAllowedOperations()
                {
                    CanBeMoved = adaptee.CanBeMoved,
                    CanBeRenamed = adaptee.CanBeRenamed,
                    CanBeDeletedAsLeaf = adaptee.CanBeDeleted(false),
                    CanBeDeletedAsSubtree = adaptee.CanBeDeleted(true),
                    ObjectTypesAllowedToRestore = (string[])adaptee.ObjectTypesAllowedToRestore,
                    ObjectTypesAllowedToCreate = (string[])adaptee.ObjectTypesAllowedToCreate,
                    PropertiesAllowedToModify = (string[])adaptee.PropertiesAllowedToModify
                };
                // Extended rights arrive as strings and are parsed one at a time into Guid values
                // of the same length and order. A string that Guid cannot parse throws
                // FormatException, which is also not caught below.
                var grantedExtendedRights = (string[])adaptee.GrantedExtendedRights;
                var grantedExtRightsCount = grantedExtendedRights.Length;
                allowedOperations.GrantedExtendedRights = new Guid[grantedExtRightsCount];
                for (var i = 0; i < grantedExtRightsCount; i++)
                {
                    allowedOperations.GrantedExtendedRights[i] = new Guid(grantedExtendedRights[i]);
                }
                // Exchange permissions are filled only when the adaptee also implements the
                // Exchange interface; otherwise ExchangeAllowedOperations keeps its default.
                if (adaptee is IAdmExchangeAllowedOperationsInfo exchangeAllowedOpsInfo)
                {
                    allowedOperations.ExchangeAllowedOperations = exchangeAllowedOpsInfo.GetAllowedExchangeOperations();
                }
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectoryObjectAllowedOpsProvider) + "." + nameof(GetAllowedOperations));
                return Task.FromResult(allowedOperations);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(DirectoryObjectAllowedOpsProvider) + "." + nameof(GetAllowedOperations), ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }

        }
    }
}
