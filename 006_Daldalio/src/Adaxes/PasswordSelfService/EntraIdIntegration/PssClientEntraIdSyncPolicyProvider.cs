/*
 * Looks up platform-specific device configuration policies in Entra ID through the Microsoft Graph
 * beta client and returns them as id and display-name pairs. GetProvider picks the Windows
 * subclass, which reads group policy configurations, or the macOS subclass, which reads device
 * configurations and keeps only custom app configurations. Both subclasses use the base class's
 * Graph client, chosen at construction. They also share the service principal of the domain's
 * registered application, which is queried again on every read. ThrowIfPermissionIsNotGranted
 * checks that principal's app role assignments for one fixed role. Graph failures reach the caller
 * as DirectoryComException values carrying an HRESULT.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Microsoft.Kiota.Abstractions;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration
{
    /// <summary>
    /// Provides policies from Entra ID specific to a particular platform.
    /// </summary>
    internal abstract class PssClientEntraIdSyncPolicyProvider
    {
        /// <summary>
        /// App role id that ThrowIfPermissionIsNotGranted looks for among the service principal's
        /// assignments; an exact match on this value is the only way that method returns.
        /// </summary>
        private static readonly Guid permissionId = new("9241abd9-d0e6-425a-bd4f-47ba86e767a4");

        protected readonly ManagedDomain Domain;
        /// <summary>
        /// Set once in the constructor and used by every Graph call in the base methods and in both
        /// subclasses.
        /// </summary>
        protected readonly GraphServiceClient ServiceClient;

        /// <summary>
        /// First takes the cached client for the domain name, or creates a new one when that lookup
        /// throws for any reason. A non-null customServiceClient then replaces it, but the lookup
        /// still runs first, so any failure of CreateNewForDomain happens even when a custom client
        /// is passed.
        /// </summary>
        protected PssClientEntraIdSyncPolicyProvider(ManagedDomain domain, GraphServiceClient customServiceClient = null)
        {
            Domain = domain;

            try
            {
                ServiceClient = GraphServiceClientProvider.Instance.GetForDomain(domain.Name);
            }
            catch
            {
                ServiceClient = GraphServiceClientProvider.Instance.CreateNewForDomain(domain);
            }

            if (customServiceClient != null)
            {
                ServiceClient = customServiceClient;
            }
        }

        /// <summary>
        /// Each subclass returns the sync type that GetProvider created it for.
        /// </summary>
        public abstract ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type { get; }

        /// <summary>
        /// Not cached: each read calls LoadServicePrincipal and sends a new Graph query, so code
        /// that reads it twice, such as the 403 handlers, queries twice.
        /// </summary>
        protected ServicePrincipal ServicePrincipal => LoadServicePrincipal();

        public abstract IAdmEntraIdDomainPolicy[] GetAll();

        public abstract IAdmEntraIdDomainPolicy Get(string id);

        /// <summary>
        /// Any value other than WIN or MAC throws ArgumentOutOfRangeException; domain and
        /// customServiceClient pass straight to the subclass constructor.
        /// </summary>
        public static PssClientEntraIdSyncPolicyProvider GetProvider(ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, ManagedDomain domain, GraphServiceClient customServiceClient = null)
        {
            return type switch
            {
                ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN => new WinGroupPolicyConfigurationsProvider(domain, customServiceClient),
                ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC => new MacOSCustomAppConfigurationsProvider(domain, customServiceClient),
                _ => throw new ArgumentOutOfRangeException(nameof(type)),
            };
        }

        /// <summary>
        /// Returns true only when the domain application's service principal holds an assignment
        /// whose AppRoleId equals permissionId; it never returns false and throws instead.
        /// </summary>
        public bool ThrowIfPermissionIsNotGranted()
        {
            AppRoleAssignmentCollectionResponse result;
            try
            {
                // ServicePrincipal is loaded here for its Id. A failed or null lookup raises an
                // exception that the general catch below rewraps as E_FAIL with the original
                // message, while a Graph 403 becomes E_ACCESSDENIED.
                result = ServiceClient.ServicePrincipals[ServicePrincipal.Id].AppRoleAssignments
                    .GetAsync().ExecuteSync();
            }
            catch (ODataError ex) when (ex.ResponseStatusCode == 403)
            {
                throw new DirectoryComException(ex.Message, unchecked((int)0x80070005));
            }
            catch (Exception ex)
            {
                throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
            }

            // A null or empty assignment list, like a list without a match, falls through to the
            // access-denied throw; assignments without an AppRoleId are skipped.
            if (result.Value?.Count > 0)
            {
                foreach (var item in result.Value)
                {
                    if (!item.AppRoleId.HasValue)
                    {
                        continue;
                    }

                    if (item.AppRoleId.Value.Equals(permissionId))
                    {
                        return true;
                    }
                }
            }

            // This reads ServicePrincipal again, which is a second Graph query outside any try
            // block. A failure here surfaces as LoadServicePrincipal's E_FAIL exception rather
            // than the access-denied one.
            throw CreateAccessDeniedException(ServicePrincipal.AppDisplayName);
        }

        /// <summary>
        /// Builds an E_ACCESSDENIED error whose localized message is formatted with the
        /// application's display name as the argument.
        /// </summary>
        protected DirectoryComException CreateAccessDeniedException(string appDisplayName)
        {
            return new DirectoryComException(string.Format(CultureInfo.CurrentCulture, Resources.AccessControlStrings.ErrorAppNeedsDeviceManagementReadWriteAllPermission, appDisplayName), unchecked((int)0x80070005));
        }

        /// <summary>
        /// Filters service principals by the application id from the domain's Azure connection
        /// info, and the cast requires that info to be AzureADDomainConnectionInfo. Only the first
        /// match is returned, and a null Value gives null. An empty list makes the index throw;
        /// that, a bad cast or any other failure is rethrown as an E_FAIL DirectoryComException
        /// with the original message.
        /// </summary>
        private ServicePrincipal LoadServicePrincipal()
        {
            try
            {
                var info = (AzureADDomainConnectionInfo)Domain.GetConnectionInfo(true);

                var servicePrincipal = ServiceClient.ServicePrincipals.GetAsync(r =>
                {
                    r.QueryParameters.Filter = $"appId eq '{info.AzureDomainCredential.ApplicationId}'";
                }).ExecuteSync();

                return servicePrincipal.Value?[0];
            }
            catch (Exception ex)
            {
                throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
            }
        }

        /// <summary>
        /// Provides Windows specific Entra Sync policies configured as Group Policy (GPO).
        /// </summary>
        private class WinGroupPolicyConfigurationsProvider : PssClientEntraIdSyncPolicyProvider
        {
            public WinGroupPolicyConfigurationsProvider(ManagedDomain domain, GraphServiceClient customServiceClient = null) : base(domain, customServiceClient)
            {
            }

            public override ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type => ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_WIN;

            /// <summary>
            /// Collects every group policy configuration with a non-empty Id across all pages,
            /// following OdataNextLink until a page has none; a null Value on the first page yields
            /// an empty array.
            /// </summary>
            public override IAdmEntraIdDomainPolicy[] GetAll()
            {
                try
                {
                    var result = new List<IAdmEntraIdDomainPolicy>();

                    var configurations = ServiceClient.DeviceManagement.GroupPolicyConfigurations
                        .GetAsync().ExecuteSync();

                    if (configurations.Value == null)
                    {
                        return result.ToArray();
                    }

                    while (configurations?.Value != null)
                    {
                        foreach (var policy in configurations.Value)
                        {
                            if (!string.IsNullOrEmpty(policy.Id))
                            {
                                result.Add(MapToIAdmEntraIdDomainPolicy(policy));
                            }
                        }

                        // Later pages are requested by the full next-link URL through WithUrl, so
                        // paging state lives entirely in that link.
                        configurations = string.IsNullOrEmpty(configurations.OdataNextLink)
                            ? null
                            : ServiceClient.DeviceManagement.GroupPolicyConfigurations
                                .WithUrl(configurations.OdataNextLink).GetAsync().ExecuteSync();
                    }

                    return result.ToArray();
                }
                catch (ODataError ex)
                {
                    // A 403 becomes the access-denied error naming the application when its
                    // display name can be loaded, and otherwise E_ACCESSDENIED with the Graph
                    // message. Other Graph errors get a fixed resource message and lose the
                    // original text. Exceptions thrown inside this catch are not caught by the
                    // sibling catch below, so they leave the method unchanged.
                    if (ex.ResponseStatusCode == 403)
                    {
                        if (ServicePrincipal?.AppDisplayName != null)
                        {
                            throw CreateAccessDeniedException(ServicePrincipal?.AppDisplayName);
                        }
                        else
                        {
                            throw new DirectoryComException(ex.Message, unchecked((int)0x80070005));
                        }
                    }
                    else
                    {
                        throw new DirectoryComException(Resources.PasswordSelfServiceStrings.ErrorLoadingDeviceConfigurationPolicies, unchecked((int)0x80004005));
                    }
                }
                catch (Exception ex)
                {
                    // Non-Graph failures, such as a null response, keep their message and report
                    // E_FAIL.
                    throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
                }
            }

            public override IAdmEntraIdDomainPolicy Get(string id)
            {
                try
                {
                    // The id is used as given, with no empty check; errors are mapped exactly as
                    // in GetAll.
                    var policy = ServiceClient.DeviceManagement.GroupPolicyConfigurations[id].GetAsync().ExecuteSync();

                    return MapToIAdmEntraIdDomainPolicy(policy);
                }
                catch (ODataError ex)
                {
                    if (ex.ResponseStatusCode == 403)
                    {
                        if (ServicePrincipal?.AppDisplayName != null)
                        {
                            throw CreateAccessDeniedException(ServicePrincipal?.AppDisplayName);
                        }
                        else
                        {
                            throw new DirectoryComException(ex.Message, unchecked((int)0x80070005));
                        }
                    }
                    else
                    {
                        throw new DirectoryComException(Resources.PasswordSelfServiceStrings.ErrorLoadingDeviceConfigurationPolicies, unchecked((int)0x80004005));
                    }
                }
                catch (Exception ex)
                {
                    throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
                }
            }

            /// <summary>
            /// Copies only Id and DisplayName; no other configuration settings reach the result.
            /// </summary>
            private IAdmEntraIdDomainPolicy MapToIAdmEntraIdDomainPolicy(GroupPolicyConfiguration policy)
            {
                return new AdmEntraIdDomainPolicy()
                {
                    Id = policy.Id,
                    DisplayName = policy.DisplayName
                };
            }
        }

        /// <summary>
        /// Provides macOS specific Entra Sync policies configured as Custom app configurations.
        /// </summary>
        private class MacOSCustomAppConfigurationsProvider : PssClientEntraIdSyncPolicyProvider
        {
            public MacOSCustomAppConfigurationsProvider(ManagedDomain domain, GraphServiceClient customServiceClient = null) : base(domain, customServiceClient)
            {
            }

            public override ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type => ADM_PSSCLIENTENTRASYNCTYPE_ENUM.ADM_PSSCLIENTENTRASYNCTYPE_MAC;

            /// <summary>
            /// Uses the same paging and error mapping as the Windows GetAll, but it reads all
            /// device configurations. It keeps only MacOSCustomAppConfiguration instances with a
            /// non-empty Id.
            /// </summary>
            public override IAdmEntraIdDomainPolicy[] GetAll()
            {
                try
                {
                    var result = new List<IAdmEntraIdDomainPolicy>();

                    var configurations = ServiceClient.DeviceManagement.DeviceConfigurations
                        .GetAsync().ExecuteSync();

                    if (configurations.Value == null)
                    {
                        return result.ToArray();
                    }

                    while (configurations?.Value != null)
                    {
                        foreach (var policy in configurations.Value)
                        {
                            // The type test runs on the client, so every page of device
                            // configurations of all kinds is downloaded before filtering.
                            if (policy is MacOSCustomAppConfiguration && !string.IsNullOrEmpty(policy.Id))
                            {
                                result.Add(MapToIAdmEntraIdDomainPolicy(policy));
                            }
                        }

                        configurations = string.IsNullOrEmpty(configurations.OdataNextLink)
                            ? null
                            : ServiceClient.DeviceManagement.DeviceConfigurations
                                .WithUrl(configurations.OdataNextLink).GetAsync().ExecuteSync();
                    }

                    return result.ToArray();
                }
                catch (ODataError ex)
                {
                    if (ex.ResponseStatusCode == 403)
                    {
                        if (ServicePrincipal?.AppDisplayName != null)
                        {
                            throw CreateAccessDeniedException(ServicePrincipal?.AppDisplayName);
                        }
                        else
                        {
                            throw new DirectoryComException(ex.Message, unchecked((int)0x80070005));
                        }
                    }
                    else
                    {
                        throw new DirectoryComException(Resources.PasswordSelfServiceStrings.ErrorLoadingDeviceConfigurationPolicies, unchecked((int)0x80004005));
                    }
                }
                catch (Exception ex)
                {
                    throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
                }
            }

            public override IAdmEntraIdDomainPolicy Get(string id)
            {
                try
                {
                    // Unlike GetAll, no type check is made, so an id of any device configuration
                    // kind is returned mapped.
                    var policy = ServiceClient.DeviceManagement.DeviceConfigurations[id].GetAsync().ExecuteSync();

                    return MapToIAdmEntraIdDomainPolicy(policy);
                }
                catch (ODataError ex)
                {
                    if (ex.ResponseStatusCode == 403)
                    {
                        if (ServicePrincipal?.AppDisplayName != null)
                        {
                            throw CreateAccessDeniedException(ServicePrincipal?.AppDisplayName);
                        }
                        else
                        {
                            throw new DirectoryComException(ex.Message, unchecked((int)0x80070005));
                        }
                    }
                    else
                    {
                        throw new DirectoryComException(Resources.PasswordSelfServiceStrings.ErrorLoadingDeviceConfigurationPolicies, unchecked((int)0x80004005));
                    }
                }
                catch (Exception ex)
                {
                    throw new DirectoryComException(ex.Message, unchecked((int)0x80004005));
                }
            }

            /// <summary>
            /// Takes the base DeviceConfiguration so that GetAll's filtered items and Get's
            /// unchecked result map the same way.
            /// </summary>
            private IAdmEntraIdDomainPolicy MapToIAdmEntraIdDomainPolicy(DeviceConfiguration policy)
            {
                return new AdmEntraIdDomainPolicy()
                {
                    Id = policy.Id,
                    DisplayName = policy.DisplayName
                };
            }
        }
    }
}
