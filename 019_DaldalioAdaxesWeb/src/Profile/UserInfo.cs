/*
 * Holds the signed-in web user's directory context: the identity, the bound directory object, and
 * lazily loaded UI settings and favorites. Init must run before AdmObject is used, because
 * InitCurrentUserObject binds the object; when binding is skipped or refused for one of the
 * handled causes, it records a failure reason instead. UI settings are read first from session
 * state and then from a WebUISettings own property stored as UTF-8 XML. SaveCurrentUserUISettings
 * writes them back to both places. With no bound object, settings live only in the session.
 */
using System;
using Daldalio.Adaxes.Adsi;
using ComInterop = Daldalio.Adaxes.Interop;
using AdsiInterop = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Resources;
using System.Text;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Favorites;
using Daldalio.Adaxes.Web.Utils;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.Profile
{
    public class UserInfo
    {
        /// <summary>
        /// Set by InitCurrentUserObject only on the paths that return without a bound object;
        /// otherwise it keeps the enum default.
        /// </summary>
        private BindCurrentUserFailureReason bindUserObjectFailureReason;
        private AdsiInterop.IAdmTop admObject;
        private ExecutionContext context;
        private FavoritesAccessor favoritesAccessor;
        private Security.UserIdentity identity;
        /// <summary>
        /// Cached on first read of UISettings and never reset, so this instance does not see later
        /// changes to the stored property.
        /// </summary>
        private UserUISettings uiSettings;

        private const string webUIPropertyName = "WebUISettings";
        /// <summary>
        /// Session key shared by GetCurrentUserUISettings and SaveCurrentUserUISettings; the
        /// session copy takes precedence over the directory copy.
        /// </summary>
        private const string keyUISettings = "UserInfo.UISettings";

        public UserInfo(Security.UserIdentity identity, ExecutionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }
            this.identity = identity;

            this.context = context;
        }

        public AdsiInterop.IAdmTop AdmObject
        {
            get { return admObject; }
        }

        public BindCurrentUserFailureReason BindUserObjectFailureReason
        {
            get { return bindUserObjectFailureReason; }
        }

        public Security.UserIdentity Identity
        {
            get { return identity; }
        }

        public FavoritesAccessor FavoritesAccessor
        {
            get 
            { 
                // Built on first access from AdmObject as IAdmUser, which is null before Init or
                // when the object is not a user; the accessor is cached even then, so reading this
                // before Init keeps a null-backed accessor.
                if (favoritesAccessor == null)
                {
                    favoritesAccessor = GetFavoritesAccessor();
                }
                return favoritesAccessor; 
            }
        }

        /// <summary>
        /// Anonymous users get null. With a bound object its ADsPath is returned; otherwise the
        /// account name is translated again on each call, without the error handling
        /// InitCurrentUserObject wraps around the same translation.
        /// </summary>
        public string AdsPath
        {
            get
            {
                if (!Identity.IsAuthenticated)
                {
                    return null;
                }

                if (AdmObject != null)
                {
                    return ((AdsiInterop.IADs)AdmObject).ADsPath;
                }

                return ObjectNameTranslator.TranslateAccountNameToPath(Identity.Name, Identity.Credential).ToString();
            }
        }

        public UserUISettings UISettings
        {
            get 
            {
                if (uiSettings == null)
                {
                    uiSettings = GetCurrentUserUISettings();
                }
                return uiSettings;
            }
        }

        public void Init()
        {
            InitCurrentUserObject();
        }

        public OperationResult SaveCurrentUserUISettings()
        {
            // session should be set anyway
            context.SessionState[keyUISettings] = UISettings;

            // Without a bound object the settings stay only in session, and a result with no
            // message and no operation info is returned.
            if (AdmObject == null)
            {
                return new OperationResult((string)null, null);
            }

            // Settings are serialized to XML bytes and stored as a UTF-8 string, the reverse of
            // the decoding in GetCurrentUserUISettings.
            byte[] serializedSettings = XmlSerializationHelper.SerializeObject(UISettings);
            string serializedSettingsStr = Encoding.UTF8.GetString(serializedSettings);

            IAdmUserOwnProperties userOwnProperties = (IAdmUserOwnProperties)AdmObject;
            // The own properties are loaded before SetProperty and WriteProperties, the same
            // read-first order GetCurrentUserUISettings uses.
            userOwnProperties.ReadProperties();

            userOwnProperties.SetProperty(webUIPropertyName, serializedSettingsStr);

            try
            {
                userOwnProperties.WriteProperties();
                return new OperationResult(Strings.OperationSucceed, OperationResultType.Success);
            }
            catch (COMException ex)
            {
                // A COM failure on write becomes a result carrying the exception and the object's
                // last operation info; the session copy set above stays updated.
                return new OperationResult(ex, AdsiHelper.GetLastOperationInfo(AdmObject));
            }
        }

        private void InitCurrentUserObject()
        {
            // Unauthenticated users get no object and a recorded reason rather than an exception.
            if (!identity.IsAuthenticated)
            {
                admObject = null;
                bindUserObjectFailureReason = BindCurrentUserFailureReason.UserIsNotAuthenticated;
                return;
            }

            // Credential validity is checked before any lookup; exceptions from this helper
            // propagate to the caller of Init.
            Daldalio.Adaxes.Utils.NetworkCredentialHelper.EnsureCredentialValid(Identity.Credential);

            AdsPath admObjectPath;
            try
            {
                admObjectPath = ObjectNameTranslator.TranslateAccountNameToPath(Identity.Name, Identity.Credential);
            }
            catch (ExternalException ex)
            {
                // A failed account-name translation is fatal: it is rethrown as
                // FatalErrorException with a message naming the account.
                string messageTemplate = ProfileStrings.UserNotFoundTemplate;
                string message = ExceptionHelper.FormatMessage(messageTemplate, Identity.Name);
                throw new FatalErrorException(message, ex);
            }

            try
            {
                admObject = AdmObjectFactory.GetObject<AdsiInterop.IAdmTop>(admObjectPath, Identity.Credential,
                    AdsiInterop.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
            }
            catch (COMException ex)
            {
                // Win32 codes 8240 and 8202 map to UserIsInvisibleForHimself; the method returns
                // without assigning admObject, which stays null unless an earlier Init set it.
                if (ex.ErrorCode == ComInterop.ComHresult.FromWin32(8240) || ex.ErrorCode == ComInterop.ComHresult.FromWin32(8202))
                {
                    bindUserObjectFailureReason = BindCurrentUserFailureReason.UserIsInvisibleForHimself;
                    return;
                }
                else if (ex.ErrorCode == unchecked((int)0x80005001))
                {
                    admObject = null;
                    if (IsCurrenUserServiceAdministrator())
                    {
                        bindUserObjectFailureReason = BindCurrentUserFailureReason.UserIsServiceAdminFromUnmanagedDomain;
                    }
                    else
                    {
                        bindUserObjectFailureReason = BindCurrentUserFailureReason.UserFromUnmanagedDomain;
                    }
                    return;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Binds the ConfigurationSetSettings container through the nearest service using the
        /// user's credential and asks whether the caller is an administrator. The same two Win32
        /// codes as in InitCurrentUserObject yield false; other COM errors propagate.
        /// </summary>
        private bool IsCurrenUserServiceAdministrator()
        {
            try
            {
                string configSettingsPath = context.NearestService.Backend.GetConfigurationContainerPath(
                    "ConfigurationSetSettings");

                AdsiInterop.Management.IAdmConfigurationSetSettings configSettings =
                    (AdsiInterop.Management.IAdmConfigurationSetSettings)AdmObjectFactory.GetObject<AdsiInterop.IAdmTop>(configSettingsPath,
                                                        Identity.Credential,
                                                        AdsiInterop.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
                return configSettings.AdministratorManager.AmIAdministrator();
            }
            catch (COMException ex)
            {
                // ignore errors
                if (ex.ErrorCode == ComInterop.ComHresult.FromWin32(8240) || ex.ErrorCode == ComInterop.ComHresult.FromWin32(8202))
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Lookup order: the session cache, then fresh defaults when no object is bound, then the
        /// stored property. The result is not put into session here; only SaveCurrentUserUISettings
        /// does that.
        /// </summary>
        private UserUISettings GetCurrentUserUISettings()
        {
            if (context.SessionState.Contains(keyUISettings))
            {
                return (UserUISettings)context.SessionState[keyUISettings];
            }

            if (AdmObject == null)
            {
                return new UserUISettings();
            }

            try
            {
                IAdmUserOwnProperties userOwnProperties = (IAdmUserOwnProperties)AdmObject;
                userOwnProperties.ReadProperties();

                string serializedSettings = userOwnProperties.GetProperty(webUIPropertyName);

                // The property string is re-encoded as UTF-8 bytes before XML deserialization,
                // matching how SaveCurrentUserUISettings stored it.
                byte[] uiSettingsAsBytes = Encoding.UTF8.GetBytes(serializedSettings);
                UserUISettings settings = (UserUISettings)XmlSerializationHelper.DeserializeObject(uiSettingsAsBytes);

                return settings;
            }
            catch (COMException ex)
            {
                // HRESULT 0x8000500D yields default settings; any other COM error propagates.
                if (ex.ErrorCode == unchecked((int)0x8000500D))
                {
                    // property not set
                    return new UserUISettings();
                }
                else
                {
                    throw;
                }
            }
            catch (System.Xml.XmlException ex)
            {
                // no need to spoil user experience, create new settings
                string messageTemplate = Strings.ErrorFetchPersonalSettingTemplate;
                string message = ExceptionHelper.FormatMessage(messageTemplate, Identity.Name);
                // Malformed stored XML is logged as a warning wrapping the original exception,
                // with the user's name in the message. Defaults are returned, and the next save
                // replaces the stored value with them.
                Logger.Log(MessageType.Warning, new System.Xml.XmlException(message, ex));
                return new UserUISettings();
            }
        }

        private FavoritesAccessor GetFavoritesAccessor()
        {
            // The as-cast gives null when AdmObject is null or not an IAdmUser, and
            // FavoritesAccessor receives that null as is.
            return new FavoritesAccessor(AdmObject as IAdmUser);
        }
    }
}
