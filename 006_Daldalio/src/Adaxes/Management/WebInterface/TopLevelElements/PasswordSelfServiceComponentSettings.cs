/*
 * Holds a password self-service component's settings: whether the generate and spell-out links are
 * visible, plus a custom message. It converts them to and from a DTO. CustomMessage creates the
 * message on first read, so callers never get null. CustomMessageInternal hands the raw field to
 * the XML serializer, so a message that was never set stays absent from the XML.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    public class PasswordSelfServiceComponentSettings
    {
        private bool isGenerateLinkVisible;
        private bool isSpelloutLinkVisible;
        private ConfigurableText customMessage;

        [XmlAttribute("isGenerateLinkVisible")]
        public bool IsGenerateLinkVisible
        {
            get { return isGenerateLinkVisible; }
            set { isGenerateLinkVisible = value; }
        }

        [XmlAttribute("isSpelloutLinkVisible")]
        public bool IsSpelloutLinkVisible
        {
            get { return isSpelloutLinkVisible; }
            set { isSpelloutLinkVisible = value; }
        }

        [XmlIgnore]
        public ConfigurableText CustomMessage
        {
            // Creating an empty message on first read lets ToDto and FromDto call into it without
            // null checks.
            get { return customMessage ?? (customMessage = new ConfigurableText()); }
            set { customMessage = value; }
        }

        #region Serialization

        [XmlElement("customMessage", Namespace = "http://daldalio.com/adaxes")]
        public ConfigurableText CustomMessageInternal
        {
            get { return customMessage; }
            set { customMessage = value; }
        }

        #endregion

        public PasswordSelfServiceComponentSettingsDto ToDto()
        {
            return new PasswordSelfServiceComponentSettingsDto
            {
                GenerateEnabled = IsGenerateLinkVisible,
                SpelloutEnabled = IsSpelloutLinkVisible,
                CustomMessage = CustomMessage.ToDto()
            };
        }

        /// <summary>
        /// Both link flags are always overwritten. The message is updated in place only when the
        /// DTO carries one, otherwise the current message is kept.
        /// </summary>
        public void FromDto(PasswordSelfServiceComponentSettingsDto dto)
        {
            IsGenerateLinkVisible = dto.GenerateEnabled;
            IsSpelloutLinkVisible = dto.SpelloutEnabled;
            if (dto.CustomMessage != null)
            {
                CustomMessage.FromDto(dto.CustomMessage);
            }
        }
    }
}
