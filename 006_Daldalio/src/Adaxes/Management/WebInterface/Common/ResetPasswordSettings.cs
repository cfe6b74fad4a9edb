using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Reset password page options. Mode and the two option objects are ignored by XML under their
	/// public names and written through the Internal properties.
	/// </summary>
	public class ResetPasswordSettings
	{
		private string defaultTemplate;
        private bool isPasswordReadOnly;
        private bool isGenerateLinkVisible;
        private bool isSpellOutLinkVisible;
        private bool isUnlockAccountEnabled;
        private bool isSendSmsVerificationEnabled;
        private bool isModifyAccountOptionsEnabled;
        private ResetPasswordAccountOptionsMode mode;

        /// <summary>
        /// Gets or sets the DN of the default user template.
        /// </summary>
        [XmlAttribute("defaultTemplate")]
        public string DefaultTemplate
        {
			get
			{
                return defaultTemplate;
            }
            set
            {
                defaultTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether new password can be entered into an input box or only by spelling or generating.
        /// </summary>        
        [XmlAttribute("isPasswordReadOnly")]
        public bool IsPasswordReadOnly
        {
			get
			{
                return isPasswordReadOnly;
            }
            set
            {
                isPasswordReadOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether "Generate" should be visible.
        /// </summary>
        [XmlAttribute("isGenerateLinkVisible")]
        public bool IsGenerateLinkVisible
        {
			get
			{
                return isGenerateLinkVisible;
            }
            set
            {
                isGenerateLinkVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether "Spell Out" should be visible.
        /// </summary>
        [XmlAttribute("isSpelloutLinkVisible")]
        public bool IsSpelloutLinkVisible
        {
			get
			{
                return isSpellOutLinkVisible;
            }
            set
            {
                isSpellOutLinkVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether "Unlock Account" is be visible.
        /// </summary>
        [XmlAttribute("isUnlockAccountEnabled")]
        public bool IsUnlockAccountEnabled
        {
			get
			{
                return isUnlockAccountEnabled;
            }
            set
            {
                isUnlockAccountEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether "Send SMS Verification" is be visible.
        /// </summary>
        [XmlAttribute("isSendSmsVerificationEnabled")]
        public bool IsSendSmsVerificationEnabled
        {
			get
			{
                return isSendSmsVerificationEnabled;
            }
            set
            {
                isSendSmsVerificationEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates whether "Password" and "AD account" panels are be visible.
        /// </summary>
        [XmlAttribute("isModifyAccountOptionsEnabled")]
        public bool IsModifyAccountOptionsEnabled
        {
			get
			{
                return isModifyAccountOptionsEnabled;
            }
            set
            {
                isModifyAccountOptionsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets account options mode.
        /// </summary>
        [XmlIgnore]
        public ResetPasswordAccountOptionsMode Mode
        {
			get
			{
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Starts set and the setter below replaces null with a new instance, so callers never get
        /// null.
        /// </summary>
        private MustChangePasswordOptions mustChangePasswordOptions = new MustChangePasswordOptions();
        /// <summary>
		/// Gets MustChangePasswordOptions for user. 
		/// </summary>
        [XmlIgnore]
        public MustChangePasswordOptions MustChangePasswordOptions
        {
			get
			{
                return mustChangePasswordOptions;
            }
        }

        private AllPasswordRelatedOptions allPasswordOptions = new AllPasswordRelatedOptions();
        /// <summary>
		/// Gets AllPasswordOptions for user. 
		/// The user can change the password and the account is never locked out.
		/// </summary>        
        [XmlIgnore]
        public AllPasswordRelatedOptions AllPasswordOptions
        {
			get
			{
                return allPasswordOptions;
            }
        }

        /// <summary>
        /// Serialization-only access; XML has no setter on the read-only public property to use.
        /// </summary>
        [XmlElement("mustChangePasswordOptions", Namespace = AdaxesXml.NamespaceUri)]
        public MustChangePasswordOptions MustChangePasswordOptionsInternal
        {
			get
			{
                return mustChangePasswordOptions;
            }
            set
            {
				// A missing element deserializes to null, which is replaced so FromDto and ToDto
				// can call into it.
				mustChangePasswordOptions = value ?? new MustChangePasswordOptions();
            }
        }

        [XmlElement("allPasswordOptions", Namespace = AdaxesXml.NamespaceUri)]
        public AllPasswordRelatedOptions AllPasswordOptionsInternal
        {
			get
			{
                return allPasswordOptions;
            }
            set
            {
				allPasswordOptions = value ?? new AllPasswordRelatedOptions();
            }
        }

		/// <summary>
		/// Gets or sets account options mode.
		/// </summary>
		[XmlAttribute("mode")]
		public int ModeInternal
		{
			// Mode is kept in XML as its integer value; an unknown integer is cast without a
			// check.
			get { return (int)mode; }
			set { mode = (ResetPasswordAccountOptionsMode)value; }
		}

		public ResetPasswordSettingsDto ToDto()
		{
			return new ResetPasswordSettingsDto
					{
						Template = DefaultTemplate,
						ReadOnly = IsPasswordReadOnly,
						GenerateEnabled = IsGenerateLinkVisible,
						SpelloutEnabled = IsSpelloutLinkVisible,
						UnlockAccountEnabled = IsUnlockAccountEnabled,
						SmsVerificationEnabled = IsSendSmsVerificationEnabled,
						Mode = Mode,
						ModifyAccountOptionsEnabled = IsModifyAccountOptionsEnabled,
						MustChangePasswordOptions = MustChangePasswordOptions.ToDto(),
						AllPasswordRelatedOptions = AllPasswordOptions.ToDto(),
					};
		}

		public void FromDto(ResetPasswordSettingsDto dto)
		{
			DefaultTemplate = dto.Template;
			IsPasswordReadOnly = dto.ReadOnly;
			IsGenerateLinkVisible = dto.GenerateEnabled;
			IsSpelloutLinkVisible = dto.SpelloutEnabled;
			IsUnlockAccountEnabled = dto.UnlockAccountEnabled;
			IsSendSmsVerificationEnabled = dto.SmsVerificationEnabled;
			IsModifyAccountOptionsEnabled = dto.ModifyAccountOptionsEnabled;
			Mode = dto.Mode;
			// The option objects are updated in place, not replaced; a null DTO part is passed
			// through unchecked.
			mustChangePasswordOptions.FromDto(dto.MustChangePasswordOptions);
			allPasswordOptions.FromDto(dto.AllPasswordRelatedOptions);
		}
	}
}
