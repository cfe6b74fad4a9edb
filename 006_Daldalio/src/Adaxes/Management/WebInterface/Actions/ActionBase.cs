/*
 * Base for web-interface actions: it holds the shared identity, display, confirmation, icon,
 * access-control, result and reason settings, serializes them with XmlSerializer attributes and
 * copies them to and from DTOs. Derived actions supply ActionType and ToDto. Their ToDto calls
 * FillDtoCore for the shared fields, and their FromDto overrides call this FromDto first. Each
 * nested setting is exposed twice: an [XmlIgnore] property for code and an "Internal" property
 * that the serializer binds to. Both share one backing field, so they always point to the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using System.Xml.Schema;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	public abstract class ActionBase : ConfigurationSettingsContainer
	{
		#region Attribute's names

		internal const string IdAttrName = "id";
		internal const string DisplayNameAttrName = "displayName";
		internal const string DescriptionAttrName = "description";
		internal const string ConfirmationAttrName = "confirmation";
		internal const string IsCustomConfirmationEnabledAttrName = "isCustomConfirmationEnabled";
		internal const string EnabledAttrName = "enabled";
		internal const string IconIndexAttrName = "iconIndex";

		#endregion

		#region Construct

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected ActionBase()
		{

		}

		/// <summary>
		/// Base constructor for derived classes.
		/// </summary>
		protected ActionBase(Guid id, string displayName, string description, string confirmation, bool enabled)
		{
            // The id is set here; actions made with the default constructor get one lazily from
            // IdInternal.
            this.id = id;
			this.displayName = displayName;
			this.description = description;
			this.confirmation = confirmation;
            this.enabled = enabled;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the GUID in string representation.
		/// </summary>
		/// <value>Object's identifier.</value>
		[XmlIgnore]
        public string Id
        {
            // Format "D" gives the 36-character hyphenated form, for example
            // 0f8fad5b-d9cb-469f-a165-70867728950e, and reading it can create the id through
            // IdInternal.
            get { return this.IdInternal.ToString("D", CultureInfo.InvariantCulture); }
            // Guid.Parse throws on null or badly formed text, and the old id is then kept.
            set { this.IdInternal = Guid.Parse(value); }
        }

		[XmlIgnore]
		public abstract ActionType ActionType { get; }

		private Guid? id;

		[XmlAttribute(IdAttrName)]
        public Guid IdInternal
        {
            // The first read of an unset id creates a new GUID and stores it, so later reads and
            // serialization return the same value.
            get
            {
                if (this.id == null)
                {
                    this.id = Guid.NewGuid();
                }

                return this.id.Value;
            }
            set
            {
                this.id = value;
            }

        }
		private string displayName;
		[XmlAttribute(DisplayNameAttrName)]
		public virtual string DisplayName
		{
			get { return this.displayName; }
			set { this.displayName = value; }
		}

		private string description;
		[XmlAttribute(DescriptionAttrName)]
		public virtual string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		private string confirmation;
		[XmlAttribute(ConfirmationAttrName)]
		public virtual string Confirmation
		{
			get { return this.confirmation; }
			set { this.confirmation = value; }
		}

		private bool isCustomConfirmationEnabled;
		[XmlAttribute(IsCustomConfirmationEnabledAttrName)]
		public virtual bool IsCustomConfirmationEnabled
		{
			get { return this.isCustomConfirmationEnabled; }
			set { this.isCustomConfirmationEnabled = value; }
		}

		private bool enabled;
		[XmlAttribute(EnabledAttrName)]
		public virtual bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		/// <summary>
		/// -1 is the value when no icon index is set.
		/// </summary>
		private int iconIndex = -1;
		[XmlAttribute(IconIndexAttrName)]
		public virtual int IconIndex
		{
			get { return this.iconIndex; }
			set { this.iconIndex = value; }
		}

		private AccessControlForUsersSettings accessControl = new AccessControlForUsersSettings();


		/// <summary>
		/// Same instance as AccessControlInternal, typed as the base settings class; it is
		/// read-only, so the object is changed in place.
		/// </summary>
		[XmlIgnore]
		public AccessControlSettings AccessControl
		{
			get { return this.accessControl; }
		}

		[XmlElement("accessControl", Namespace = "http://daldalio.com/adaxes")]
		public AccessControlForUsersSettings AccessControlInternal
		{
			get { return this.accessControl; }
			// A null from the serializer or a caller is replaced with fresh settings, so the field
			// is never null.
			set { this.accessControl = value ?? new AccessControlForUsersSettings(); }
		}

        /// <summary>
        /// Nullable so that ResultInternal can hold null; the Result getter then creates a new
        /// instance on its next read.
        /// </summary>
        private OperationResultViewSettingsCustomization? result = new OperationResultViewSettingsCustomization();

        [XmlIgnore]
        public OperationResultViewSettingsCustomization Result
        {
            get { return this.result ??= new OperationResultViewSettingsCustomization(); }
            set { this.result = value; }
        }


        [XmlElement("result", Namespace = "http://daldalio.com/adaxes")]
        public OperationResultViewSettingsCustomization? ResultInternal
        {
            // Returns the field as it is, without creating one, so the serializer sees null when
            // it was cleared.
            get { return this.result; }
            set { this.result = value; }
        }

        private OperationReasonViewSettingsCustomization? reason = new OperationReasonViewSettingsCustomization();

        [XmlIgnore]
        public OperationReasonViewSettingsCustomization Reason
        {
            // Same lazy rule as Result: reading after a null assignment creates and stores fresh
            // settings.
            get { return this.reason ??= new OperationReasonViewSettingsCustomization(); }
            set { this.reason = value; }
        }


        [XmlElement("reason", Namespace = "http://daldalio.com/adaxes")]
        public OperationReasonViewSettingsCustomization? ReasonInternal
        {
            get { return this.reason; }
            set { this.reason = value; }
        }

        #endregion

        #region DTO

        /// <summary>
        /// Converts the object to it's DTO representation.
        /// </summary>
        public abstract ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options);

        /// <summary>
        /// Fills the fields every action shares; the Result and Reason reads here can create those
        /// settings if they were null.
        /// </summary>
        public void FillDtoCore(ActionDtoBase dto, WebInterfaceConvertToDtoOptions options)
        {
            dto.Id = this.Id;
            dto.DisplayName = this.DisplayName;
            dto.Enabled = this.Enabled;
            dto.Description = this.Description;
            dto.Confirmation = this.Confirmation;
            dto.CustomConfirmationEnabled = this.IsCustomConfirmationEnabled;
            dto.IconIndex = this.IconIndex;
            dto.AccessControl = this.AccessControl.ToDto(options);
            dto.Result = this.Result.ToDto(options);
            dto.Reason = this.Reason.ToDto(options);
        }

        /// <summary>
        /// The id is not taken from the DTO, so the action keeps its current identifier. Null
        /// sub-settings in the DTO leave the current ones unchanged, and non-null ones are merged
        /// into the existing instances rather than replacing them.
        /// </summary>
        public virtual void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
        {
            this.DisplayName = dto.DisplayName;
            this.Enabled = dto.Enabled;
            this.Description = dto.Description;
            this.Confirmation = dto.Confirmation;
            this.IconIndex = dto.IconIndex;
            this.IsCustomConfirmationEnabled = dto.CustomConfirmationEnabled;
            if (dto.AccessControl != null)
                this.AccessControl.FromDto(dto.AccessControl);
            if (dto.Result != null)
                this.Result.FromDto(dto.Result);
            if (dto.Reason != null)
                this.Reason.FromDto(dto.Reason);
        }

        #endregion
        #region ConfigurationSettingsContainer Members

        /// <summary>
        /// Adds children containers to the specified list.
        /// </summary>
        /// <param name="children">The list of container's children.</param>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            // The base children come first, then the access-control settings; result and reason
            // are not added here.
            base.AddChildContainers(children);
			children.Add(this.accessControl);
        }

        #endregion

        /// <summary>
        /// Returns the string representation of the action.
        /// </summary>
        public override string ToString()
		{
			// "G" gives the enum member's name, for example "ChangePassword".
			return this.ActionType.ToString("G");
		}
	}
}
