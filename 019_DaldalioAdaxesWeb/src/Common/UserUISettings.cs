/*
 * Holds one user's web interface preferences (culture, start page, color theme, basket, per-view
 * grid settings, container selection modes and task flags) and stores them as XML in a user own
 * property. LoadUserSettings reads the property named for the current web interface, deserializes
 * it with XmlSerializer and falls back to default settings on any failure. SaveUserSettings
 * serializes the object the same way and writes it back under the per-interface name.
 * Dictionary-backed settings are flattened into array properties whose getters build snapshots and
 * whose setters rebuild the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Basket;

namespace Daldalio.Adaxes.Web.Common
{
    [XmlRoot("uiSettings")]
    public class UserUISettings : ICollectableValue
    {
        /// <summary>
        /// Base name of the own property. Settings are saved under this name plus a dot and the web
        /// interface name, and the bare name is read only as a fallback.
        /// </summary>
        public const string WebUIOwnPropertyName = "WebUISettings";

        private Dictionary<string, UserGridSettings> gridSettingsMap = new Dictionary<string, UserGridSettings>();
        private string cultureName;
        private string startPage;
        private string colorTheme;
        private Basket.Basket basket;
        private Dictionary<string, Controls.SelectDirectoryContainerMode> selectDirectoryContainerModes = new Dictionary<string, Controls.SelectDirectoryContainerMode>();
        private bool showMailboxCreateFormAfterUserCreation;
        private bool? doNotShowExecutionLogForSucceededOperation;

        public object GetCollectObject()
        {
            return this;
        }

        /// <summary>
        /// With DefaultValue, XmlSerializer omits the element when the value equals the empty
        /// string.
        /// </summary>
        [XmlElement("cultureName")]
        [DefaultValue("")]
        public string CultureName
        {
            get { return this.cultureName; }
            set { this.cultureName = value; }
        }

        [XmlIgnore]
        public CultureInfo CultureInfo
        {
            get
            {
                // Null, empty or unknown culture names all give null; an unknown name raises
                // CultureNotFoundException, which derives from ArgumentException and is caught
                // here.
                if (!string.IsNullOrEmpty(this.CultureName))
                {
                    try
                    {
                        return new CultureInfo(this.CultureName);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return null;
            }
        }

        [XmlElement("startPage")]
        [DefaultValue("")]
        public string StartPage
        {
            get { return this.startPage; }
            set { this.startPage = value; }
        }

        [XmlElement("colorTheme")]
        public string ColorTheme
        {
            get { return this.colorTheme; }
            set { this.colorTheme = value; }
        }

        [XmlElement("basket")]
        public Basket.Basket Basket
        {
            get
            {
                // Created on first access, so callers always get a basket even when none was
                // stored.
                if (this.basket == null)
                {
                    this.basket = new Basket.Basket();
                }
                return this.basket;
            }
            set { this.basket = value; }
        }

        [XmlElement("gridSettings")]
        public UserGridSettings[] UserGridSettings
        {
            get
            {
                // Each call returns a fresh array built from the map, so changing the array does
                // not change the stored settings, though the objects in it are the stored ones.
                UserGridSettings[] settings = new UserGridSettings[this.gridSettingsMap.Count];
                int i = 0;
                foreach (KeyValuePair<string, UserGridSettings> kvp in this.gridSettingsMap)
                {
                    settings[i] = kvp.Value;
                    i++;
                }
                return settings;
            }
            set
            {
                // Replaces the whole map. Null leaves it empty, and when two entries share a
                // ViewName the first is kept and later ones are dropped.
                this.gridSettingsMap.Clear();
                if (value == null)
                {
                    return;
                }

                foreach(UserGridSettings userGridSettings in value)
                {
                    if (!this.gridSettingsMap.ContainsKey(userGridSettings.ViewName))
                    {
                        this.gridSettingsMap.Add(userGridSettings.ViewName, userGridSettings);
                    }
                }
            }
        }

        public IDictionary<string, Controls.SelectDirectoryContainerMode> SelectDirectoryContainerModes
        {
            get { return this.selectDirectoryContainerModes; }
        }

        [XmlElement("selectDirectoryContainerModes")]
        public string[] SelectDirectoryContainerModesArray
        {
            get
            {
                string[] modes = new string[this.selectDirectoryContainerModes.Count];
                int i = 0;
                foreach (KeyValuePair<string, Controls.SelectDirectoryContainerMode> pair in this.selectDirectoryContainerModes)
                {
                    // Each entry becomes the key, a colon and the enum name; for example, key
                    // users with mode M gives users:M.
                    modes[i] = pair.Key + ':' + pair.Value;
                    i++;
                }
                return modes;
            }
            set
            {
                this.selectDirectoryContainerModes.Clear();
                if (value != null)
                {
                    foreach (string item in value)
                    {
                        // Entries that do not split into exactly two parts, such as a key that
                        // itself contains a colon, are skipped, as are modes that Enum.Parse
                        // rejects. A repeated key keeps the last value.
                        string[] pair = item.Split(':');
                        if (pair.Length == 2)
                        {
                            Controls.SelectDirectoryContainerMode mode;
                            try
                            {
                                mode = (Controls.SelectDirectoryContainerMode)Enum.Parse(typeof(Controls.SelectDirectoryContainerMode), pair[1]);
                            }
                            catch (ArgumentException)
                            {
                                continue;
                            }
                            this.selectDirectoryContainerModes[pair[0]] = mode;
                        }
                    }
                }
            }
        }
        #region Win task settings
        [XmlElement("showMailboxCreateFormAfterUserCreation")]
        [DefaultValue(false)]
        public bool ShowMailboxCreateFormAfterUserCreation
        {
            get
            {
                return this.showMailboxCreateFormAfterUserCreation;
            }
            set
            {
                this.showMailboxCreateFormAfterUserCreation = value;
            }
        }
        [XmlElement("doNotShowExecutionLogForSucceededOperation")]
        [DefaultValue(null)]
        public bool? DoNotShowExecutionLogForSucceededOperation
        {
            get { return this.doNotShowExecutionLogForSucceededOperation; }
            set { this.doNotShowExecutionLogForSucceededOperation = value; }
        }
        #endregion
        /// <summary>
        /// Returns the <see cref="Common.UserGridSettings"/> object for the specified view.
        /// </summary>
        /// <param name="viewName">The view name.</param>
        /// <returns>An <see cref="Common.UserGridSettings"/> object for the specified view.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="viewName"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="viewName"/> is <see cref="string.Empty"/>.</exception>
        public UserGridSettings GetGridSettings(string viewName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(viewName, "viewName");
            // An unknown view gets new settings that are stored in the map at once, so later calls
            // and the next save see the same object.
            if (!this.gridSettingsMap.ContainsKey(viewName))
            {
                UserGridSettings settings = new UserGridSettings(viewName);
                gridSettingsMap.Add(settings.ViewName, settings);
            }

            return this.gridSettingsMap[viewName];
        }

        internal static UserUISettings LoadUserSettings(IAdmUser user, IHttpContext context)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            UserUISettings userUISettings;
            try
            {
                IAdmUserOwnProperties userOwnProperties = (IAdmUserOwnProperties)user;
                
                string content;
                userOwnProperties.ReadProperties();
                string webUIName = UserUISettings.GetWebInterfaceName(context);
                // The per-interface name is tried first. If reading it throws, the shared
                // unsuffixed property is read instead, and if that throws too the outer catch
                // returns defaults.
                try
                {
                    content = userOwnProperties.GetProperty(BuildWebUIOwnPropertyName(webUIName));
                }
                catch (Exception)
                {
                    //backward compatibility
                    content = userOwnProperties.GetProperty(WebUIOwnPropertyName);
                }

                // We cant use a string with StringReader because string will have another encoding
                // than the encoding in the xml header
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(content);
                XmlSerializer serializer = new XmlSerializer(typeof(UserUISettings));

                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    return (UserUISettings)serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                // Every exception in the load path, including a failed cast of user to
                // IAdmUserOwnProperties or malformed XML, ends here with a fresh UserUISettings
                // holding default values.
                userUISettings = new UserUISettings();
            }
            return userUISettings;
        }

        private static string BuildWebUIOwnPropertyName(string WebUIName)
        {
            // For example, a web interface name of Portal gives WebUISettings.Portal.
            return WebUIOwnPropertyName + "." + WebUIName;
        }

        internal static void SaveUserSettings(IAdmUser user, UserUISettings userSettings, IHttpContext context)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (userSettings == null)
            {
                throw new ArgumentNullException("userSettings");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            XmlSerializer serializer = new XmlSerializer(typeof(UserUISettings));

            byte[] buffer;

            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, userSettings);
                buffer = stream.ToArray();
            }

            // The serialized bytes are decoded as UTF-8, the same encoding LoadUserSettings uses
            // to turn the text back into bytes.
            string content = System.Text.Encoding.UTF8.GetString(buffer);

            IAdmUserOwnProperties userOwnProperties = (IAdmUserOwnProperties)user;
            // Reads the current properties, sets one, then writes them. Only the per-interface
            // name is written, never the bare fallback name.
            userOwnProperties.ReadProperties();
            var webUIName = UserUISettings.GetWebInterfaceName(context);
            userOwnProperties.SetProperty(BuildWebUIOwnPropertyName(webUIName), content);
            userOwnProperties.WriteProperties();
        }

        private static string GetWebInterfaceName(IHttpContext context)
        {
            var name = context.Request.PhysicalApplicationPath;

            // When the path ends with a separator, as in C:\Sites\Portal\, GetDirectoryName drops
            // only that separator and GetFileName returns Portal. Without a trailing separator,
            // the parent folder's name would be returned instead.
            return System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(name));
        }
    }
}
