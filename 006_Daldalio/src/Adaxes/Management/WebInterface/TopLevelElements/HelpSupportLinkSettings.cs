using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Help and support URI settings.
    /// </summary>
    [XmlRoot ("helpSupportLinkSettings", Namespace= "http://configuration.example/adaxes")]
    public class HelpSupportLinkSettings: ConfigurationSettingsContainer
    {
        #region Public properties

        /// <summary>
        /// Specifies where the help should be accessed.
        /// </summary>
        /// <seealso cref="LinkElementSettings" />
        [XmlIgnore]
        public LinkElementSettings HelpLink {
            // Read-only for callers. The serializer assigns through HelpLinkInternal.
            get {
                return helpLink;
            }
        }

        /// <summary>
        /// Specifies where the support should be accessed.
        /// </summary>
        /// <seealso cref="LinkElementSettings" />
        [XmlIgnore]
        public LinkElementSettings SupportLink {
            get {
                return supportLink;
            }
        }

        #endregion

        #region XML serialization for delayed values initializing

        /// <summary>
        /// Specifies where the help should be accessed.
        /// </summary>
        /// <seealso cref="LinkElementSettings" />
        [XmlElement ("helpLink", Namespace="http://configuration.example/adaxes")]
        public LinkElementSettings HelpLinkInternal {
            // The getter recreates the link if the field is null, and the setter turns null into a
            // new instance, so the link is always available to FromDto.
            get {
                return helpLink ?? (helpLink = new LinkElementSettings());
            }
            set {
                helpLink = value ?? new LinkElementSettings();
            }
        }

        /// <summary>
        /// Specifies where the support should be accessed.
        /// </summary>
        /// <seealso cref="LinkElementSettings" />
        [XmlElement ("supportLink", Namespace="http://configuration.example/adaxes")]
        public LinkElementSettings SupportLinkInternal {
            get {
                return supportLink ?? (supportLink = new LinkElementSettings());
            }
            set {
                supportLink = value ?? new LinkElementSettings();
            }
        }

        #endregion

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <returns>DTO representation of current settings.</returns>
        public HelpSupportLinkSettingsDto ToDto ()
        {
            return new HelpSupportLinkSettingsDto {
                HelpLink = HelpLink.ToDto(),
                SupportLink = SupportLink.ToDto()
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (HelpSupportLinkSettingsDto dto)
        {
            if (dto.HelpLink != null) {
                // The Internal accessor is used so that the link is created if it is missing
                // before it is updated in place. A null DTO link leaves the current link
                // unchanged.
                HelpLinkInternal.FromDto(dto.HelpLink);
            }
            if (dto.SupportLink != null) {
                SupportLinkInternal.FromDto(dto.SupportLink);
            }
        }

        #endregion

        #region Base implementation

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
            // The base AddChildContainers is not called here, unlike the other sections. Only the
            // two links are registered.
            children.Add(helpLink);
            children.Add(supportLink);
        }

        #endregion

        #region Private fields

        private LinkElementSettings helpLink = new LinkElementSettings();
        private LinkElementSettings supportLink = new LinkElementSettings();

        #endregion
    }
}
