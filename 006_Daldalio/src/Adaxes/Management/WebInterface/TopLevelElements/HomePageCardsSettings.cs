/*
 * Holds the settings of four home page panes (password self-service, change password, my account
 * and multifactor authentication) and converts them to and from a DTO. Each pane is its own XML
 * element. The fields start as new objects and the setters turn null into a fresh object, so every
 * pane is always non-null. ToDto converts each pane, and FromDto updates panes in place only for
 * the parts the DTO supplies. AddChildContainers lists the four panes for the base container.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Container for settings toggling home page cards.
    /// </summary>
    [XmlRoot ("homepageCardsSettings", Namespace="http://configuration.example/adaxes")]
    public class HomePageCardsSettings: ConfigurationSettingsContainer
    {
        /// <summary>
        /// Password self-service pane settings.
        /// </summary>
        [XmlElement ("passwordSelfServicePane", Namespace="http://configuration.example/adaxes")]
        public PasswordSelfServicePaneSettings PasswordSelfServicePane {
            get {
                return passwordSelfServicePane;
            }
            set {
                // XmlSerializer or a caller may assign null, and that becomes a default pane.
                // ToDto and AddChildContainers can then dereference the field without a null
                // check.
                passwordSelfServicePane = value ?? new PasswordSelfServicePaneSettings();
            }
        }

        /// <summary>
        /// Change password pane settings.
        /// </summary>
        [XmlElement ("changePasswordPane", Namespace="http://configuration.example/adaxes")]
        public ChangePasswordPaneSettings ChangePasswordPane {
            get {
                return changePasswordPane;
            }
            set {
                changePasswordPane = value ?? new ChangePasswordPaneSettings();
            }
        }

        /// <summary>
        /// My account pane settings.
        /// </summary>
        [XmlElement ("myAccountPane", Namespace="http://configuration.example/adaxes")]
        public HomePagePaneSettings MyAccountPane {
            get {
                return myAccountPane;
            }
            set {
                // MyAccountPane and MultifactorAuthenticationPane share the HomePagePaneSettings
                // type but are separate instances and separate XML elements.
                myAccountPane = value ?? new HomePagePaneSettings();
            }
        }

        /// <summary>
        /// Multifactor authentication pane settings.
        /// </summary>
        [XmlElement ("multifactorAuthenticationPane", Namespace="http://configuration.example/adaxes")]
        public HomePagePaneSettings MultifactorAuthenticationPane {
            get {
                return multifactorAuthenticationPane;
            }
            set {
                multifactorAuthenticationPane = value ?? new HomePagePaneSettings();
            }
        }

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <returns>DTO representation of current settings.</returns>
        public HomePageCardsSettingsDto ToDto ()
        {
            // Reads the fields directly. They are never null because of the initializers and the
            // null-replacing setters, so each pane always yields a DTO.
            return new HomePageCardsSettingsDto {
                PasswordSelfServicePane = passwordSelfServicePane.ToDto(),
                ChangePasswordPane = changePasswordPane.ToDto(),
                MyAccountPane = myAccountPane.ToDto(),
                MultifactorAuthenticationPane = multifactorAuthenticationPane.ToDto()
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (HomePageCardsSettingsDto dto)
        {
            // Each pane is updated only when its DTO part is present. For example, a DTO carrying
            // only ChangePasswordPane leaves the other three panes as loaded. The pane objects
            // themselves are kept, not replaced.
            if (dto.PasswordSelfServicePane != null) {
                passwordSelfServicePane.FromDto(dto.PasswordSelfServicePane);
            }
            if (dto.ChangePasswordPane != null) {
                changePasswordPane.FromDto(dto.ChangePasswordPane);
            }
            if (dto.MyAccountPane != null) {
                myAccountPane.FromDto(dto.MyAccountPane);
            }
            if (dto.MultifactorAuthenticationPane != null) {
                multifactorAuthenticationPane.FromDto(dto.MultifactorAuthenticationPane);
            }
        }

        #endregion
        /// <summary>
        /// Gets child configuration sections.
        /// </summary>
        /// <param name="children">A <see cref="Daldalio.Adaxes.Management.WebInterface.Common.ConfigurationSettingsContainer">ConfigurationSettingsContainer</see> instances collection
        /// that should be filled with child configuration entities.</param>
        /// <exception cref="ArgumentNullException"><em>children</em> is a null reference.</exception>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null) {
                throw new ArgumentNullException("children");
            }
            // The base children come first, then the panes in a fixed order. The current field
            // values are added, so a pane replaced through a setter is reported instead of the old
            // one.
            base.AddChildContainers(children);
            children.Add(passwordSelfServicePane);
            children.Add(changePasswordPane);
            children.Add(myAccountPane);
            children.Add(multifactorAuthenticationPane);
        }

        #region Private fields

        /// <summary>
        /// The initializers give each pane default settings before XML or FromDto runs.
        /// </summary>
        private PasswordSelfServicePaneSettings passwordSelfServicePane = new PasswordSelfServicePaneSettings();
        private ChangePasswordPaneSettings changePasswordPane = new ChangePasswordPaneSettings();
        private HomePagePaneSettings myAccountPane = new HomePagePaneSettings();
        private HomePagePaneSettings multifactorAuthenticationPane = new HomePagePaneSettings();

        #endregion
    }
}
