/*
 * Exposes a user's password operations, approval requests, Microsoft 365 license copying and
 * advanced parameters (remote desktop environment, sessions, remote control, profile and dial-in
 * settings). The advanced parameters travel in both directions. GetUserAdvancedParameters reads
 * raw directory attributes into one settings object, and SetUserAdvancedParametersAsync turns that
 * object back into a list of attribute modifications. For many dial-in settings the directory
 * holds a live attribute and a saved copy. The reader treats a non-empty live value as "enabled"
 * and otherwise shows the saved copy, and the writer always updates the saved copy while setting
 * or clearing the live one. Keeping that pairing the same in both methods is what lets a setting
 * read back as it was written.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using UserAdvancedParameters = Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory
{
    /// <summary>
    /// Implements directory user representation.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryUser))]
    public class DirectoryUser : DirectoryObject<IAdmUser>, IDirectoryUser
    {
        /// <summary>
        /// Codes stored in the EnableRemoteControl field of userParameters.
        /// ConvertIntToRemoteControlSettings and ConvertRemoteControlSettingsToInt map between
        /// these five codes and the enabled, permission and level triple, so both methods must
        /// change together.
        /// </summary>
        private const int RemoteControlDisabled = 0;
        private const int RemoteControlEnableInputNotify = 1;
        private const int RemoteControlEnableInputNoNotify = 2;
        private const int RemoteControlEnableNoInputNotify = 3;
        private const int RemoteControlEnableNoInputNoNotify = 4;

        /// <summary>
        /// The msRADIUSServiceType value that the reader takes to mean callback is on. The writer
        /// stores it for every callback option other than NoCallback, and it is only ever compared
        /// with equality.
        /// </summary>
        private const int MsRadiusServiceTypeCallbackConst = 4;

        /// <inheritdoc />
        public DirectoryUser(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        /// <inheritdoc />
        public CanChangePasswordResult CanChangePassword()
        {
            // Each step is logged around the call: enter, exit on success, or exit with the
            // exception. The adaptee is viewed through IChangePassword to get the result.
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.CanChange));

            try
            {
                CanChangePasswordResult result = GetAdapteeAs<IChangePassword>().CanChange();

                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.CanChange));

                return result;
            }
            catch (Exception exception)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.CanChange), exception);

                // Failures are rethrown as whatever NormalizeException builds from the caught
                // exception, so callers never see the raw adaptee exception from here.
                throw Context.AdsiConvert.NormalizeException(exception);
            }
        }

        /// <inheritdoc />
        public ConfirmPasswordResult ConfirmPassword(string password)
        {
            // Follows the same log, call and normalize pattern as CanChangePassword, passing the
            // password through unchanged.
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.ConfirmPassword));

            try
            {
                ConfirmPasswordResult result = GetAdapteeAs<IChangePassword>().ConfirmPassword(password);

                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.ConfirmPassword));

                return result;
            }
            catch (Exception exception)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, nameof(IChangePassword) + "." + nameof(IChangePassword.ConfirmPassword), exception);

                throw Context.AdsiConvert.NormalizeException(exception);
            }
        }

        /// <inheritdoc />
        public Task<OperationResult> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            // The adaptee is copied into a local before building the lambda, so the deferred call
            // runs against the object current at this moment rather than reading the Adaptee
            // property again later.
            IAdmUser adaptee = Adaptee;
            return ExecuteTaskSafe(
                () => adaptee.ChangePassword(oldPassword, newPassword),
                nameof(IADsUser) + "." + nameof(IADsUser.ChangePassword));
        }

        /// <inheritdoc />
        public Task<OperationResult> SetPasswordAsync(string newPassword)
        {
            // Captures the adaptee for the same reason as ChangePasswordAsync before handing the
            // call to ExecuteTaskSafe.
            IAdmUser adaptee = Adaptee;
            return ExecuteTaskSafe(
                () => adaptee.SetPassword(newPassword),
                nameof(IADsUser) + "." + nameof(IADsUser.SetPassword));
        }

        /// <inheritdoc />
        public UserAdvancedParameterSettings GetUserAdvancedParameters()
        {
            // Every attribute read by the cached lookups below must appear in this list, because
            // all of them are requested together in the single GetInfo call that follows. A new
            // dial-in attribute needs an entry here as well as a read further down.
            string[] properties =
            [
                // 'Environment' / 'Sessions' / 'Remote Control' / 'Remote Desktop Services Profile'
                // + 'Remote control' setting
                "userParameters",
                // 'Dial-in', 'Network Access Permission' setting
                "msNPAllowDialin",
                // 'Dial-in', 'Verify Caller ID', 'Caller ID' setting
                "msNPCallingStationID",
                // 'Dial-in', 'Verify Caller ID', 'Caller ID' setting (saved value)
                "msNPSavedCallingStationID",
                // 'Dial-in', 'Callback', 'No Callback/Set by Caller/Always Callback to' settings
                "msRADIUSCallbackNumber",
                // 'Dial-in', 'Assign Static IP address', 'Use static IPv4 address' setting
                "msRADIUSFramedIPAddress",
                // 'Dial-in', 'Assign Static IP address', 'Use static IPv6 prefix' setting
                "msRADIUS-FramedIpv6Prefix",
                // 'Dial-in', 'Assign Static IP address', 'Interface identifier' setting
                "msRADIUS-FramedInterfaceId",
                // 'Dial-in', 'Static Routes', 'Apply Static Routes' setting
                "msRADIUSFramedRoute",
                // 'Dial-in', 'Static Routes', 'Apply Static Routes' setting
                "msRADIUS-FramedIpv6Route",
                // 'Dial-in', 'Callback', 'Always Callback to' option
                "msRADIUSServiceType",
                // 'Dial-in', 'Callback', 'Always Callback to' setting (saved value)
                "msRASSavedCallbackNumber",
                // 'Dial-in', 'Assign Static IP address', 'Use static IPv4 address' setting (saved value)
                "msRASSavedFramedIPAddress",
                // 'Dial-in', 'Assign Static IP address', 'Use static IPv6 prefix' setting (saved value)
                "msRADIUS-SavedFramedIpv6Prefix",
                // 'Dial-in', 'Assign Static IP address', 'Use static IPv6 interface id' setting (saved value)
                "msRADIUS-SavedFramedInterfaceId",
                // 'Dial-in', 'Static Routes', 'Apply Static Routes' setting (saved value)
                "msRASSavedFramedRoute",
                // 'Dial-in', 'Static Routes', 'Apply Static Routes' setting (saved value)
                "msRADIUS-SavedFramedIpv6Route"
            ];

            // Loads the listed attributes in one request before any GetCachedPropertyValue call
            // below reads them.
            GetInfo(properties);

            // A missing userParameters value is replaced by a fresh DTO, so the conversions below
            // work on its defaults instead of null.
            var userParameters = GetCachedPropertyValue<UserParametersDto>("userParameters") ?? new UserParametersDto();

            // Text fields that are null become empty strings, and each flag is true for any
            // non-zero value, so both 1 and 5 read as enabled.
            var environmentSettings = new UserAdvancedParameters.EnvironmentSettings(
                (string)userParameters.InitialProgram ?? string.Empty,
                (string)userParameters.WorkDirectory ?? string.Empty,
                userParameters.ConnectClientDrivesAtLogon != 0,
                userParameters.ConnectClientPrintersAtLogon != 0,
                userParameters.DefaultToMainPrinter != 0);

            // The stored integers are cast straight to the enum types; the cast does not check
            // that a value is a defined member.
            var sessionsSettings = new UserAdvancedParameters.SessionsSettings(
                userParameters.MaxDisconnectionTime,
                userParameters.MaxConnectionTime,
                userParameters.MaxIdleTime,
                (UserAdvancedParameters.BrokenConnectionAction)userParameters.BrokenConnectionAction,
                (UserAdvancedParameters.ReconnectionAction)userParameters.ReconnectionAction);

            // Throws ArgumentOutOfRangeException when the stored code is outside 0 to 4, which
            // makes the whole read fail.
            var remoteControlSettings = ConvertIntToRemoteControlSettings(userParameters.EnableRemoteControl);

            var homeDirectory = (string)userParameters.HomeDirectory ?? string.Empty;
            string? driveLetter = userParameters.HomeDrive;

            // A home directory that is a network path needs a drive letter to map it to. When none
            // is stored, "Z:" is shown. This happens only in the returned settings; nothing is
            // written back here.
            if (UserParamsValue.IsNetworkPath(homeDirectory) && string.IsNullOrEmpty(driveLetter))
            {
                driveLetter = "Z:";
            }

            var remoteDesktopSettings = new RemoteDesktopProfileSettings(
                (string)userParameters.ProfilePath ?? string.Empty,
                driveLetter ?? string.Empty,
                homeDirectory,
                userParameters.AllowLogon != 0);

            // With no stored value the qualifier stays ThroughRemoteAccessPolicy. True maps to
            // AllowAccess and false to DenyAccess, mirroring the writer, which clears the
            // attribute for ThroughRemoteAccessPolicy.
            bool? dialinFlag = GetCachedPropertyValue<bool?>("msNPAllowDialin");

            DialInRemoteAccessQualifier dialInRemoteAccessQualifier = DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy;
            if (dialinFlag.HasValue)
            {
                dialInRemoteAccessQualifier = dialinFlag.Value ? DialInRemoteAccessQualifier.AllowAccess : DialInRemoteAccessQualifier.DenyAccess;
            }

            string? callingStationId = GetCachedPropertyValue<string?>("msNPCallingStationID");
            bool verifyCallerId;
            string? callerId;

            // A non-empty live caller ID means verification is on. Otherwise verification is off
            // and the saved caller ID is shown, so a number the writer kept in the saved attribute
            // can be displayed again.
            if (!string.IsNullOrEmpty(callingStationId))
            {
                verifyCallerId = true;
                callerId = (string?)callingStationId;
            }
            else
            {
                string? msNpSavedCallingStationId = GetCachedPropertyValue<string?>("msNPSavedCallingStationID");
                verifyCallerId = false;
                callerId = (string?)msNpSavedCallingStationId;
            }

            var callerIdOptions = new UserAdvancedParameters.CallerIdOptions(verifyCallerId, callerId);

            int msRadiusServiceType = GetCachedPropertyValue<int>("msRADIUSServiceType");
            string? callbackCaller = GetCachedPropertyValue<string?>("msRADIUSCallbackNumber");
            string? savedCallbackCaller = GetCachedPropertyValue<string?>("msRASSavedCallbackNumber");
            // The shown callback number prefers the live value and falls back to the saved one.
            // For example, live null and saved "555" gives "555".
            string? combinedCallbackCaller = string.IsNullOrEmpty(callbackCaller) ? savedCallbackCaller : callbackCaller;

            CallbackOption? callbackOption;

            // Service type 4 together with a non-empty live number reads as Always, and type 4
            // without one reads as SetByCaller. Any other type, including an absent value, reads
            // as NoCallback whatever numbers are stored.
            if (msRadiusServiceType == MsRadiusServiceTypeCallbackConst)
            {
                if (!string.IsNullOrEmpty(callbackCaller))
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

            var callbackOptions = new UserAdvancedParameters.CallbackOptions(combinedCallbackCaller, callbackOption);

            // Each address part below follows the live-or-saved rule: the live attribute sets the
            // Enabled flag, and the saved attribute supplies the value when the live one is
            // absent.
            StaticIpAddressOptions ipAddressOptions = new();

            int? msRadiusFramedIpAddress = GetCachedPropertyValue<int?>("msRADIUSFramedIPAddress");

            if (msRadiusFramedIpAddress.HasValue)
            {
                ipAddressOptions.IpV4AddressEnabled = true;
                ipAddressOptions.IpV4Address = new IPAddress((uint)IPAddress.HostToNetworkOrder(msRadiusFramedIpAddress.Value)).ToString();
            }
            else
            {
                // When only the saved address exists, its text is filled in and IpV4AddressEnabled
                // is not set in this branch.
                int? msRadiusSavedFramedIpAddress = GetCachedPropertyValue<int?>("msRASSavedFramedIPAddress");
                if (msRadiusSavedFramedIpAddress.HasValue)
                {
                    ipAddressOptions.IpV4Address = new IPAddress((uint)IPAddress.HostToNetworkOrder(msRadiusSavedFramedIpAddress.Value)).ToString();
                }
            }

            // The flag is set first and cleared only when the live prefix turns out null or empty.
            // In that case the saved prefix is shown instead, with the flag false.
            ipAddressOptions.IpV6PrefixEnabled = true;
            ipAddressOptions.IpV6Prefix = GetCachedPropertyValue<string?>("msRADIUS-FramedIpv6Prefix");

            if (string.IsNullOrEmpty(ipAddressOptions.IpV6Prefix))
            {
                ipAddressOptions.IpV6PrefixEnabled = false;
                ipAddressOptions.IpV6Prefix = GetCachedPropertyValue<string?>("msRADIUS-SavedFramedIpv6Prefix");
            }

            // Interface ID uses the same live-then-saved rule as the IPv6 prefix.
            ipAddressOptions.IpV6InterfaceIdEnabled = true;
            ipAddressOptions.IpV6InterfaceId = GetCachedPropertyValue<string?>("msRADIUS-FramedInterfaceId");

            if (string.IsNullOrEmpty(ipAddressOptions.IpV6InterfaceId))
            {
                ipAddressOptions.IpV6InterfaceIdEnabled = false;
                ipAddressOptions.IpV6InterfaceId = GetCachedPropertyValue<string?>("msRADIUS-SavedFramedInterfaceId");
            }

            bool applyStaticRoutes = false;

            string[] ipV6Routes = GetCachedPropertyValues<string>("msRADIUS-FramedIpv6Route") ?? [];
            string[] ipV4Routes = GetCachedPropertyValues<string>("msRADIUSFramedRoute") ?? [];

            // Routes count as applied when either live list has an entry. Only when both live
            // lists are empty are the saved lists loaded, and applyStaticRoutes then stays false.
            // A write with Apply on but no routes therefore reads back as not applied.
            if (ipV4Routes.Length > 0 || ipV6Routes.Length > 0)
            {
                applyStaticRoutes = true;
            }
            else
            {
                ipV6Routes = GetCachedPropertyValues<string>("msRADIUS-SavedFramedIpv6Route") ?? [];
                ipV4Routes = GetCachedPropertyValues<string>("msRASSavedFramedRoute") ?? [];
            }

            // IPv6 routes are added before IPv4 ones, so the list order is not the order the
            // directory stored them across the two attributes.
            var staticRouteInfos = new List<StaticRouteInfo>(ipV4Routes.Length + ipV6Routes.Length);

            foreach (string route in ipV6Routes)
            {
                // Entries that the parser cannot turn into a route (null result) are dropped
                // silently instead of failing the read.
                StaticRouteInfo? routeInfo = StaticRouteInfoConvert.ParseIpV6(route);
                if (routeInfo != null)
                {
                    staticRouteInfos.Add(routeInfo);
                }
            }

            foreach (string route in ipV4Routes)
            {
                StaticRouteInfo? routeInfo = StaticRouteInfoConvert.ParseIpV4(route);
                if (routeInfo != null)
                {
                    staticRouteInfos.Add(routeInfo);
                }
            }

            var staticRoutesOptions = new StaticRoutesOptions(
                applyStaticRoutes,
                staticRouteInfos);

            var dialInSettings = new UserAdvancedParameters.DialInSettings(
                dialInRemoteAccessQualifier,
                callerIdOptions,
                callbackOptions,
                ipAddressOptions,
                staticRoutesOptions);

            // The five groups are always filled; no part of the result is null.
            return new UserAdvancedParameterSettings(
                environmentSettings,
                sessionsSettings,
                remoteControlSettings,
                remoteDesktopSettings,
                dialInSettings);
        }

        /// <inheritdoc />
        public Task<OperationResult> SetUserAdvancedParametersAsync(UserAdvancedParameterSettings settings)
        {
            // A null settings object is rejected up front. Null groups inside it are allowed and
            // simply skip their attributes.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Modifications are collected here and handed over together at the end, so the groups
            // below only decide which attributes appear in the list.
            var propertyModificationDtos = new List<DirectoryPropertyModificationDto>();

            // userParameters packs all four groups into one value, so it is rewritten only when
            // all four are supplied. If any one group is null, the whole value is left untouched.
            if (settings.Environment != null &&
                settings.Sessions != null &&
                settings.RemoteControl != null &&
                settings.RemoteDesktopProfile != null)
            {
                // Each flag becomes 1 unless it is false. Null text becomes an empty string,
                // matching how the reader turns empty stored fields into empty strings.
                var userParameters = new UserParametersDto
                {
                    InitialProgram = (object)settings.Environment.TerminalServicesInitialProgram ?? string.Empty,
                    WorkDirectory = (object)settings.Environment.TerminalServicesWorkDirectory ?? string.Empty,
                    ConnectClientDrivesAtLogon = settings.Environment.ConnectClientDrivesAtLogon != false ? 1 : 0,
                    ConnectClientPrintersAtLogon = settings.Environment.ConnectClientPrintersAtLogon != false ? 1 : 0,
                    DefaultToMainPrinter = settings.Environment.DefaultToMainPrinter != false ? 1 : 0,
                    MaxDisconnectionTime = settings.Sessions.MaxDisconnectionTime,
                    MaxConnectionTime = settings.Sessions.MaxConnectionTime,
                    MaxIdleTime = settings.Sessions.MaxIdleTime,
                    BrokenConnectionAction = (int)settings.Sessions.BrokenConnectionAction,
                    ReconnectionAction = (int)settings.Sessions.ReconnectionAction,
                    EnableRemoteControl = ConvertRemoteControlSettingsToInt(settings.RemoteControl),
                    AllowLogon = settings.RemoteDesktopProfile.AllowLogon != false ? 1 : 0,
                    HomeDirectory = (object)settings.RemoteDesktopProfile.HomeDirectory ?? string.Empty
                };

                // An empty drive leaves HomeDrive at the DTO default. AreValuesEqual treats null
                // and empty drives as equal, so this does not force a write by itself.
                if (!string.IsNullOrEmpty(settings.RemoteDesktopProfile.HomeDrive))
                {
                    userParameters.HomeDrive = settings.RemoteDesktopProfile.HomeDrive;
                }

                userParameters.ProfilePath = (object)settings.RemoteDesktopProfile.ProfilePath ?? string.Empty;

                // The current value is read with GetPropertyValue rather than the cached lookup
                // used by the reader. A missing value compares as a default DTO.
                var oldUserUserParameters = GetPropertyValue<UserParametersDto>("userParameters") ?? new UserParametersDto();
                // Writing only on a difference keeps an unchanged userParameters value out of the
                // modification list.
                if (!AreValuesEqual(oldUserUserParameters, userParameters))
                {
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "userParameters", DirectoryValueType.UserParameters, [userParameters]));
                }
            }

            if (settings.DialIn != null)
            {
                // A null qualifier leaves msNPAllowDialin untouched. A non-null one always adds a
                // modification, either setting a single Boolean value or clearing the attribute.
                if (settings.DialIn.DialInRemoteAccessQualifier != null)
                {
                    bool? dialInValue = null;

                    // ThroughRemoteAccessPolicy leaves dialInValue null, so the attribute is cleared. A cleared
                    // attribute reads back as ThroughRemoteAccessPolicy.
                    switch (settings.DialIn.DialInRemoteAccessQualifier)
                    {
                        case UserAdvancedParameters.DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy:
                            break;
                        case UserAdvancedParameters.DialInRemoteAccessQualifier.AllowAccess:
                            dialInValue = true;
                            break;
                        case UserAdvancedParameters.DialInRemoteAccessQualifier.DenyAccess:
                            dialInValue = false;
                            break;
                    }

                    // A null array here clears the attribute rather than writing an empty value.
                    // Any qualifier outside the three cases also leaves dialInValue null and so
                    // clears it.
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msNPAllowDialin",
                            DirectoryValueType.Boolean, dialInValue is { } dialIn ? [dialIn] : null));
                }

                // Verify on writes the number to both the live and saved attributes. Verify off
                // clears the live one and keeps the number only in the saved attribute, or clears
                // that too when the number is empty. This matches the reader, which shows the
                // saved number when the live one is empty.
                if (settings.DialIn.CallerId != null)
                {
                    var callerIdOptions = settings.DialIn.CallerId;
                    if (callerIdOptions.VerifyCallerId)
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msNPCallingStationID",
                                DirectoryValueType.String, [callerIdOptions.CallerId]));
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msNPSavedCallingStationID",
                                DirectoryValueType.String, [callerIdOptions.CallerId]));
                    }
                    else
                    {
                        // Clearing the live caller ID is what makes the reader report verification
                        // as off.
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msNPCallingStationID",
                                DirectoryValueType.String, (object[]?)null));

                        if (string.IsNullOrEmpty(callerIdOptions.CallerId))
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msNPSavedCallingStationID",
                                    DirectoryValueType.String, (object[]?)null));
                        }
                        else
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msNPSavedCallingStationID",
                                    DirectoryValueType.String, [callerIdOptions.CallerId]));
                        }
                    }
                }

                // NoCallback clears the service type and leaves msRADIUSCallbackNumber as it is;
                // the reader ignores that number once the type is not 4. SetByCaller writes type 4
                // and clears the live number, so it reads back as SetByCaller.
                if (settings.DialIn.Callback != null)
                {
                    CallbackOptions callbackOptions = settings.DialIn.Callback;
                    if (callbackOptions.CallbackOption == CallbackOption.NoCallback)
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUSServiceType",
                                DirectoryValueType.Integer, (object[]?)null));
                    }
                    else
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUSServiceType",
                                DirectoryValueType.Integer, [MsRadiusServiceTypeCallbackConst]));

                        // Always stores the caller number live, and the reader needs it non-empty
                        // to report Always. An empty number here reads back as SetByCaller.
                        if (callbackOptions.CallbackOption == CallbackOption.Always)
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msRADIUSCallbackNumber",
                                    DirectoryValueType.String, [callbackOptions.CallbackCaller]));
                        }
                        else
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msRADIUSCallbackNumber",
                                    DirectoryValueType.String, (object[]?)null));
                        }
                    }

                    // The saved callback number is written for every callback option, even as a
                    // one-element array holding null or empty text when no number was given.
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msRASSavedCallbackNumber",
                            DirectoryValueType.String, [callbackOptions.CallbackCaller]));
                }

                if (settings.DialIn.StaticIpAddress != null)
                {
                    StaticIpAddressOptions ipAddressOptions = settings.DialIn.StaticIpAddress;

                    // An empty address clears both attributes. An address given with the enabled
                    // flag on writes both, and with the flag off writes only the saved copy.
                    // IpV4AddressEnabled with no address therefore reads back as disabled.
                    if (!string.IsNullOrEmpty(ipAddressOptions.IpV4Address))
                    {
                        int address = BitConverter.ToInt32(IPAddress.Parse(ipAddressOptions.IpV4Address).GetAddressBytes(), 0);
                        address = IPAddress.NetworkToHostOrder(address);
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRASSavedFramedIPAddress",
                                DirectoryValueType.Integer, [address]));
                        // The live attribute gets the same integer as the saved copy, or is
                        // cleared, depending on the enabled flag.
                        if (ipAddressOptions.IpV4AddressEnabled)
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msRADIUSFramedIPAddress",
                                    DirectoryValueType.Integer, [address]));
                        }
                        else
                        {
                            propertyModificationDtos.Add(
                                new DirectoryPropertyModificationDto(
                                    "msRADIUSFramedIPAddress",
                                    DirectoryValueType.Integer, (object[]?)null));
                        }
                    }
                    else
                    {
                        // With no address there is nothing to save, so the live value and the
                        // saved copy are both removed.
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUSFramedIPAddress",
                                DirectoryValueType.Integer, (object[]?)null));

                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRASSavedFramedIPAddress",
                                DirectoryValueType.Integer, (object[]?)null));
                    }

                    // use new instance to not alter the value in memory
                    string? ipv6prefix = string.IsNullOrEmpty(ipAddressOptions.IpV6Prefix) ? null : ipAddressOptions.IpV6Prefix;
                    // in all cases we store the value
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msRADIUS-SavedFramedIpv6Prefix",
                            ipv6prefix));

                    // The saved prefix was written just above as the prefix or null. The live
                    // prefix is written only when enabled, and an enabled but empty prefix writes
                    // null, which reads back as disabled.
                    if (ipAddressOptions.IpV6PrefixEnabled)
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedIpv6Prefix",
                                ipv6prefix));
                    }
                    else
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedIpv6Prefix",
                                (string?)null));
                    }

                    // use new instance to not alter the value in memory
                    string? ipv6Interface = string.IsNullOrEmpty(ipAddressOptions.IpV6InterfaceId) ? null : ipAddressOptions.IpV6InterfaceId;
                    // in all cases we store the value
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msRADIUS-SavedFramedInterfaceId",
                            ipv6Interface));

                    // Interface ID follows the same save-always, live-when-enabled rule as the
                    // prefix above.
                    if (ipAddressOptions.IpV6InterfaceIdEnabled)
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedInterfaceId",
                                ipv6Interface));
                    }
                    else
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedInterfaceId",
                                (string?)null));
                    }
                }

                // Saved route lists are always written, and live lists are written only when Apply
                // is on. The routes are split by type, and every route whose type is not IpV4 goes
                // to the IPv6 list.
                if (settings.DialIn.StaticRoutes != null)
                {
                    StaticRoutesOptions routesOptions = settings.DialIn.StaticRoutes;

                    var staticRouteIpV4 = new List<object>();
                    var staticRouteIpV6 = new List<object>();
                    // With null or empty routes both lists stay empty, so the saved attributes get
                    // empty arrays rather than null.
                    if (routesOptions.Routes != null && routesOptions.Routes.Count > 0)
                    {
                        foreach (StaticRouteInfo route in routesOptions.Routes)
                        {
                            // StaticRouteInfoConvert.ToString produces the text form that the
                            // reader's ParseIpV4 and ParseIpV6 read back.
                            if (route.Type == StaticRouteType.IpV4)
                            {
                                staticRouteIpV4.Add(StaticRouteInfoConvert.ToString(route));
                            }
                            else
                            {
                                staticRouteIpV6.Add(StaticRouteInfoConvert.ToString(route));
                            }
                        }
                    }

                    // in all cases we store the value
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msRASSavedFramedRoute",
                            DirectoryValueType.String,
                            staticRouteIpV4.ToArray()));
                    // The saved IPv6 list is written unconditionally, alongside the saved IPv4
                    // list just above.
                    propertyModificationDtos.Add(
                        new DirectoryPropertyModificationDto(
                            "msRADIUS-SavedFramedIpv6Route",
                            DirectoryValueType.String,
                            staticRouteIpV6.ToArray()));

                    // The live lists mirror the saved ones when applying. Otherwise they are
                    // cleared, which is how the reader detects "not applied".
                    if (routesOptions.ApplyStaticRoutes)
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUSFramedRoute",
                                DirectoryValueType.String,
                                staticRouteIpV4.ToArray()));
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedIpv6Route",
                                DirectoryValueType.String,
                                staticRouteIpV6.ToArray()));
                    }
                    else
                    {
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUSFramedRoute",
                                DirectoryValueType.String, (object[]?)null));
                        propertyModificationDtos.Add(
                            new DirectoryPropertyModificationDto(
                                "msRADIUS-FramedIpv6Route",
                                DirectoryValueType.String, (object[]?)null));
                    }
                }
            }

            // The list is handed to PutModifications even when empty, and the task from
            // SetInfoAsync is returned without awaiting it.
            PutModifications(propertyModificationDtos);

            return SetInfoAsync();
        }

        /// <inheritdoc />
        public async Task<Guid[]> GetRequestsForApprovalAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            // GetApprovals runs on a thread-pool thread, and its result is cast to object[] with
            // each element expected to be a byte array. Nothing here logs or normalizes
            // exceptions.
            object[] objects = (object[])await Task.Run(() => Adaptee.GetApprovals(requestState));
            // new Guid(byte[]) requires exactly 16 bytes and throws ArgumentException otherwise.
            return Array.ConvertAll(objects, id => new Guid((byte[])id));
        }

        /// <inheritdoc />
        public Task<Guid[]> GetApprovalsAsync(ADM_APPROVALSTATE_ENUM requestState)
        {
            // Despite returning a Task, the call runs synchronously on the caller's thread and the
            // result is wrapped with Task.FromResult. Only COMException is logged on exit and
            // normalized.
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectoryUser) + "." + nameof(GetApprovalsAsync));
            object[] objects;
            try
            {
                objects = (object[])Adaptee.GetApprovals(requestState);

                Context.Logger.Trace(LogStrings.ExitMethodTemplate, nameof(DirectoryUser) + "." + nameof(GetApprovalsAsync));
            }
            catch (COMException exception)
            {
                Context.Logger.Trace(
                    LogStrings.ExitMethodWithExceptionTemplate,
                    nameof(DirectoryUser) + "." + nameof(GetApprovalsAsync),
                    exception);

                throw Context.AdsiConvert.NormalizeException(exception);
            }

            // Each returned identifier is converted the same way as in
            // GetRequestsForApprovalAsync.
            return Task.FromResult(Array.ConvertAll(objects, id => new Guid((byte[])id)));
        }

        /// <inheritdoc />
        public M365LicensesValueDto GetM365LicensesToCopy(IDirectoryObject destination)
        {
            // The destination must implement IRawAdapteeProvider<IAdmTop>; the cast below throws
            // InvalidCastException if it does not.
            ArgumentNullException.ThrowIfNull(destination, nameof(destination));

            // A null result from GetM365PropertiesToCopy, or a null Licenses value, becomes an
            // empty array before M365LicensesValueDto.Create is called.
            return M365LicensesValueDto.Create(
                GetAdapteeAs<IAdmCopyUserOps>()
                .GetM365PropertiesToCopy(((IRawAdapteeProvider<IAdmTop>)destination).Adaptee)?.Licenses
                ?? []);
        }

        /// <summary>
        /// Maps a stored code to the enabled, permission and level triple. Input means FullControl,
        /// NoInput means ViewOnly, and Notify means user permission is required.
        /// </summary>
        private static UserAdvancedParameters.RemoteControlSettings ConvertIntToRemoteControlSettings(int settings)
        {
            bool enabled;
            bool requiredUserPermission;
            RemoteControlLevel level;
            switch (settings)
            {
                // Disabled is reported with no permission and ViewOnly level.
                // ConvertRemoteControlSettingsToInt returns 0 for any disabled settings regardless
                // of those two values, so they do not survive a round trip.
                case RemoteControlDisabled:
                    enabled = false;
                    requiredUserPermission = false;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                case RemoteControlEnableInputNotify:
                    enabled = true;
                    requiredUserPermission = true;
                    level = RemoteControlLevel.FullControl;
                    break;
                case RemoteControlEnableInputNoNotify:
                    enabled = true;
                    requiredUserPermission = false;
                    level = RemoteControlLevel.FullControl;
                    break;
                case RemoteControlEnableNoInputNotify:
                    enabled = true;
                    requiredUserPermission = true;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                case RemoteControlEnableNoInputNoNotify:
                    enabled = true;
                    requiredUserPermission = false;
                    level = RemoteControlLevel.ViewOnly;
                    break;
                // Codes outside 0 to 4 have no mapping and abort the read.
                default:
                    throw new ArgumentOutOfRangeException(nameof(settings));
            }
            return new UserAdvancedParameters.RemoteControlSettings(enabled, requiredUserPermission, level);
        }

        /// <summary>
        /// Inverse of ConvertIntToRemoteControlSettings for enabled settings. For example, enabled
        /// with no permission and ViewOnly gives 4, and enabled with permission and FullControl
        /// gives 1.
        /// </summary>
        private static int ConvertRemoteControlSettingsToInt(UserAdvancedParameters.RemoteControlSettings settings)
        {
            // Disabled wins over every other field and always yields code 0.
            if (!settings.Enabled)
            {
                return RemoteControlDisabled;
            }

            if (settings.RequiredUserPermission)
            {
                return settings.Level == RemoteControlLevel.FullControl
                           ? RemoteControlEnableInputNotify
                           : RemoteControlEnableNoInputNotify;
            }

            return settings.Level == RemoteControlLevel.FullControl
                       ? RemoteControlEnableInputNoNotify
                       : RemoteControlEnableNoInputNoNotify;
        }

        /// <summary>
        /// Compares the fifteen fields that SetUserAdvancedParametersAsync fills, and returns false
        /// at the first difference. Text fields are compared with null treated as empty.
        /// </summary>
        private static bool AreValuesEqual(UserParametersDto currentVal, UserParametersDto newVal)
        {
            if (currentVal.AllowLogon != newVal.AllowLogon)
            {
                return false;
            }

            if (currentVal.BrokenConnectionAction != newVal.BrokenConnectionAction)
            {
                return false;
            }

            if (currentVal.ConnectClientDrivesAtLogon != newVal.ConnectClientDrivesAtLogon)
            {
                return false;
            }

            if (currentVal.ConnectClientPrintersAtLogon != newVal.ConnectClientPrintersAtLogon)
            {
                return false;
            }

            if (currentVal.DefaultToMainPrinter != newVal.DefaultToMainPrinter)
            {
                return false;
            }

            if (currentVal.EnableRemoteControl != newVal.EnableRemoteControl)
            {
                return false;
            }

            // The object-typed fields go through object.Equals, so values of different runtime
            // types count as different even if their text matches.
            if (!Equals(currentVal.HomeDirectory ?? string.Empty, newVal.HomeDirectory ?? string.Empty))
            {
                return false;
            }

            // HomeDrive is compared as a string, so a null drive and an empty drive count as
            // equal.
            if ((currentVal.HomeDrive ?? string.Empty) != (newVal.HomeDrive ?? string.Empty))
            {
                return false;
            }

            if (!Equals(currentVal.InitialProgram ?? string.Empty, newVal.InitialProgram ?? string.Empty))
            {
                return false;
            }

            if (currentVal.MaxConnectionTime != newVal.MaxConnectionTime)
            {
                return false;
            }

            if (currentVal.MaxDisconnectionTime != newVal.MaxDisconnectionTime)
            {
                return false;
            }

            if (currentVal.MaxIdleTime != newVal.MaxIdleTime)
            {
                return false;
            }

            if (!Equals(currentVal.ProfilePath ?? string.Empty, newVal.ProfilePath ?? string.Empty))
            {
                return false;
            }

            if (currentVal.ReconnectionAction != newVal.ReconnectionAction)
            {
                return false;
            }

            if (!Equals(currentVal.WorkDirectory ?? string.Empty, newVal.WorkDirectory ?? string.Empty))
            {
                return false;
            }

            return true;
        }
    }
}
