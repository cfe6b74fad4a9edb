/*
 * Works out where a user goes after signing in: which web interface configurations they may be
 * sent to, an optional default, whether to remember the choice, or an error message. The two
 * constructors differ only in how they build the set of configuration names the application host
 * may serve. One takes that set from a given array; the other checks each configuration's
 * web-server access control against the host's DNS name and SIDs. That set and the result are both
 * built lazily, on the first property read. GetState branches into manual or automatic selection,
 * and both paths draw on GetAllowedWebInterfaces, which filters the priority-sorted
 * configurations.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Actions;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Remoting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Remotable object; every public property reads the one lazily computed state, so all of them
    /// describe the same snapshot.
    /// </summary>
    internal class PostAuthRedirectInfo : AdmMarshalByRefObject, IPostAuthRedirectInfo
    {
        private readonly WebInterfaceSelectionSettings configSettings;
        /// <summary>
        /// Configuration names the host may use, compared case-insensitively; a null value means no
        /// host restriction at all.
        /// </summary>
        private readonly Lazy<HashSet<string>> allowedForAppHost;
        private readonly AccessToken accessToken;

        /// <summary>
        /// Filled by GetState on first access of any property; after that the directory is not
        /// queried again for this instance.
        /// </summary>
        private readonly Lazy<PostAuthRedirectInfoState> state;

        public PostAuthRedirectInfo(WebInterfaceSelectionSettings configSettings, string[] configurations, AccessToken accessToken)
        {
            this.configSettings = configSettings;
            // A null configurations array yields a null set, which IsAllowedForAppHost treats as
            // allowing every name.
            this.allowedForAppHost = new Lazy<HashSet<string>>(() =>
            {
                if(configurations != null)
                {
                    return new HashSet<string>(configurations, StringComparer.OrdinalIgnoreCase);
                }

                return null;
            });
            this.accessToken = accessToken;
            this.state = new Lazy<PostAuthRedirectInfoState>(GetState);

        }

        public PostAuthRedirectInfo(WebInterfaceSelectionSettings configSettings, AppHostInfo appHost, AccessToken accessToken)
        {
            this.configSettings = configSettings;
            // GetAllowedForAppHost never returns null, so with this constructor any configuration
            // missing from the set is refused.
            this.allowedForAppHost = new Lazy<HashSet<string>>(() =>
            {
                return GetAllowedForAppHost(appHost);

            });
            this.accessToken = accessToken;
            this.state = new Lazy<PostAuthRedirectInfoState>(GetState);
        }

        #region IPostAuthRedirectInfo members

        public string ErrorMessage => this.state.Value.ErrorMessage;
        public string[] WebInterfacesAllowedToRedirect => this.state.Value.AllowedWebInterfaces;
        public string DefaultWebInterface => this.state.Value.DefaultWebInterface;
        public bool? RememberDefault => this.state.Value.RememberDefault;

        #endregion

        private PostAuthRedirectInfoState GetState()
        {
            // Without a token the result has an empty list, no default, no error and a null
            // RememberDefault.
            if (this.accessToken == null)
            {
                return new PostAuthRedirectInfoState() { AllowedWebInterfaces = [] };
            }

            switch(this.configSettings.SelectionType)
            {
                case WebInterfaceRedirectionType.Manual: return GetStateForManualSelect(this.configSettings.ManualSelection);
                case WebInterfaceRedirectionType.Automatic: return GetStateForAutoSelect(this.configSettings.AutoSelection);
                default: throw new NotSupportedException();
            }
        }

        private PostAuthRedirectInfoState GetStateForManualSelect(WebInterfaceSelectionSettingsManual setting)
        {
            HashSet<Guid> allowedOnly = null;
            HashSet<Guid> denied = null;
            // AllowSpecific and DenySpecific fill one ID set and jump into the All branch; the
            // other set stays null, and GetAllowedWebInterfaces applies no filter for a null set.
            switch(setting.AvailabilityOption)
            {
                case AvailableWebInterfacesMode.AllowSpecific: allowedOnly = CreateConfigurationIdsSet(setting.AllowedOnly); goto case AvailableWebInterfacesMode.All;
                case AvailableWebInterfacesMode.DenySpecific: denied = CreateConfigurationIdsSet(setting.DeniedOnly); goto case AvailableWebInterfacesMode.All;
                case AvailableWebInterfacesMode.All:
                {
                    var container = WebUIConfigurationHelper.GetConfigurationContainer();
                    string defaultWebInterface = null;
                    // The default is resolved by looking up the configured type; only the app-host
                    // set can veto it here, and a COMException leaves it null.
                    if (setting.DefaultWebUITypeEnabled && !String.IsNullOrEmpty(setting.DefaultWebUIType))
                    {
                        try
                        {
                            defaultWebInterface = GetWebInterfaceName((IAdmObject)container.GetConfig(setting.DefaultWebUIType));
                            if (!IsAllowedForAppHost(defaultWebInterface)) defaultWebInterface = null;
                        }
                        catch (System.Runtime.InteropServices.COMException)//config removed
                        {

                        }
                    }

                    // RememberDefault is passed through even when no default could be resolved.
                    return new PostAuthRedirectInfoState()
                    {
                        AllowedWebInterfaces = GetAllowedWebInterfaces(container, allowedOnly, denied).ToArray(),
                        DefaultWebInterface = defaultWebInterface,
                        RememberDefault = setting.RememberSelectedWebUITypeEnabled
                    };
                }
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Entries that are not valid GUIDs are dropped and duplicates collapse. If every entry
        /// fails to parse, the set is empty, and under AllowSpecific every configuration is then
        /// excluded.
        /// </summary>
        private static HashSet<Guid> CreateConfigurationIdsSet(string[] items)
        {
            var guids = new HashSet<Guid>(items.Length);
            foreach(var item in items)
            {
                if(Guid.TryParse(item, System.Globalization.CultureInfo.InvariantCulture, out Guid guid))
                {
                    guids.Add(guid);
                }
            }

            return guids;
        }

        private PostAuthRedirectInfoState GetStateForAutoSelect(WebInterfaceSelectionSettingsAuto settings)
        {
            var container = WebUIConfigurationHelper.GetConfigurationContainer();
            // GetAllowedWebInterfaces is lazy, so FirstOrDefault stops at the first configuration
            // that passes all checks. That is the one with the lowest priority value; if none
            // passes, the result has an empty list.
            if (settings.AutoSelectionType == AutoRedirectionType.FirstAllowed)
            {
                return PostAuthRedirectInfoState.CreateAutoRedirect(GetAllowedWebInterfaces(container, null, null).FirstOrDefault());
            }
            else if (settings.AutoSelectionType == AutoRedirectionType.Rules)
            {
                // Rules are tried in their stored order. The first rule whose conditions hold,
                // whose configuration still exists, which the user may sign in to and which the
                // host allows decides the redirect.
                foreach (WebInterfaceSelectionRule rule in settings.Rules)
                {
                    if (!TestConditions(rule.LogicalOperator, rule.Conditions))
                    {
                        continue;
                    }

                    IAdmObject config;
                    try
                    {
                        // Any exception from the lookup skips the rule rather than failing
                        // sign-in.
                        config = (IAdmObject)container.GetConfig(rule.WebUIType);
                    }
                    catch (Exception)
                    {
                        continue; //webui was removed
                    }

                    string webUITypeName = null;
                    if (!SignInActionChecker.CanSignInTo(config, this.accessToken, out _))
                    {
                        continue;
                    }

                    webUITypeName = GetWebInterfaceName(config);
                    if (IsAllowedForAppHost(webUITypeName))
                    {
                        return PostAuthRedirectInfoState.CreateAutoRedirect(webUITypeName);
                    }
                }

                // Reached only when no rule produced a redirect.
                switch (settings.WhenAutoSelectionFails)
                {
                    case RedirectionFallbackType.FirstAllowed:
                        return PostAuthRedirectInfoState.CreateAutoRedirect(GetAllowedWebInterfaces(container, null, null).FirstOrDefault());
                    case RedirectionFallbackType.Manual:
                        // Lets the user choose from every allowed interface, with no default and a
                        // null RememberDefault.
                        return new PostAuthRedirectInfoState() { AllowedWebInterfaces = GetAllowedWebInterfaces(container, null, null).ToArray() };
                    case RedirectionFallbackType.Error:
                        return PostAuthRedirectInfoState.CreateError(settings.AutoSelectionErrorMessage);
                    default:
                        throw new NotSupportedException();
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Minimal rule condition check. Evaluates and/or logical operator consequentially,
        /// some conditions may not be checked if there is no need to try them
        /// </summary>
        private bool TestConditions(ADM_LOGICALOPERATION_ENUM logicalOperator, RedirectionConditionCollection conditions)
        {
            // An empty collection counts as met under any operator.
            if (conditions.Count == 0)//if no conditions - rule always applies
            {
                return true;
            }

            // Under AND the loop returns false at the first unmet condition, so finishing the loop
            // means all were met and this flag is true. Under OR it returns true at the first met
            // one, so finishing means none were met and the flag is false. Example: OR over
            // [unmet, unmet] gives false; AND over [met, met] gives true.
            var hasConditionMet = false;
            foreach(RedirectionConditionBase condition in conditions)
            {
                if(condition.IsConditionMet(accessToken))
                {
                    hasConditionMet = true;
                    if(logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        return true;//make no sense to check if only one condition
                    }
                }
                else
                {
                    if(logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        return false; //one failed - whole check failed
                    }
                }
            }
            
            return hasConditionMet;
        }

        private IEnumerable<string> GetAllowedWebInterfaces(IAdmWebInterfaceConfigurationContainer container, HashSet<Guid> allowedOnly, HashSet<Guid> denied)
        {
            var configurations = container.GetAllWebInterfaceConfigs();

            // Sorts the fetched array in place, ascending by priority, so lower values come first.
            // Array.Sort is not stable, so configurations with equal priority have no fixed order.
            Array.Sort(configurations, (x, y) =>
            {
                var xVal = WebInterfaceConfigHelper.GetPriority((IAdmObject)x);
                var yVal = WebInterfaceConfigHelper.GetPriority((IAdmObject)y);
                return xVal - yVal;
            });
            foreach (IAdmObject webInterface in configurations)
            {
                // Disabled configurations are skipped.
                if(!AdsiHelper.GetAttributeValue<bool>(webInterface, "adm-Enabled", true, false))
                {
                    continue;
                }

                if(allowedOnly != null || denied != null)
                {
                    // While either ID filter is active, a configuration without an adm-WebUITypeID
                    // is excluded.
                    Guid? guid = AdsiHelper.GetGuidAttributeValue(webInterface, "adm-WebUITypeID", false);
                    if(!guid.HasValue)
                    {
                        continue;
                    }

                    // With allowedOnly null the expression is null, not false, so nothing is
                    // skipped; likewise a null denied set never skips.
                    if(allowedOnly?.Contains(guid.Value) == false)
                    {
                        continue;
                    }

                    if(denied?.Contains(guid.Value) == true)
                    {
                        continue;
                    }
                }

                // The permission check runs once per surviving configuration, each time the
                // sequence is enumerated.
                if (SignInActionChecker.CanSignInTo(webInterface, this.accessToken, out _))
                {
                    string configName = GetWebInterfaceName(webInterface);
                    if(IsAllowedForAppHost(configName))
                    {
                        yield return configName;
                    }
                }
            }
        }

        private static string GetWebInterfaceName(IAdmObject config)
        {
            // The leaf value of the DN is the name used everywhere here. GetAllowedForAppHost
            // stores the same expression, so host filtering matches on it case-insensitively.
            return config.ObjectInfo.DN.Leaf.Value;
        }

        private bool IsAllowedForAppHost(string configName)
        {
            if (this.allowedForAppHost.Value == null) return true;

            return this.allowedForAppHost.Value.Contains(configName);
        }

        private static HashSet<string> GetAllowedForAppHost(AppHostInfo appHost)
        {
            var configurationsAllowedForAppHost = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The host's own account SID plus every group SID it belongs to; a reference matching
            // any of them counts as the host.
            var appHostSids = new HashSet<Sid>(1 + appHost.AccountGroups.Count);
            appHostSids.Add(appHost.AccountSid);
            appHostSids.UnionWith(appHost.AccountGroups);

            var configurations = WebUIConfigurationHelper.GetConfigurationContainer().GetAllWebInterfaceConfigs();
            foreach(IAdmObject config in configurations)
            {
                // Each configuration's web-server access control decides whether this host may
                // serve it. Unrecognised control types deny access.
                var accessControl = WebInterfaceCommonConfigHelper.GetAccessControlForWebServers(config, null);
                bool canAccess;
                switch (accessControl.AccessControlType)
                {
                    case Models.WebApp.WebInterfaceConfiguration.Common.AccessControlType.AllowAll:
                        canAccess = true;
                        break;
                    case Models.WebApp.WebInterfaceConfiguration.Common.AccessControlType.AllowSpecific:
                        // With a null allow list, IsAppHostInList returns false, so the
                        // configuration is denied.
                        canAccess = IsAppHostInList(appHost.DnsHostName, appHostSids, accessControl.AllowedSpecificItems);
                        break;
                    case Models.WebApp.WebInterfaceConfiguration.Common.AccessControlType.DenySpecific:
                        // With a null deny list, the negated false makes the configuration
                        // allowed.
                        canAccess = !IsAppHostInList(appHost.DnsHostName, appHostSids, accessControl.DeniedSpecificItems);
                        break;
                    default:
                        canAccess = false; 
                        break;
                }

                if(canAccess)
                {
                    // Uses the same leaf-name expression as GetWebInterfaceName, so the two always
                    // agree on the key.
                    configurationsAllowedForAppHost.Add(config.ObjectInfo.DN.Leaf.Value);
                }
            }

            return configurationsAllowedForAppHost;
        }

        private static bool IsAppHostInList(string hostAppName, HashSet<Sid> appHostSids, IAdmObjectReference[] refs)
        {
            if(refs == null)
            {
                return false;
            }

            foreach(var reference in refs)
            {
                // References carrying a template are ignored and never match.
                if(String.IsNullOrEmpty(reference.Template)) //only local resolution supported
                {
                    var admReference = AdmObjectReference.ToAdmObjectReference(reference);
                    // A reference to an unknown object is matched by comparing its ID with the
                    // host's DNS name, ignoring case. Otherwise its SID must be the host account
                    // or one of its groups; a reference whose SID cannot be resolved does not
                    // match.
                    if(!string.IsNullOrEmpty(admReference.UnknownObjectId))
                    {
                        if(StringComparer.OrdinalIgnoreCase.Equals(hostAppName, admReference.UnknownObjectId))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var sid = admReference.GetObjectSid();
                        if(sid != null && appHostSids.Contains(sid))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Immutable result of one evaluation. ErrorMessage has a private init, so only CreateError
        /// can set it.
        /// </summary>
        private class PostAuthRedirectInfoState
        {
            public string ErrorMessage { get; private init; }
            public string[] AllowedWebInterfaces { get; init; }
            public string DefaultWebInterface { get; init; }
            public bool? RememberDefault { get; init; }

            public static PostAuthRedirectInfoState CreateError(string error)
            {
                return new PostAuthRedirectInfoState()
                {
                    ErrorMessage = error
                };
            }

            public static PostAuthRedirectInfoState CreateAutoRedirect(string webInterface)
            {
                // A null or empty name gives an empty list and no default, the same shape as the
                // no-token result.
                if (string.IsNullOrEmpty(webInterface))
                {
                    //nothing to redirect to
                    return new PostAuthRedirectInfoState() { AllowedWebInterfaces = Array.Empty<string>() };
                }
                else
                {
                    // A single-entry list means exactly one interface to redirect to.
                    return new PostAuthRedirectInfoState() { AllowedWebInterfaces = [webInterface] };
                }
            }
        }
    }
}
