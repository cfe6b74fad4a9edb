/*
 * Moves an Azure AD object to another container by checking the request and then recording the
 * move in the backend store. It makes no Graph call. The target must exist, and when both paths
 * are DNs, a move between different domains is refused.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

using static Daldalio.Adaxes.Interop.ComHresult;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    internal static class MoveAzureADObjectExecutor
    {
        public static void Execute(AdsPath objectPath, AdsPath targetPath, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            // A null path throws here, before any directory lookup.
            ExceptionHelper.ThrowIfNull(objectPath, nameof(objectPath));
            ExceptionHelper.ThrowIfNull(targetPath, nameof(targetPath));

            // Check target container exists
            if (!AdsiHelper.DoesObjectExist(targetPath))
            {
                string targetDN = ObjectNameHelper.GetObjectNameForErrorMessage(targetPath.ToString());
                throw new DirectoryObjectNotFoundException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorObjectNotExistTemplate, targetDN));
            }

            // The domain check runs only when both paths are DNs; a GUID or other path form skips
            // it.
            if (objectPath.PathType == AdsPathType.DN && targetPath.PathType == AdsPathType.DN)
            {
                string oldDomainName = Transform.ExtractDomainNameFromDN(new DN(objectPath.DN));
                string targetDomainName = Transform.ExtractDomainNameFromDN(new DN(targetPath.DN));

                // If either domain name cannot be extracted, the move is allowed and not rejected.
                if (!string.IsNullOrEmpty(oldDomainName) && !string.IsNullOrEmpty(targetDomainName) &&
                    !oldDomainName.Equals(targetDomainName, System.StringComparison.OrdinalIgnoreCase))
                {
                    // A cross-domain move throws a COM exception built from a Win32 error code.
                    throw new ComExceptionBuilder(FromWin32(8216), null).CreateException();
                }
            }

            var data = new AzureADOperationData(objectPath, connector, context);
            var store = new AzureADObjectBackendStore(data.Domain);
            // The move changes only the backend store record of the object's path.
            store.Move(data.ObjectPath, targetPath);
        }
    }
}
