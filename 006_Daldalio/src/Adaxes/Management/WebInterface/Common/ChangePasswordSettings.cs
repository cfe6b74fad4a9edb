using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Defines the settings of the 'Set Password' (Legacy) control.
    /// </summary>
    public class ChangePasswordSettings
    {
        #region init

        private string defaultTemplate;
        private bool isPasswordReadOnly;
        private bool isGenerateLinkVisible;
        private bool isSpelloutLinkVisible;

        public ChangePasswordSettings()
        {
        }

        public ChangePasswordSettings(
            string defaultTemplate,
            bool isPasswordReadOnly,
            bool isGenerateLinkVisible,
            bool isSpelloutLinkVisible)
        {
            this.defaultTemplate = defaultTemplate;
            this.isPasswordReadOnly = isPasswordReadOnly;
            this.isGenerateLinkVisible = isGenerateLinkVisible;
            this.isSpelloutLinkVisible = isSpelloutLinkVisible;
        }

        /// <summary>
        /// Gets or sets a value denoting the name of the default template.
        /// </summary>
        [XmlAttribute("defaultTemplate")]
        public string DefaultTemplate
        {
            get { return defaultTemplate; }
            set { defaultTemplate = value; }
        }

        /// <summary>
        /// Gets or sets a value denoting whether the password is read-only.
        /// </summary>
        [XmlAttribute("isPasswordReadOnly")]
        public bool IsPasswordReadOnly
        {
            get { return isPasswordReadOnly; }
            set { isPasswordReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'Generate' link should be visible.
        /// </summary>
        [XmlAttribute("isGenerateLinkVisible")]
        public bool IsGenerateLinkVisible
        {
            get { return isGenerateLinkVisible; }
            set { isGenerateLinkVisible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'Spellout' link should be visible.
        /// </summary>
        [XmlAttribute("isSpelloutLinkVisible")]
        public bool IsSpelloutLinkVisible
        {
            get { return isSpelloutLinkVisible; }
            set { isSpelloutLinkVisible = value; }
        }

        /// <summary>
        /// The DTO uses different names: Template, ReadOnly, GenerateEnabled and SpelloutEnabled.
        /// The link-visibility flags map to the *Enabled members.
        /// </summary>
        public Models.WebApp.WebInterfaceConfiguration.Common.ChangePasswordSettingsDto ToDto()
            => new()
            {
                Template = DefaultTemplate,
                ReadOnly = IsPasswordReadOnly,
                GenerateEnabled = IsGenerateLinkVisible,
                SpelloutEnabled = IsSpelloutLinkVisible,
            };

        /// <summary>
        /// Every field is overwritten, and a null dto throws.
        /// </summary>
        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.ChangePasswordSettingsDto dto)
        {
            DefaultTemplate = dto.Template;
            IsPasswordReadOnly = dto.ReadOnly;
            IsGenerateLinkVisible = dto.GenerateEnabled;
            IsSpelloutLinkVisible = dto.SpelloutEnabled;
        }

        #endregion

    }
}
