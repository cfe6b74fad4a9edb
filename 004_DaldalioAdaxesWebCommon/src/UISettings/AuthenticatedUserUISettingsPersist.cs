/*
 * Loads and saves the signed-in user's UI settings as XML strings in that user's own properties.
 * Web-interface settings live under a per-interface key "WebUISettings.<name>", with fallback on
 * read to a configuration-independent "WebUISettings" key. Theme settings live under one
 * "UserUISettings" key shared by all interfaces. Loading never throws for a missing user, empty
 * data or unreadable XML: each half falls back to defaults independently. Saving reports failures
 * as an OperationResult instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    [ServiceRegistration(typeof(IAuthenticatedUserUISettingsPersist))]
    public class AuthenticatedUserUISettingsPersist : IAuthenticatedUserUISettingsPersist
    {
        #region Constants

        private const string AttributeUserSettings = "UserUISettings";
        private const string AttributeAppSettings = "WebUISettings";
        /// <summary>
        /// Joins the base key and the web-interface name; "Admin", for example, yields
        /// "WebUISettings.Admin".
        /// </summary>
        private const string AttributeSeparator = ".";
        #endregion Constants

        private readonly IAuthenticatedUserInfoProvider authUserProvider;

        #region Constructors

        public AuthenticatedUserUISettingsPersist(
            IAuthenticatedUserInfoProvider authUserProvider)
        {
            if (authUserProvider == null)
                throw new ArgumentNullException("authUserProvider");

            this.authUserProvider = authUserProvider;
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Reads the authenticated user's stored XML for this web interface. It returns defaults
        /// when the user cannot be found or both stored strings are empty.
        /// </summary>
        public AuthenticatedUserUISettings LoadSettings(string webUIName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(webUIName, "webUIName");

            // With suppression on, an unknown user yields null here, which becomes default
            // settings instead of an exception.
            IUserOwnProperties uop = GetAuthUserOwnProps(suppressException: true);

            if (uop == null)
                return CreateDefaultSettings();

            string webUIattr = BuildWebUIOwnPropertyName(webUIName);
            string strWebUISettings = uop.GetStringProperty(webUIattr);

            string userAttr = BuildUserOwnPropertyName();
            string strUserSettings = uop.GetStringProperty(userAttr);

            // Only a null per-interface value triggers the fallback. An empty string stored under
            // the per-interface key does not reach the configuration-independent key.
            if (strWebUISettings == null)
            {
                strWebUISettings = uop.GetStringProperty(AttributeAppSettings);//configuration independent
            }

            // Skips parsing entirely when neither half has content.
            if (string.IsNullOrEmpty(strWebUISettings) && string.IsNullOrEmpty(strUserSettings))
            {
                return CreateDefaultSettings();
            }

            AuthenticatedWebInterfaceSettings webUISettings;
            AuthenticatedUserSettings userSettings;

            // Each half is parsed in its own try block, so corrupt XML in one keeps the other
            // half's stored values.
            try
            {
                if (string.IsNullOrEmpty(strWebUISettings))
                {
                    webUISettings = createDefaultWebUISettings();
                }
                else
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(strWebUISettings)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(AuthenticatedWebInterfaceSettings));
                        webUISettings = (AuthenticatedWebInterfaceSettings)serializer.Deserialize(ms);
                    }
            }
            catch (Exception)
            {
                webUISettings = createDefaultWebUISettings();
            }

            try
            {
                if (string.IsNullOrEmpty(strUserSettings))
                {
                    userSettings = CreateDefaultUserSettings();
                }
                else
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(strUserSettings)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(AuthenticatedUserSettings));
                        userSettings = (AuthenticatedUserSettings)serializer.Deserialize(ms);
                    }
            }
            catch (Exception)
            {
                userSettings = CreateDefaultUserSettings();
            }

            return CreateResultSettings(webUISettings, userSettings);
        }

        /// <summary>
        /// Writes both halves under their keys for the given web interface. Argument checks throw,
        /// while any later failure, including a missing user, returns a failed OperationResult.
        /// </summary>
        public OperationResult SaveSettings(AuthenticatedUserUISettings userUiSettings, string webUIName)
        {
            if (userUiSettings == null)
                throw new ArgumentNullException("userUiSettings");

            ExceptionHelper.ThrowIfNullOrEmpty(webUIName, "webUIName");

            try
            {
                // Without suppression, a user that cannot be found throws
                // DirectoryObjectNotFoundException, and the catch below turns it into a failed
                // result.
                IUserOwnProperties uop = GetAuthUserOwnProps(false);


                // Both halves are serialized before any property is touched, so a serialization
                // error leaves the stored properties unchanged.
                XmlSerializer serializer = new XmlSerializer(typeof(AuthenticatedWebInterfaceSettings));

                byte[] bytes;
                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, userUiSettings.WebUiSettings);
                    bytes = ms.ToArray();
                }

                string webUIstrSettings = Encoding.UTF8.GetString(bytes);

                serializer = new XmlSerializer(typeof(AuthenticatedUserSettings));

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, userUiSettings.UserSettings);
                    bytes = ms.ToArray();
                }

                string strUserSettings = Encoding.UTF8.GetString(bytes);

                // Reads the stored properties again immediately before the two updates and the
                // single write that follow.
                uop.ReadProperties();

                string webUIattr = BuildWebUIOwnPropertyName(webUIName);
                // Always writes the per-interface key, never the configuration-independent one.
                // After the first save, LoadSettings finds the per-interface value and stops using
                // the fallback.
                uop.SetProperty(webUIattr, webUIstrSettings);

                string userAttr = BuildUserOwnPropertyName();
                uop.SetProperty(userAttr, strUserSettings);

                // One write commits both properties together.
                uop.WriteProperties();

                return new OperationResult(OperationResultType.Success, null, null, null);
            }
            catch (Exception e)
            {
                return new OperationResult(e);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Return User Own Properties object for authenticated user.
        /// return null if authenticated user can't be found by
        /// the <see cref="IAuthenticatedUserInfoProvider"/>
        /// </summary>

        private IUserOwnProperties GetAuthUserOwnProps(bool suppressException)
        {
            // Only DirectoryObjectNotFoundException is handled; any other failure from the
            // provider propagates to the caller.
            IUserOwnProperties result;
            try
            {
                result = this.authUserProvider.GetAuthUser().As<IUserOwnProperties>();
            }
            catch (Daldalio.Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException)
            {
                if (suppressException)
                    return null;

                throw;
            }

            // Loads the properties before returning, so callers can read values without a separate
            // read call.
            result.ReadProperties();
            return result;
        }

        /// <summary>
        /// Builds a fresh pair of default halves on each call, so callers can modify the result.
        /// </summary>
        private static AuthenticatedUserUISettings CreateDefaultSettings()
        {
            var result = new AuthenticatedUserUISettings(
                createDefaultWebUISettings(),
                CreateDefaultUserSettings());

            return result;
        }

        private static AuthenticatedUserSettings CreateDefaultUserSettings()
        {
            return new AuthenticatedUserSettings();
        }

        private static AuthenticatedWebInterfaceSettings createDefaultWebUISettings()
        {
            return new AuthenticatedWebInterfaceSettings();
        }

        private static AuthenticatedUserUISettings CreateResultSettings(
            AuthenticatedWebInterfaceSettings webUiSettings,
            AuthenticatedUserSettings userSettings)
        {
            AuthenticatedUserUISettings result =
                new AuthenticatedUserUISettings(webUiSettings, userSettings);
            return result;
        }

        private static string BuildWebUIOwnPropertyName(string webUIName)
        {
            return AttributeAppSettings + AttributeSeparator + webUIName;
        }

        /// <summary>
        /// Has no web-interface suffix, so theme settings are shared across every web interface.
        /// </summary>
        private static string BuildUserOwnPropertyName()
        {
            return AttributeUserSettings;
        }
        #endregion
    }
}
