/*
 * Wraps a directory user object for the web layer and turns its raw directory data into web models
 * and back. It covers Office 365 licensing, approval queues, Remote Desktop and dial-in settings,
 * per-web-UI settings, the persisted basket of object GUIDs, favorites and Exchange operations.
 * Reads mostly go straight through the wrapped COM object (AdmTop or GetWrappedObject()). Writes
 * are either staged with Put or PutModification and then committed with SetInfoAsync, or written
 * through the user's own-properties interface with WriteProperties. The basket and app-settings
 * methods share one userOwnProperties reference, which EnsureUserOwnPropertiesReady refreshes
 * before each use. The overridden PutModification adds side effects for userAccountControl and
 * userParameters before or instead of the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Basket;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Favorites;
using Daldalio.Adaxes.Web.Common.Directory.Office365;
using Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.UISettings;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Represents user account
    /// </summary>
    public class AdmUserWrapper
        : AdmPersonWrapper,
        IO365Account,
        IAdmUserWrapper,
        IAdmTopWrapper,
        IPersistBasket,
        IUserFavorites
    {
        /// <summary>
        /// Factory that builds the Exchange mailbox operations object for this wrapper;
        /// GetRecipientOperations calls it with this instance each time it is asked.
        /// </summary>
        private Func<AdmTopWrapper, IExchangeMailboxOps> mailboxOpsFactory;

        /// <summary>
        /// Own-properties view of the wrapped object, shared by the basket and app-settings
        /// methods; it stays null until EnsureUserOwnPropertiesReady assigns and re-reads it.
        /// </summary>
        private IAdmUserOwnProperties userOwnProperties;

        /// <summary>
        /// Factory that builds a favorites manager for the wrapped user; GetFavoritesManager calls
        /// it anew on each request.
        /// </summary>
        private Func<IAdmUser, IFavoritesManager> favoritesManager;
        /// <summary>
        /// Values 0 to 4 are the remote-control levels that ConvertIntToRemoteControlSettings and
        /// ConvertRemoteControlSettingsToInt map in both directions; 0 and 1 also serve as the off
        /// and on values for the yes/no Remote Desktop flags read and written in this class.
        /// </summary>
        private const int RemoteControlDisabled = 0;
        private const int RemoteControlEnableInputNotify = 1;
        private const int RemoteControlEnableInputNoNotify = 2;
        private const int RemoteControlEnableNoInputNotify = 3;
        private const int RemoteControlEnableNoInputNoNotify = 4;
        /// <summary>
        /// msRADIUSServiceType value that this class treats as callback enabled, both when reading
        /// the callback option and when writing it back.
        /// </summary>
        private const int MsRADIUSServiceTypeCallbackConst = 4;

        // userAccountControl flags.
        private const int UserAccountControlCannotChangePassword = 0x40;
        /// <summary>
        /// 0x80000000 does not fit in a signed int, so unchecked reinterprets it as int.MinValue;
        /// it is only used as a bit mask against userAccountControl values and modification masks.
        /// </summary>
        private const int UserAccountControlMustChangePassword = unchecked((int)0x80000000);

        // Basket.
        private const string AttributeBasketItems = "basketItems";
        /// <summary>
        /// Names of the own-properties entries holding the comma-separated basket GUID list and the
        /// "True"/"False" flag that decides whether the basket is kept.
        /// </summary>
        private const string AttributePersistItems = "persistItems";

        // WebUI.
        private const string AttributeAppSettings = "WebUISettings";
        /// <summary>
        /// Per-web-UI settings are stored under "WebUISettings" + "." + web UI name; the bare
        /// "WebUISettings" name is only read as a fallback.
        /// </summary>
        private const string AttributeSeparator = ".";

        /// <summary>
        /// Creates an AdmUser object and prepares it to be saved.
        /// </summary>
        /// <param name="admTop">
        /// AdmUser Adaxes COM-interface object.
        /// </param>
        /// <param name="context">
        /// Context object.
        /// </param>
        public AdmUserWrapper(IAdmTop admTop, AdmTopWrapperContext context, Func<AdmTopWrapper, IExchangeMailboxOps> mailboxOpsFactory, Func<IAdmUser, IFavoritesManager> favoritesManager)
            : base(admTop, context)
        {
            // Both factories are required up front because they are later invoked without null
            // checks.
            if (mailboxOpsFactory == null)
            {
                throw new ArgumentNullException(nameof(mailboxOpsFactory));
            }

            if (favoritesManager == null)
            {
                throw new ArgumentNullException(nameof(favoritesManager));
            }

            this.mailboxOpsFactory = mailboxOpsFactory;
            // userOwnProperties is left unset here; the first basket or app-settings call assigns
            // it.
            userOwnProperties = null;
            this.favoritesManager = favoritesManager;
        }

        /// <summary>
        /// Returns the name of the linked Office 365 tenant taken from the tenant DN, or null when
        /// the account has no associated tenant DN.
        /// </summary>
        public string GetAssociatedTenant()
        {
            var account = (IAdmO365Account)GetWrappedObject();
            // Enter and exit trace lines bracket the COM property read so a failure shows in the
            // log together with its exception.
            Context.Logger.Trace("Enter {0}", "IAdmO365Account.get_AssociatedTenantDN");
            string associatedTenantDN;
            try
            {
                associatedTenantDN = account.AssociatedTenantDN;
                Context.Logger.Trace("Exit {0}", "IAdmO365Account.get_AssociatedTenantDN");
            }
            catch (Exception ex)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmO365Account.get_AssociatedTenantDN", ex);
                // The COM exception is converted into the web layer's exception type before being
                // rethrown, so callers never see the raw interop error.
                throw Context.AdsiConvert.NormalizeException(ex);
            }
            // A null or empty DN means no tenant is linked, and that case returns null without
            // building a DN.
            if (string.IsNullOrEmpty(associatedTenantDN))
            {
                return null;
            }
            // Reads the tenant DN property again and returns only the object name part extracted
            // from it.
            return Context.AdsiConvert.ExtractObjectName(new DN(account.AssociatedTenantDN));
        }

        /// <summary>
        /// Retrieves information about a user office365 SKUs.
        /// </summary>
        public async Task<O365AccountProperties> GetO365AccountPropertiesAsync()
        {
            // Probes once whether the extended Office 365 account interface is available; the
            // result selects both the property getter and whether service validation runs.
            var account = ((IAdmO365Account)GetWrappedObject());
            bool isO365Account2Support = IsO365Account2Support(account);

            // The second-generation getter is used when supported; otherwise the original getter
            // is called, and later casts of licenses to IAdmO365License2 rely on what that object
            // returns.
            IAdmO365AccountProperties officeProperties =
                isO365Account2Support
                ? ((IAdmO365Account2)account).GetOffice365Properties2()
                : account.GetOffice365Properties();

            // Each license becomes an O365LicenseInfo through CreateLicenseInfo, keeping the
            // server's license order.
            var licenses = new List<O365LicenseInfo>(officeProperties.Licenses.Length);
            foreach (IAdmO365License license in officeProperties.Licenses)
            {
                licenses.Add(CreateLicenseInfo(license, false));
            }

            // sorted services to validate
            bool loadServicesToValidate = licenses.Count > 0 && isO365Account2Support;
            // Validation runs only when there is at least one license and the extended interface
            // is supported; otherwise the invalid-plan list is null. Each license is passed with
            // its SKU part number, assigned flag and services, so the resulting array has one
            // entry per license in the same order.
            string[] invalidViablePlans =
                loadServicesToValidate
                ? ValidateServicesAsync(
                    licenses
                        .Select(
                            license =>
                                new O365LicenseModification(license.Sku.SkuPartNumber, license.Assigned,
                                    license.Sku.Services))
                        .ToArray())
                : null;

            // The model combines the account's object id, usage location and sign-in-blocked flag
            // with the converted licenses and the validation result.
            return new O365AccountProperties(officeProperties.ObjectId, officeProperties.Location,
                officeProperties.SignInBlocked, licenses, invalidViablePlans);
        }
        

        /// <summary>
        /// Validates viable plans against targeted licenses & modifications.
        /// </summary>
        /// <remarks>
        /// Returns null if the Adaxes server does not support validating viable plans.
        /// </remarks>
        public string[] ValidateServicesAsync(O365LicenseModification[] licenseModifications)
        {
            // Returns null instead of throwing when the server lacks the extended interface, so
            // callers must treat null as "validation not available".
            var wrappedObject = (IAdmO365Account)GetWrappedObject();
            if (!IsO365Account2Support(wrappedObject))
            {
                return null;
            }

            var validationResults = new List<string>();
            IAdmO365Account2 wrappedObject2 = (IAdmO365Account2)wrappedObject;
            // One validation string is collected per input modification, in input order; an empty
            // input yields an empty array.
            foreach (O365LicenseModification modifiedLicense in licenseModifications)
            {
                string invalidServiceDisplayNames;

                var localServices = new List<IAdmO365Service>();
                foreach (O365ServiceModification serviceModification in modifiedLicense.ServiceModifications)
                {
                    // Each requested service state is rebuilt as a local service object from its
                    // name and assigned flag, with the third constructor argument always false
                    // here.
                    var adsiService = new AdmO365Service(serviceModification.ServiceName, serviceModification.Assigned,
                        false);
                    localServices.Add(adsiService);
                }

                // The server validates the SKU against the proposed service states and reports,
                // through the out parameter, the display names of services it considers invalid
                // for that combination.
                wrappedObject2.ValidateServices(modifiedLicense.SkuPartNumber, localServices.ToArray(), out invalidServiceDisplayNames);
                validationResults.Add(invalidServiceDisplayNames);
            }
            return validationResults.ToArray();
        }

        /// <summary>
        /// Applies the requested sign-in block, usage location, license and service assignments to
        /// the account's current Office 365 properties and writes them back in a single
        /// SetOffice365Properties call.
        /// </summary>
        public void SetO365Properties(O365AccountPropertiesModification properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }
            var account = (IAdmO365Account)GetWrappedObject();
            bool isO365Account2Support = IsO365Account2Support(account);

            IAdmO365AccountProperties o365AccountProperties =
                isO365Account2Support
                ? ((IAdmO365Account2)account).GetOffice365Properties2()
                : account.GetOffice365Properties();

            // SignInBlocked is always overwritten, while a null LocationName leaves the current
            // location unchanged.
            o365AccountProperties.SignInBlocked = properties.SignInBlocked;
            if (properties.LocationName != null)
            {
                o365AccountProperties.Location = properties.LocationName;
            }

            // Service-level changes are applied only when the account has licenses and the
            // extended interface is available; otherwise only the license-level Assigned flag is
            // changed.
            bool licensesExist = o365AccountProperties.Licenses.Length > 0;
            bool supportAssignedModification = licensesExist && isO365Account2Support;

            foreach (IAdmO365License license in o365AccountProperties.Licenses)
            {
                // Licenses with no matching modification for their SKU part number are skipped and
                // keep their current state.
                O365LicenseModification licenseModification = properties.GetLicenseModification(license.Sku.SkuPartNumber);
                if (licenseModification == null)
                {
                    continue;
                }
                license.Assigned = licenseModification.Assigned;
                // Service assignments are touched only for licenses that end up assigned; for an
                // unassigned license the per-service flags are ignored.
                if (license.Assigned && supportAssignedModification)
                {
                    IAdmO365ServiceAssignment[] serviceAssignments = ((IAdmO365License2)license).Services;
                    bool serviceModificationEnabled = false;
                    // Services without a matching modification are skipped. When the license
                    // already allows assignment changes, every changed service is flagged too;
                    // when it does not, a service that was already flagged causes the license to
                    // be flagged after the loop.
                    foreach (IAdmO365ServiceAssignment serviceAssignment in serviceAssignments)
                    {
                        O365ServiceModification serviceModification =
                            licenseModification.GetServiceModification(serviceAssignment.Service.ServiceName);
                        if (serviceModification == null)
                        {
                            continue;
                        }
                        serviceAssignment.Assigned = serviceModification.Assigned;

                        // Adaxes requires parent modification to be enabled.
                        if (license.AssignedModificationEnabled)
                        {
                            serviceAssignment.AssignedModificationEnabled = true;
                        }
                        else if (serviceAssignment.AssignedModificationEnabled)
                        {
                            serviceModificationEnabled = true;
                        }
                    }
                    // Raising the license flag only after the loop lets any one already-flagged
                    // service enable modification for its whole license.
                    if (serviceModificationEnabled)
                    {
                        license.AssignedModificationEnabled = true;
                    }
                }
            }

            // With no cloud object id and no pending changes, the sign-in-blocked field is forced
            // to count as modified, so the save still carries at least that value.
            if (string.IsNullOrEmpty(o365AccountProperties.ObjectId) && !o365AccountProperties.ContainsModifications)
            {
                o365AccountProperties.SignInBlockedModificationEnabled = true;
            }
            account.SetOffice365Properties(o365AccountProperties);
        }

        /// <summary>
        /// Converts one server license into the web model; each service's enabled state is taken
        /// from the assignment when isCreated is true and the license is assigned, otherwise from
        /// the service's own Enabled flag. The only caller in this class passes false.
        /// </summary>
        private O365LicenseInfo CreateLicenseInfo(IAdmO365License license, bool isCreated)
        {
            var license2 = (IAdmO365License2)license;
            var enabledServices = new List<O365ServiceInfo>(license2.Services.Length);
            foreach (IAdmO365ServiceAssignment serviceAssignment in license2.Services)
            {
                // Example: with isCreated false, a service whose Service.Enabled is true is
                // reported as enabled even if its assignment's Assigned flag is false.
                bool serviceEnabled = isCreated && license.Assigned
                                          ? serviceAssignment.Assigned
                                          : serviceAssignment.Service.Enabled;

                // The unconditional cast to the second-generation service interface provides the
                // auto-assignable flag.
                var service2 = (IAdmO365Service2)serviceAssignment.Service;
                enabledServices.Add(new O365ServiceInfo(serviceAssignment.Service.ServiceName,
                                                        serviceAssignment.Service.ServiceDisplayName,
                                                        serviceEnabled,
                                                        service2.IsAutoAssignable));
            }
            // The SKU info is built with its third argument false; the consumed and total unit
            // counts come from the SKU, not from the license.
            return new O365LicenseInfo(
                new O365SkuInfo(
                    license.Sku.SkuPartNumber,
                    license.Sku.DisplayName,
                    false,
                    enabledServices),
                license.Assigned,
                license.Sku.ConsumedUnits,
                license.Sku.TotalUnits);
        }
        /// <summary>
        /// Gets requests for approval from current user.
        /// </summary>
        /// <param name="requestState">
        /// Approval request filter state.
        /// </param>
        /// <returns>
        /// Collection of approvals.
        /// </returns>
        public async Task<Guid[]> GetRequestsForApprovalAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            // Invokes the server method by name with the requested approval state;
            // InvokeAndWrapErrorsAsync turns failures into wrapped errors.
            IAdmCollection requestsCollection = (IAdmCollection)await InvokeAndWrapErrorsAsync(null, null, "GetRequestsForApproval", requestState);

            // Each collection item is a byte array that becomes one request GUID.
            Guid[] requestsIds = CollectionHelper.ToArray(
                requestsCollection, id => new Guid((byte[]) id));

            return requestsIds;
        }
        /// <summary>
        /// Gets approvals for current user.
        /// </summary>
        /// <param name="requestState">
        /// Approval request filter state.
        /// </param>
        /// <returns>
        /// Collection of approval details.
        /// </returns>
        public async Task<Guid[]> GetApprovalsAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            IAdmCollection approvalsCollection = (IAdmCollection)await InvokeAndWrapErrorsAsync(null, null, "GetApprovals", requestState);

            // Same conversion as for requests: every returned byte array becomes one approval
            // GUID.
            Guid[] approvalObjectIds = CollectionHelper.ToArray<object, Guid>(approvalsCollection, id => new Guid((byte [])id));

            return approvalObjectIds;
        }

        /// <summary>
        /// Gets count of user's collection of approvals.
        /// </summary>
        /// <param name="requestState">
        /// Approval request filter state.
        /// </param>
        public async Task<int> GetRequestsForApprovalCountAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            // The count is obtained by fetching and converting the whole GUID list and taking its
            // length, so it costs as much as the full query.
            return (await GetRequestsForApprovalAsync(requestState)).Length;
        }

        /// <summary>
        /// Gets count of user's collection of requests.
        /// </summary>
        /// <param name="requestState">
        /// Approval request filter state.
        /// </param>
        public async Task<int> GetApprovalsCountAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            // As with request counts, the full approval list is loaded just to count it.
            return (await GetApprovalsAsync(requestState)).Length;
        }

        /// <summary>
        /// Gets container of user advanced parameters.
        /// </summary>
        /// <returns>
        /// Container of user advanced parameters.
        /// </returns>
        public UserAdvancedParametersModel GetUserAdvancedParameters()
        {
            // Remote Desktop values come straight from the Terminal Services interface of the
            // wrapped object, while dial-in values come from the property cache loaded further
            // down.
            var tsUser = (IADsTSUserEx)AdmTop;

            // Each Remote Desktop yes/no flag is true for any value other than 0.
            var environment = new EnvironmentSettings(
                tsUser.TerminalServicesInitialProgram,
                tsUser.TerminalServicesWorkDirectory,
                tsUser.ConnectClientDrivesAtLogon != RemoteControlDisabled,
                tsUser.ConnectClientPrintersAtLogon != RemoteControlDisabled,
                tsUser.DefaultToMainPrinter != RemoteControlDisabled);

            // Session limits are copied as-is, and the two action codes are cast directly to their
            // enums without range checks.
            var sessions = new SessionsSettings(
                tsUser.MaxDisconnectionTime,
                tsUser.MaxConnectionTime,
                tsUser.MaxIdleTime,
                (BrokenConnectionAction)tsUser.BrokenConnectionAction,
                (ReconnectionAction)tsUser.ReconnectionAction);

            // Values outside 0 to 4 make ConvertIntToRemoteControlSettings throw
            // ArgumentOutOfRangeException, so an unexpected stored value fails the whole read.
            var remoteControl = ConvertIntToRemoteControlSettings(tsUser.EnableRemoteControl);

            var remoteDesktopProfile = new RemoteDesktopProfileSettings(
                tsUser.TerminalServicesProfilePath,
                tsUser.TerminalServicesHomeDrive,
                tsUser.TerminalServicesHomeDirectory,
                tsUser.AllowLogon != RemoteControlDisabled);

            // Attributes loaded into the property cache in one request so that the
            // GetPropertyValue(s)FromCache calls below can read them; for each dial-in option
            // there is an active attribute and a saved copy.
            var propensToLoad = new[]
            {
                "userParameters",
                "msNPAllowDialin",
                "msNPCallingStationID",
                "msNPSavedCallingStationID",
                "msRADIUSCallbackNumber",
                "msRADIUSFramedIPAddress",
                "msRADIUSFramedRoute",
                "msRADIUSServiceType",
                "msRASSavedCallbackNumber",
                "msRASSavedFramedIPAddress",
                "msRASSavedFramedRoute"
            };
            // GetInfoEx must run before the cache reads below, otherwise they would see stale or
            // missing values.
            AdmTop.GetInfoEx(propensToLoad, 0);

            bool[] isAllowDialinValues = GetPropertyValuesFromCache<bool>("msNPAllowDialin");
            // With no msNPAllowDialin value, access is reported as controlled through remote
            // access policy; true maps to AllowAccess and false to DenyAccess.
            DialInRemoteAccessQualifier? dialInRemoteAccessQualifier = DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy;
            if (isAllowDialinValues != null && isAllowDialinValues.Length > 0)
            {
                dialInRemoteAccessQualifier = isAllowDialinValues[0]
                                                 ? DialInRemoteAccessQualifier.AllowAccess
                                                 : DialInRemoteAccessQualifier.DenyAccess;
            }

            bool isCallerIdVerified;
            // A non-empty active calling station ID means caller ID is verified; otherwise the
            // saved copy is shown as an unverified value.
            string callingStationId = GetPropertyValueFromCache<string>("msNPCallingStationID");
            if (!string.IsNullOrEmpty(callingStationId))
            {
                isCallerIdVerified = true;
            }
            else
            {
                callingStationId = GetPropertyValueFromCache<string>("msNPSavedCallingStationID");
                isCallerIdVerified = false;
            }
            var callerIdOptions = new CallerIdOptions(isCallerIdVerified, callingStationId);

            CallbackOption? callbackOption = null;
            // Callback is Always when the service type equals the callback value and an active
            // callback number exists, SetByCaller when the type matches but no active number
            // exists, and NoCallback for any other type. Example: type 4 with an empty active
            // number gives SetByCaller.
            int radiusServiceType = GetPropertyValueFromCache<int>("msRADIUSServiceType");
            string radiusCallbackNumber = GetPropertyValueFromCache<string>("msRADIUSCallbackNumber");
            string rasSavedCallbackNumber = GetPropertyValueFromCache<string>("msRASSavedCallbackNumber");
            // The displayed number prefers the active callback number and falls back to the saved
            // copy.
            string callbackCaller = string.IsNullOrEmpty(radiusCallbackNumber)
                                        ? rasSavedCallbackNumber
                                        : radiusCallbackNumber;
            if (radiusServiceType == MsRADIUSServiceTypeCallbackConst)
            {
                if (!string.IsNullOrEmpty(radiusCallbackNumber))
                {
                    callbackOption = CallbackOption.Always;
                }
                else
                {
                    callbackOption = CallbackOption.SetByCaller;
                }
            }
            else
            {
                callbackOption = CallbackOption.NoCallback;
            }
            var callbackOptions = new CallbackOptions(callbackCaller, callbackOption);

            bool isStaticIpAddressAssigned;
            IPAddress staticIpAddress = null;
            // A value in the active framed IP attribute means a static address is assigned;
            // otherwise the saved copy, if any, is shown with assignment off.
            int? msRADIUSFramedIPAddress = GetPropertyValueFromCache<int?>("msRADIUSFramedIPAddress");
            if (msRADIUSFramedIPAddress.HasValue)
            {
                isStaticIpAddressAssigned = true;
                // The attribute stores the octets as a big-endian integer. On a little-endian host
                // HostToNetworkOrder reverses it into the byte order the IPAddress(long)
                // constructor expects, for example 0x0A000001 becomes 0x0100000A, read as
                // 10.0.0.1. The uint cast keeps values whose top bit is set from turning into
                // negative longs, which the constructor rejects.
                staticIpAddress = new IPAddress((uint)IPAddress.HostToNetworkOrder(msRADIUSFramedIPAddress.Value));
            }
            else
            {
                isStaticIpAddressAssigned = false;
                int? msRASSavedFramedIPAddress = GetPropertyValueFromCache<int?>("msRASSavedFramedIPAddress");
                if (msRASSavedFramedIPAddress.HasValue)
                {
                    staticIpAddress = new IPAddress((uint)IPAddress.HostToNetworkOrder(msRASSavedFramedIPAddress.Value));
                }
            }
            var staticIpAddressOptions = new StaticIpAddressOptions(isStaticIpAddressAssigned, staticIpAddress);

            bool enableMsRADIUSFramedRoute = false;
            IList<StaticRouteInfo> staticRoutes = null;
            string[] serializedRoutes;
            // Routes from the active attribute mark static routes as enabled; otherwise the saved
            // routes are shown with routing off.
            string[] msRADIUSFramedRoutes = GetPropertyValuesFromCache<string>("msRADIUSFramedRoute");
            if (msRADIUSFramedRoutes != null && msRADIUSFramedRoutes.Length > 0)
            {
                serializedRoutes = msRADIUSFramedRoutes;
                enableMsRADIUSFramedRoute = true;
            }
            else
            {
                string[] msRASSavedFramedRoutes = GetPropertyValuesFromCache<string>("msRASSavedFramedRoute");
                serializedRoutes = msRASSavedFramedRoutes;
            }
            // Each route string is parsed by ConvertStringToStaticRouteInfo, which throws
            // FormatException on a malformed entry and so fails the whole read.
            if (serializedRoutes != null)
            {
                staticRoutes = new List<StaticRouteInfo>(serializedRoutes.Length);
                for (var i = 0; i < serializedRoutes.Length; i++)
                {
                    staticRoutes.Add(ConvertStringToStaticRouteInfo(serializedRoutes[i]));
                }
            }
            var staticRoutesOptions = new StaticRoutesOptions(enableMsRADIUSFramedRoute, staticRoutes);

            var dialInSettings = new DialInSettings(
                dialInRemoteAccessQualifier,
                callerIdOptions,
                callbackOptions,
                staticIpAddressOptions,
                staticRoutesOptions);

            return new UserAdvancedParametersModel(environment, sessions, remoteControl, remoteDesktopProfile, dialInSettings);
        }

        /// <summary>
        /// Save the changes in the container of user advanced parameters.
        /// </summary>
        /// <param name="userAdvancedParameters">
        /// Container of user advanced parameters.
        /// </param>
        public Task<OperationResult> SetUserAdvancedParametersAsync(UserAdvancedParametersModel userAdvancedParameters)
        {
            // Compose modifications list to be executed on demand later.
            List<DirectoryPropertyModification> modificationsList = new List<DirectoryPropertyModification>();

            // A new value object is filled only from the request, so the rebuilt userParameters
            // holds no field that the request does not set.
            UserParamsValue tsUser = new UserParamsValue();

            // Transfer environment settings from userAdvancedParameters to tsUser if all of them are set.
            if (
                userAdvancedParameters.Environment != null &&
                userAdvancedParameters.Sessions != null &&
                userAdvancedParameters.RemoteControl != null &&
                userAdvancedParameters.RemoteDesktopProfile != null)
            {
                tsUser.InitialProgram = userAdvancedParameters.Environment.TerminalServicesInitialProgram;
                tsUser.WorkDirectory = userAdvancedParameters.Environment.TerminalServicesWorkDirectory;
                // Yes/no flags are written as 1 for true and 0 for false, the same values that the
                // read path treats as nonzero or zero.
                tsUser.ConnectClientDrivesAtLogon = userAdvancedParameters.Environment.ConnectClientDrivesAtLogon ? RemoteControlEnableInputNotify : RemoteControlDisabled;
                tsUser.ConnectClientPrintersAtLogon = userAdvancedParameters.Environment.ConnectClientPrintersAtLogon ? RemoteControlEnableInputNotify : RemoteControlDisabled;
                tsUser.DefaultToMainPrinter = userAdvancedParameters.Environment.DefaultToMainPrinter ? RemoteControlEnableInputNotify : RemoteControlDisabled;
                tsUser.MaxDisconnectionTime = userAdvancedParameters.Sessions.MaxDisconnectionTime;
                tsUser.MaxConnectionTime = userAdvancedParameters.Sessions.MaxConnectionTime;
                tsUser.MaxIdleTime = userAdvancedParameters.Sessions.MaxIdleTime;
                tsUser.BrokenConnectionAction = (int)userAdvancedParameters.Sessions.BrokenConnectionAction;
                tsUser.ReconnectionAction = (int)userAdvancedParameters.Sessions.ReconnectionAction;
                // The remote-control settings collapse back into one of the levels 0 to 4,
                // mirroring the read conversion.
                tsUser.EnableRemoteControl = ConvertRemoteControlSettingsToInt(userAdvancedParameters.RemoteControl);
                string homeDirectory = userAdvancedParameters.RemoteDesktopProfile.HomeDirectory;
                // sAMAccountName is loaded into the cache because the home directory may contain a
                // %username% placeholder that is replaced case-insensitively, for example
                // \\srv\home\%USERNAME% for jdoe becomes \\srv\home\jdoe.
                this.AdmTop.GetInfoEx(new string[] { "sAMAccountName" }, 0);
                homeDirectory = Regex.Replace(
                    homeDirectory,
                    "%username%",
                    GetPropertyValueFromCache<string>("sAMAccountName"),
                    RegexOptions.IgnoreCase);
                // Without a home drive, a non-empty home directory must be a local path: a drive
                // letter, a colon and one or more backslash-separated segments without reserved
                // characters or leading or trailing dots, such as C:\Users\jdoe. An empty home
                // directory is accepted here.
                if (string.IsNullOrEmpty(userAdvancedParameters.RemoteDesktopProfile.HomeDrive))
                {
                    if (!string.IsNullOrEmpty(homeDirectory))
                    {
                        const string localPathPattern = @"^[a-z]:(\\(?!\.)[^\\\/:\*\?\""\<\>\|]+(?<!\.))+(\\?)$";
                        var localPathRegexp = new Regex(localPathPattern, RegexOptions.IgnoreCase);

                        if (!localPathRegexp.IsMatch(homeDirectory))
                        {
                            throw new WebApiException(string.Format(
                                Resources.Strings.ErrorUserAdvParamsInvalidLocalPath,
                                homeDirectory), HttpStatusCode.BadRequest);
                        }
                    }
                }
                else
                {
                    // With a home drive set, the home directory is required and must be a UNC
                    // path: two backslashes, a server name that is not purely digits and does not
                    // start or end with a dot, then one or more share or folder segments, such as
                    // \\srv\home\jdoe.
                    if (string.IsNullOrEmpty(homeDirectory))
                    {
                        throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorFieldCannotBeEmpty, "HomeDirectory")
                            , HttpStatusCode.BadRequest);
                    }

                    const string uncPathPattern =
                        @"^\\\\(?!\.)(?![0-9]+\\)[^`~!@#\$\^&\*\(\)=\+\[\]\{\}\\\|;:'\"",\<\>\/\?]+(?<!\.)(\\(?!\.)[^\\\/:\*\?\""\<\>\|]+(?<!\.))+(\\?)$";

                    var uncPathRegexp = new Regex(uncPathPattern, RegexOptions.IgnoreCase);

                    if (!uncPathRegexp.IsMatch(homeDirectory))
                    {
                        throw new WebApiException(string.Format(
                            Resources.Strings.ErrorUserAdvParamsInvalidNetworkPath,
                            homeDirectory), HttpStatusCode.BadRequest);
                    }
                }
                // AllowLogon uses the same 1/0 encoding as the other Remote Desktop flags.
                tsUser.AllowLogon = userAdvancedParameters.RemoteDesktopProfile.AllowLogon ? RemoteControlEnableInputNotify : RemoteControlDisabled;
                tsUser.HomeDirectory = homeDirectory;

                // An empty home drive string leaves HomeDrive at the value object's default rather
                // than writing an empty drive.
                if (userAdvancedParameters.RemoteDesktopProfile.HomeDrive != "")
                {
                    tsUser.HomeDrive = userAdvancedParameters.RemoteDesktopProfile.HomeDrive;
                }

                tsUser.ProfilePath = userAdvancedParameters.RemoteDesktopProfile.ProfilePath;

                // The encoded userParameters value is staged directly on the wrapped object
                // instead of going through modificationsList, so the userParameters branch of the
                // PutModification override is not applied to it.
                AdmTop.Put("userParameters", tsUser.ToLdapValue());
            }

            if (userAdvancedParameters.DialIn != null)
            {
                // A null qualifier leaves msNPAllowDialin untouched. Any non-null qualifier other
                // than AllowAccess or DenyAccess writes a single null value.
                DialInRemoteAccessQualifier? dialInRemoteAccessQualifier = userAdvancedParameters.DialIn.DialInRemoteAccessQualifier;
                if (dialInRemoteAccessQualifier != null)
                {
                    bool? allowAccess = null;
                    switch (userAdvancedParameters.DialIn.DialInRemoteAccessQualifier)
                    {
                        case DialInRemoteAccessQualifier.AllowAccess:
                            allowAccess = true;
                            break;
                        case DialInRemoteAccessQualifier.DenyAccess:
                            allowAccess = false;
                            break;
                    }
                    modificationsList.Add(new DirectoryPropertyModification("msNPAllowDialin", DirectoryPropertyType.Boolean, new object[] { allowAccess }));
                }

                CallerIdOptions callerIdOptions = userAdvancedParameters.DialIn.CallerId;
                if (callerIdOptions != null)
                {
                    // Verifying caller ID without an ID is rejected with 400 Bad Request before
                    // any dial-in modification is applied.
                    if (callerIdOptions.VerifyCallerId && string.IsNullOrEmpty(callerIdOptions.CallerId))
                    {
                        throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorFieldCannotBeEmpty, "CallerId")
                            , HttpStatusCode.BadRequest);
                    }

                    // When verified, both the active and saved attributes get the ID. When not
                    // verified, the active one is cleared and the saved copy keeps the ID if one
                    // was given or is cleared if not, so GetUserAdvancedParameters can show it
                    // again as unverified.
                    if (callerIdOptions.VerifyCallerId)
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msNPCallingStationID", DirectoryPropertyType.CaseIgnoreString, new object[] { callerIdOptions.CallerId }));
                        modificationsList.Add(new DirectoryPropertyModification("msNPSavedCallingStationID", DirectoryPropertyType.CaseIgnoreString, new object[] { callerIdOptions.CallerId }));
                    }
                    else
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msNPCallingStationID", DirectoryPropertyType.CaseIgnoreString, null));
                        if (string.IsNullOrEmpty(callerIdOptions.CallerId))
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msNPSavedCallingStationID", DirectoryPropertyType.CaseIgnoreString, null));
                        }
                        else
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msNPSavedCallingStationID", DirectoryPropertyType.CaseIgnoreString, new object[] { callerIdOptions.CallerId }));
                        }
                    }
                }

                CallbackOptions callbackOptions = userAdvancedParameters.DialIn.Callback;
                if (callbackOptions != null)
                {
                    // Always requires a callback number and is rejected otherwise. Example: Always
                    // with an empty number fails, while SetByCaller with an empty number is
                    // accepted.
                    if (callbackOptions.CallbackOption == CallbackOption.Always &&
                        string.IsNullOrEmpty(callbackOptions.CallbackCaller))
                    {
                        throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorFieldCannotBeEmpty, "CallbackCaller")
                            , HttpStatusCode.BadRequest);
                    }

                    // NoCallback clears only the service type and leaves msRADIUSCallbackNumber as
                    // it is; the other options set the callback service type, and only Always
                    // keeps an active number.
                    if (callbackOptions.CallbackOption == CallbackOption.NoCallback)
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msRADIUSServiceType", DirectoryPropertyType.Integer, null));
                    }
                    else
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msRADIUSServiceType", DirectoryPropertyType.Integer, new object[] { MsRADIUSServiceTypeCallbackConst }));
                        if (callbackOptions.CallbackOption == CallbackOption.Always)
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSCallbackNumber", DirectoryPropertyType.CaseIgnoreString, new object[] { callbackOptions.CallbackCaller }));
                        }
                        else
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSCallbackNumber", DirectoryPropertyType.CaseIgnoreString, null));
                        }
                    }
                    // The saved callback number is written for every option, including NoCallback,
                    // so the last entered number is kept even when callback is off.
                    modificationsList.Add(new DirectoryPropertyModification("msRASSavedCallbackNumber", DirectoryPropertyType.CaseIgnoreString, new object[] { callbackOptions.CallbackCaller }));
                }

                StaticIpAddressOptions staticIpAddressOptions = userAdvancedParameters.DialIn.StaticIpAddress;
                if (staticIpAddressOptions != null)
                {
                    // Assigning a static address without giving one is rejected with 400 Bad
                    // Request.
                    if (staticIpAddressOptions.AssignStaticIPAddress && staticIpAddressOptions.StaticIPAddress == null)
                    {
                        throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorFieldCannotBeEmpty, "StaticIPAddress")
                            , HttpStatusCode.BadRequest);
                    }

                    if (staticIpAddressOptions.StaticIPAddress != null)
                    {
                        // Reverse of the read conversion: on a little-endian host the bytes
                        // 10,0,0,1 read as 0x0100000A and NetworkToHostOrder turns them into
                        // 0x0A000001 before storage.
                        int val = BitConverter.ToInt32(staticIpAddressOptions.StaticIPAddress.GetAddressBytes(), 0);
                        val = IPAddress.NetworkToHostOrder(val);
                        modificationsList.Add(new DirectoryPropertyModification("msRASSavedFramedIPAddress", DirectoryPropertyType.Integer, new object[] { val }));
                        // The saved address is always written when an address is given, and the
                        // active one only when assignment is on. With no address at all, both
                        // attributes are cleared.
                        if (staticIpAddressOptions.AssignStaticIPAddress)
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedIPAddress", DirectoryPropertyType.Integer, new object[] { val }));
                        }
                        else
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedIPAddress", DirectoryPropertyType.Integer, null));
                        }
                    }
                    else
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedIPAddress", DirectoryPropertyType.Integer, null));
                        modificationsList.Add(new DirectoryPropertyModification("msRASSavedFramedIPAddress", DirectoryPropertyType.Integer, null));
                    }
                }

                StaticRoutesOptions staticRoutesOptions = userAdvancedParameters.DialIn.StaticRoutes;
                if (staticRoutesOptions != null)
                {
                    // Enabling static routes without any route is rejected before the per-route
                    // checks.
                    if (staticRoutesOptions.ApplyStaticRoutes)
                    {
                        if (staticRoutesOptions.Routes == null || staticRoutesOptions.Routes.Count == 0)
                        {
                            throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                Resources.Strings.ErrorFieldCannotBeEmpty, "Routes")
                                , HttpStatusCode.BadRequest);
                        }
                    }

                    if (staticRoutesOptions.Routes != null && staticRoutesOptions.Routes.Count > 0)
                    {
                        // Metric must lie between 1 and Int32.MaxValue, so in practice only values
                        // below 1 fail the range check.
                        const int minMetric = 1;
                        const int maxMetric = Int32.MaxValue;
                        foreach (StaticRouteInfo routeInfo in staticRoutesOptions.Routes)
                        {
                            if (routeInfo.DestinationIpAddress == null)
                            {
                                throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorFieldCannotBeEmpty, "DestinationIpAddress")
                                    , HttpStatusCode.BadRequest);
                            }
                            if (routeInfo.MaskIpAddress == null)
                            {
                                throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorFieldCannotBeEmpty, "MaskIpAddress")
                                    , HttpStatusCode.BadRequest);
                            }
                            // Each route needs a contiguous netmask, as checked by MaskIsValid,
                            // and a destination with no bits outside the mask, as checked by
                            // DestinationAddressIsValid; the first failing route aborts the whole
                            // request.
                            if (!MaskIsValid(routeInfo.MaskIpAddress))
                            {
                                throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorUserAdvParamsInvalidRouteMask, routeInfo.MaskIpAddress)
                                    , HttpStatusCode.BadRequest);
                            }
                            if (!DestinationAddressIsValid(routeInfo.DestinationIpAddress, routeInfo.MaskIpAddress))
                            {
                                throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorUserAdvParamsInvalidDestinationAddress,
                                    routeInfo.DestinationIpAddress, routeInfo.MaskIpAddress)
                                    , HttpStatusCode.BadRequest);
                            }
                            if (routeInfo.Metric < minMetric || routeInfo.Metric > maxMetric)
                            {
                                throw new WebApiException(string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorUserAdvParamsMetricRange, routeInfo.Metric,
                                    minMetric, maxMetric)
                                    , HttpStatusCode.BadRequest);
                            }
                        }

                    }

                    // With no routes, both the active and saved route attributes are cleared,
                    // whatever ApplyStaticRoutes says.
                    if (staticRoutesOptions.Routes == null || staticRoutesOptions.Routes.Count == 0)
                    {
                        modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedRoute", DirectoryPropertyType.CaseIgnoreString, null));
                        modificationsList.Add(new DirectoryPropertyModification("msRASSavedFramedRoute", DirectoryPropertyType.CaseIgnoreString, null));
                    }
                    else
                    {
                        // Routes are serialized once as "destination/bits gateway metric" strings.
                        // The active attribute gets them only when routing is applied, while the
                        // saved attribute always gets them.
                        var modificationList = new List<object>(staticRoutesOptions.Routes.Count);
                        foreach (StaticRouteInfo staticRoute in staticRoutesOptions.Routes)
                        {
                            modificationList.Add(ConvertStaticRouteInfoToString(staticRoute));
                        }
                        if (staticRoutesOptions.ApplyStaticRoutes)
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedRoute", DirectoryPropertyType.CaseIgnoreString, modificationList.ToArray()));
                        }
                        else
                        {
                            modificationsList.Add(new DirectoryPropertyModification("msRADIUSFramedRoute", DirectoryPropertyType.CaseIgnoreString, null));
                        }
                        modificationsList.Add(new DirectoryPropertyModification("msRASSavedFramedRoute", DirectoryPropertyType.CaseIgnoreString, modificationList.ToArray()));
                    }
                }

            }

            // The collected dial-in changes are staged one by one through PutModification, then
            // SetInfoAsync commits them together with any userParameters value staged above.
            PutModifications(modificationsList);

            return SetInfoAsync();
        }

        /// <summary>
        /// Restore user application scope settings from the Adaxes directory.
        /// </summary>
        /// <param name="webUIName">Name of the web application with settings scope.</param>
        /// <returns>
        /// User application settings.
        /// </returns>
        public AuthenticatedUserAppSettings GetUserAppSettingsAsync(string webUIName)
        {
            try
            {
                // Re-reads own properties so settings written by another session are visible
                // before the lookup.
                EnsureUserOwnPropertiesReady();

                string serializedAppSettings;
                try
                {
                    // The per-web-UI entry is tried first; if reading it throws, the shared
                    // unscoped entry is read instead.
                    serializedAppSettings = userOwnProperties.GetProperty(BuildWebUIOwnPropertyName(webUIName));
                }
                catch (Exception)
                {
                    /* Else read the settings stored by the previous version */
                    serializedAppSettings = userOwnProperties.GetProperty(AttributeAppSettings);
                }

                // The stored XML string is turned back into UTF-8 bytes and deserialized. Only
                // COMException falls back to defaults; a deserialization failure propagates to the
                // caller.
                Byte[] serializedStringByte = Encoding.UTF8.GetBytes(serializedAppSettings);
                var serializer = new XmlSerializer(typeof(AuthenticatedUserAppSettings));
                using (var memoryStream = new MemoryStream(serializedStringByte))
                {
                    return (AuthenticatedUserAppSettings)serializer.Deserialize(memoryStream);
                }
            }
            catch (COMException)
            {
                // Unable to get the settings, returns default values.
                return new AuthenticatedUserAppSettings(null, AppState.Default, null);
            }
        }

        /// <summary>
        /// Save user application scope settings to the Adaxes directory.
        /// </summary>
        /// <param name="userAppSettings">
        /// User application settings to save.
        /// </param>
        /// <param name="webUIName">Name of the web application with settings scope.</param>
        public OperationResult SetUserAppSettingsAsync(AuthenticatedUserAppSettings userAppSettings, string webUIName)
        {
            try
            {
                // Settings are serialized to XML in memory and decoded as a UTF-8 string so they
                // can be stored as a string property.
                var xmlSerializer = new XmlSerializer(typeof(AuthenticatedUserAppSettings));
                string serializedAppSettings;
                byte[] serializedSettings;
                using (var memoryStream = new MemoryStream())
                {
                    xmlSerializer.Serialize(memoryStream, userAppSettings);
                    serializedSettings = memoryStream.ToArray();
                }
                serializedAppSettings = Encoding.UTF8.GetString(serializedSettings);

                EnsureUserOwnPropertiesReady();

                // Only the per-web-UI entry is written, never the unscoped fallback entry, and
                // WriteProperties commits it at once instead of waiting for SetInfoAsync.
                userOwnProperties.SetProperty(BuildWebUIOwnPropertyName(webUIName), serializedAppSettings);
                userOwnProperties.WriteProperties();
                return new OperationResult(OperationResultType.Success);
            }
            catch (COMException ex)
            {
                // Unable to save the settings.
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }
        }

        /// <summary>
        /// Collects the identity data for the account: its SID, DN, GUID and the SIDs of its token
        /// groups.
        /// </summary>
        public async Task<AccountInfo> GetAccountInfo()
        {
            string[] properties = { "objectSid", "objectGuid", "tokenGroups" };

            // The computed properties come back as strings for objectSid and objectGuid and as
            // byte arrays for tokenGroups, which is why they are converted in different ways
            // below.
            DirectoryPropertyCollection computed = await GetPropertiesAsync(properties);

            // Only the first value of each single-valued property is used.
            var objectSid = new Sid((string)computed["objectSid"][0]);

            object[] objectGuidValueItems = computed["objectGuid"];
            Guid objectGuid = new Guid((string)objectGuidValueItems[0]);

            object[] tokenGroupsValueItems = computed["tokenGroups"];

            return new AccountInfo(objectSid, GetObjectDN(), 
                objectGuid, 
                ConvertToSidArray(tokenGroupsValueItems));
        }

        /// <summary>
        /// Converts each tokenGroups byte array into a Sid read from offset 0; an empty array gives
        /// an empty list.
        /// </summary>
        private IList<Sid> ConvertToSidArray(object[] attributeValues)
        {
            IList<Sid> sids = new List<Sid>(attributeValues.Length);
            for (int i = 0; i < attributeValues.Length; i++)
            {
                sids.Add(new Sid((byte[])attributeValues[i], 0));
            }
            return sids;
        }

        /// <summary>
        /// Example: a web UI named "Admin" gives the property name "WebUISettings.Admin".
        /// </summary>
        private static string BuildWebUIOwnPropertyName(string webUIName)
        {
            return AttributeAppSettings + AttributeSeparator + webUIName;
        }

        private bool DestinationAddressIsValid(IPAddress address, IPAddress mask)
        {
            try
            {
                byte[] addressBytes = address.GetAddressBytes();
                byte[] maskBytes = mask.GetAddressBytes();
                for (int i = 0; i < addressBytes.Length; i++)
                {
                    if ((addressBytes[i] | maskBytes[i]) != maskBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private bool MaskIsValid(IPAddress mask)
        {
            byte[] maskBytes = mask.GetAddressBytes();
            bool zeroMet = false;
            for (int i = 0; i < maskBytes.Length; ++i)
            {
                byte Byte = maskBytes[i];
                for (int j = 7; j >= 0; --j)
                {
                    int current = (Byte >> j) & 1;
                    // After the first zero bit, any later one bit makes the mask non-contiguous.
                    if (zeroMet)
                    {
                        if (current != 0)
                        {
                            return false;
                        }
                        continue;
                    }
                    if (current == 0)
                    {
                        if (i == 0 && j == 7)
                        {
                            // 0.0.0.0
                            return false;
                        }
                        zeroMet = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a stored level to enabled, user-permission and control-level flags: 0 is disabled,
        /// 1 is full control with permission, 2 is full control without it, 3 is view-only with
        /// permission and 4 is view-only without it. Any other value throws.
        /// </summary>
        private RemoteControlSettings ConvertIntToRemoteControlSettings(int settings)
        {
            bool enable;
            bool userPermission;
            RemoteControlLevel level;
            switch (settings)
            {
                case RemoteControlDisabled:
                    enable = false;
                    userPermission = false;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                case RemoteControlEnableInputNotify:
                    enable = true;
                    userPermission = true;
                    level = RemoteControlLevel.FullControl;
                    break;
                case RemoteControlEnableInputNoNotify:
                    enable = true;
                    userPermission = false;
                    level = RemoteControlLevel.FullControl;
                    break;
                case RemoteControlEnableNoInputNotify:
                    enable = true;
                    userPermission = true;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                case RemoteControlEnableNoInputNoNotify:
                    enable = true;
                    userPermission = false;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(settings));
            }

            return new RemoteControlSettings(enable, userPermission, level);
        }

        /// <summary>
        /// Inverse of ConvertIntToRemoteControlSettings. When remote control is disabled, the
        /// permission and level are ignored and 0 is returned.
        /// </summary>
        private int ConvertRemoteControlSettingsToInt(RemoteControlSettings settings)
        {
            if (!settings.Enabled)
            {
                return RemoteControlDisabled;
            }

            if (settings.RequiredUserPermission)
            {
                if (settings.Level == RemoteControlLevel.FullControl)
                {
                    return RemoteControlEnableInputNotify;
                }

                return RemoteControlEnableNoInputNotify;
            }

            if (settings.Level == RemoteControlLevel.FullControl)
            {
                return RemoteControlEnableInputNoNotify;
            }

            return RemoteControlEnableNoInputNoNotify;
        }

        private StaticRouteInfo ConvertStringToStaticRouteInfo(string str)
        {
            int separatorIndex = str.IndexOf('/');
            // A missing slash, or a slash as the last character, fails before any address parsing.
            if (separatorIndex == -1 || separatorIndex == str.Length - 1)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            IPAddress destinationIpAddress;
            try
            {
                destinationIpAddress = IPAddress.Parse(str.Substring(0, separatorIndex));
            }
            catch (FormatException)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            // The first space after the slash ends the prefix length and starts the gateway.
            int whitespaceIndex = str.IndexOf(' ', separatorIndex);
            if (whitespaceIndex == -1 || whitespaceIndex == str.Length - 1)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            int maskBits;
            try
            {
                maskBits = Int32.Parse(
                    str.Substring(separatorIndex + 1, whitespaceIndex - (separatorIndex + 1)),
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            // Prefix lengths above 32 are rejected because they cannot be expressed as an IPv4
            // mask.
            if (maskBits > 32)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            long maskBitsCalculated = 0;
            long unit = 128;
            long octet = 0xFF;
            for (int i = 0; i < maskBits; ++i)
            {
                maskBitsCalculated >>= 1;
                maskBitsCalculated |= unit;
                if ((maskBitsCalculated & octet) == octet)
                {
                    octet <<= 8;
                    octet |= 0xFF;
                    unit <<= 8;
                    unit |= maskBitsCalculated;
                }
            }
            IPAddress maskIpAddress = new IPAddress(maskBitsCalculated);

            // The metric follows the last space, which must come after the gateway's space; the
            // gateway is the text between the two spaces and is not checked as an address.
            int metricSpace = str.LastIndexOf(' ');
            if (metricSpace == -1 || metricSpace == str.Length - 1 || metricSpace <= whitespaceIndex)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }
            string gatewayAddress = str.Substring(whitespaceIndex + 1, metricSpace - whitespaceIndex - 1);

            int metric;
            try
            {
                // NumberStyles.Number also accepts surrounding whitespace, a sign and thousands
                // separators in the metric text.
                metric = Int32.Parse(str.Substring(metricSpace + 1), NumberStyles.Number, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new FormatException(Resources.Strings.ErrorStringInvalid);
            }

            return new StaticRouteInfo(destinationIpAddress, maskIpAddress, metric, gatewayAddress);
        }

        /// <summary>
        /// Serializes a route into the same "destination/bits gateway metric" form that
        /// ConvertStringToStaticRouteInfo reads.
        /// </summary>
        private string ConvertStaticRouteInfoToString(StaticRouteInfo staticRoute)
        {
            int maskBits = 0;
            byte[] maskBytes = staticRoute.MaskIpAddress.GetAddressBytes();
            for (int i = 0; i < maskBytes.Length; ++i)
            {
                int j = 0;
                int b = maskBytes[i];
                while (b != 0)
                {
                    ++maskBits;
                    b = (maskBytes[i] << ++j) & 0xFF;
                }
            }

            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}/{1} {2} {3}",
                staticRoute.DestinationIpAddress,
                maskBits,
                (string.IsNullOrEmpty(staticRoute.GatewayAddress) ? "0.0.0.0" : staticRoute.GatewayAddress),
                staticRoute.Metric);
        }

        #region Basket

        /// <summary>
        /// Gets the basket items.
        /// </summary>
        /// <returns>The basket items.</returns>
        public BasketItem GetItems()
        {
            // An object without a DN cannot hold own properties, so no basket is returned.
            if (String.IsNullOrEmpty(GetObjectDN()))
            {
                return null;
            }

            try
            {
                EnsureUserOwnPropertiesReady();

                bool persistItems;
                // When the persist flag exists but is not "True" or "False", the method falls
                // through and returns null; when it is false, an empty non-persisting basket is
                // returned.
                if (Boolean.TryParse(userOwnProperties.GetProperty(AttributePersistItems), out persistItems))
                {
                    BasketItem returnValue = new BasketItem(false);

                    if (persistItems)
                    {
                        returnValue.PersistItems = true;

                        string itemStringCollection = userOwnProperties.GetProperty(AttributeBasketItems);
                        if (!String.IsNullOrEmpty(itemStringCollection))
                        {
                            // Stored GUIDs are comma separated, and entries that do not parse as
                            // GUIDs are dropped silently.
                            string[] itemStringArray = itemStringCollection.Split(',');

                            IList<Guid> basketItems = new List<Guid>();
                            foreach (string itemString in itemStringArray)
                            {
                                Guid currentItem;
                                if (Guid.TryParse(itemString, out currentItem))
                                {
                                    basketItems.Add(currentItem);
                                }
                            }
                            // For speed (SF-21196, SF-27117).
                            if (basketItems.Count > 100)
                            {
                                // Verify items existence (SF-25252, SF-21196, SF-11080).
                                // We use virtual root searcher to ensure all existing items will be returned.
                                IAdmDirectorySearcher searcher =
                                    (IAdmDirectorySearcher)Context.ObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse).GetWrappedObject();
                                // One OR filter over all basket GUIDs is searched across the
                                // virtual root in pages of 500, and only objectGuid is loaded.
                                // Items that are no longer found disappear from the list.
                                searcher.SearchFilter = FilterBuilder.CreateOrred("objectGuid", basketItems);
                                searcher.PageSize = 500;
                                searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
                                searcher.VirtualRoot = true;
                                searcher.SetPropertiesToLoad("objectGuid");
                                using (IAdmSearchResultIterator iterator = searcher.ExecuteSearch())
                                {
                                    // The list is rebuilt from the search results, so it follows
                                    // result order instead of the stored order.
                                    AdmSearchResult[] results = iterator.FetchAll();
                                    basketItems = new List<Guid>();
                                    foreach (AdmSearchResult result in results)
                                    {
                                        basketItems.Add(new Guid((byte[])result.Properties[0].Value));
                                    }
                                }

                                // The pruned list is written back at once, so later reads skip the
                                // search for items already removed.
                                itemStringArray = Array.ConvertAll(basketItems.ToArray(), x => x.ToString());
                                this.userOwnProperties.SetProperty(AttributeBasketItems, String.Join(",", itemStringArray));
                                this.userOwnProperties.WriteProperties();
                            }
                            foreach (Guid basketItem in basketItems)
                            {
                                returnValue.Add(basketItem);
                            }
                        }
                    }

                    return returnValue;
                }
            }
            catch (COMException comException)
            {
                // A missing own property means the basket was never stored; a persisting empty
                // basket is created, saved through SetItems and returned. Any other COM error is
                // rethrown.
                if (comException.ErrorCode == (int)AdsiError.E_ADS_PROPERTY_NOT_FOUND)
                {
                    BasketItem basketItem = new BasketItem(true);
                    this.SetItems(basketItem); // Init.
                    return basketItem;
                }
                else
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the basket items.
        /// </summary>
        /// <param name="basketItem">The item.</param>
        public void SetItems(BasketItem basketItem)
        {
            // Does nothing for an object without a DN, mirroring GetItems.
            if (!String.IsNullOrEmpty(GetObjectDN()))
            {
                EnsureUserOwnPropertiesReady();

                // The persist flag is always stored as "True" or "False". The item list is
                // rewritten only when persisting, so turning persistence off leaves the previous
                // list stored but unread.
                userOwnProperties.SetProperty(AttributePersistItems, basketItem.PersistItems.ToString());
                if (basketItem.PersistItems)
                {
                    Guid[] currentItems = basketItem.Get();
                    string[] itemStringsArray =
                        Array.ConvertAll(currentItems, x => x.ToString());
                    userOwnProperties.SetProperty(AttributeBasketItems, String.Join(",", itemStringsArray));
                }

                // Both properties are committed together by a single WriteProperties call.
                userOwnProperties.WriteProperties();
            }
        }

        /// <summary>
        /// Ensures that the user own properties object is created and its properties are up to date.
        /// </summary>
        private void EnsureUserOwnPropertiesReady()
        {
            // The wrapped object is re-cast and re-read on every call, so each reader or writer
            // starts from current stored values and overwrites any unsaved own-property changes.
            userOwnProperties = (IAdmUserOwnProperties)AdmTop;
            userOwnProperties.ReadProperties();
        }
        #endregion


        /// <summary>
        /// Each call hands the wrapped user to the factory and returns whatever manager it builds.
        /// </summary>
        public IFavoritesManager GetFavoritesManager()
        {
            return favoritesManager((IAdmUser)AdmTop);
        }

        /// <summary>
        /// Gets the object automator used for exchange recipient operations.
        /// </summary>        
        /// <returns>Exchange recipient operations object automator.</returns>
        public override IExchangeRecipientOps GetRecipientOperations()
        {
            // The factory receives this wrapper, so the operations act on this user.
            return mailboxOpsFactory(this);
        }

        /// <summary>
        /// Adds side effects for userAccountControl and replaces the handling of userParameters;
        /// every other property goes straight to the base implementation.
        /// </summary>
        protected override void PutModification(DirectoryPropertyModification modification)
        {
            if (modification == null)
            {
                throw new ArgumentNullException(nameof(modification));
            }

            // Checking whether the modification changes the userAccountControl attribute.
            if (StringComparer.OrdinalIgnoreCase.Equals("userAccountControl", modification.PropertyName))
            {
                // Only a single integer value is inspected; other shapes of userAccountControl
                // modification skip the side effects and go straight to the base.
                object[] modificationValues = modification.Values;
                if (modification.PropertyType == DirectoryPropertyType.Integer &&
                    modificationValues != null &&
                    modificationValues.Length == 1)
                {
                    // Retrieving actual values.
                    int uControl = (int)modificationValues[0];

                    // Checking whether the modification is mask-modification.
                    if (!modification.Mask.HasValue ||
                        (modification.Mask.Value & UserAccountControlCannotChangePassword) != 0)
                    {
                        // Checking whether the user account control field contains the cannot-change-password flag.                        
                        bool mustChangePwdValue =
                            (uControl & UserAccountControlCannotChangePassword) != 0;

                        // Setting value for the adm-CanNotChangePassword attribute.
                        AdmTop.Put("adm-CanNotChangePassword", mustChangePwdValue);
                    }

                    // Checking whether the modification is mask-modification.
                    if (!modification.Mask.HasValue ||
                        (modification.Mask.Value & UserAccountControlMustChangePassword) != 0)
                    {
                        // Checking whether the user account control field contains the must-change-password flag.                        
                        bool mustChangePwdValue =
                            (uControl & UserAccountControlMustChangePassword) != 0;

                        // Putting value to pwdLastSet attribute.
                        PutPwdLastSetForMustChangePassword(mustChangePwdValue);
                    }
                }
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals("userParameters", modification.PropertyName))
            {
                // The new userParameters value is merged into the current stored one and put on
                // the wrapped object directly; the early return keeps the base class from applying
                // the raw value as well.
                string newTransformedValue = TransformUserParametersModificationValues((UserParametersValue)modification.Values[0]);
                ((IADs)GetWrappedObject()).Put(modification.PropertyName, newTransformedValue);
                return;
            }

            // userAccountControl also reaches the base after its side effects, so the flag value
            // itself is still written.
            base.PutModification(modification);
        }

        /// <summary>
        /// Set the value of the pwdLastSet attribute in accordance with mustChangePwdValue param.
        /// </summary>
        /// <param name="mustChangePwdValue">
        /// true to set pwdLastSet to 0.
        /// false to set pwdLastSet to -1, -1.
        /// <see cref="AdsLargeInteger"/>
        /// </param>
        private void PutPwdLastSetForMustChangePassword(bool mustChangePwdValue)
        {
            // Getting original object attribute value.
            object[] pwdList = GetPropertyValues("pwdLastSet", false);
            // A pwdLastSet that is missing, multi-valued or not a large integer is treated as
            // unknown, and in that case the new value is written unconditionally.
            IADsLargeInteger lastPwdAttrValue = null;
            if (pwdList != null && pwdList.Length == 1)
            {
                try
                {
                    lastPwdAttrValue = (IADsLargeInteger)pwdList[0];
                }
                catch (InvalidCastException)
                {
                    lastPwdAttrValue = null;
                }
            }

            // Choosing correct value for the attribute.
            AdsLargeInteger newPwdAttrValue = mustChangePwdValue ? new AdsLargeInteger(0L) : new AdsLargeInteger(-1, -1);

            if (lastPwdAttrValue == null)
            {
                AdmTop.Put("pwdLastSet", newPwdAttrValue);
                return;
            }

            // Changing the value of user's pwdLastSet attribute if necessary.
            if (mustChangePwdValue)
            {
                // Checking whether the user account actual value is unspecified.
                if (!AdsLargeInteger.IsUnspecified(lastPwdAttrValue))
                {
                    AdmTop.Put("pwdLastSet", newPwdAttrValue);
                }
            }
            else
            {
                // Checking whether the user account actual value is NOT unspecified.
                if (AdsLargeInteger.IsUnspecified(lastPwdAttrValue))
                {
                    AdmTop.Put("pwdLastSet", newPwdAttrValue);
                }
            }
        }

        /// <summary>
        /// Any exception from the cast or the ping, including a missing interface, is taken as "not
        /// supported". Every caller repeats this probe.
        /// </summary>
        private bool IsO365Account2Support(IAdmO365Account o365Account)
        {
            try
            {
                ((IAdmO365Account2)o365Account).PingIAdmO365Account2();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Transfers information from the provided value to the LDAP
        /// formatted value, so every property will be forwarded to AD on Put() call without any spoil.
        /// </summary>
        private string TransformUserParametersModificationValues(UserParametersValue modificationValue)
        {
            // Starts from the decoded current userParameters, or an empty value when there is
            // none, so Remote Desktop fields the modification leaves null keep their stored
            // content.
            object[] originalLdapValue = GetPropertyValues("userParameters", false);
            UserParamsValue tsUser;
            if (originalLdapValue != null && originalLdapValue[0] != null)
            {
                tsUser = UserParamsValue.CreateFromLdapValue(originalLdapValue[0]);
            }
            else
            {
                tsUser = new UserParamsValue();
            }
            UserParametersValue modification = modificationValue;
            // String fields are overlaid only when non-null, and HomeDrive only when non-empty.
            if (modification.HomeDirectory != null)
            {
                tsUser.HomeDirectory = modification.HomeDirectory as string;
            }
            if (modification.InitialProgram != null)
            {
                tsUser.InitialProgram = modification.InitialProgram as string;
            }

            if (modification.ProfilePath != null)
            {
                tsUser.ProfilePath = modification.ProfilePath as string;
            }

            if (modification.WorkDirectory != null)
            {
                tsUser.WorkDirectory = modification.WorkDirectory as string;
            }
            if (!string.IsNullOrEmpty(modification.HomeDrive))
            {
                tsUser.HomeDrive = modification.HomeDrive;
            }
            // The numeric and flag fields are always taken from the modification, so they replace
            // the stored values even when the caller meant to change only a path.
            tsUser.AllowLogon = modification.AllowLogon;
            tsUser.BrokenConnectionAction = modification.BrokenConnectionAction;
            tsUser.ConnectClientDrivesAtLogon = modification.ConnectClientDrivesAtLogon;
            tsUser.ConnectClientPrintersAtLogon = modification.ConnectClientPrintersAtLogon;
            tsUser.DefaultToMainPrinter = modification.DefaultToMainPrinter;
            tsUser.EnableRemoteControl = modification.EnableRemoteControl;
            tsUser.MaxConnectionTime = modification.MaxConnectionTime;
            tsUser.MaxDisconnectionTime = modification.MaxDisconnectionTime;
            tsUser.MaxIdleTime = modification.MaxIdleTime;
            tsUser.ReconnectionAction = modification.ReconnectionAction;
            // The merged object is re-encoded into the LDAP string form that PutModification
            // stages.
            return tsUser.ToLdapValue();
        }

    }

}
