using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// The element name given here is the root name used when this operation is serialized on its
	/// own.
	/// </summary>
	[XmlRoot(ElementName = "editUserAdvancedParameters", Namespace = AdaxesXml.NamespaceUri)]
	public class EditUserAdvancedParametersOperation : OperationBase
	{
		/// <summary>
		/// Can stay null after XML load when the "settings" element is missing. Read it through
		/// Settings, which creates it on demand, or through SettingsInternal, which leaves it null.
		/// </summary>
		private EditUserAdvancedParametersSettings settings;

		/// <summary>
		/// The serializer skips this property, so reading it never creates an empty "settings"
		/// element. Code reading it always gets a non-null instance, created on first access.
		/// </summary>
		[XmlIgnore]
		public EditUserAdvancedParametersSettings Settings { get => settings ??= new EditUserAdvancedParametersSettings(); set => settings = value; }

		/// <summary>
		/// This is the serialized view of the same field. It returns null until something is
		/// assigned or Settings is read, and then the element is omitted from the XML.
		/// </summary>
		[XmlElement("settings", Namespace = AdaxesXml.NamespaceUri)]
		public EditUserAdvancedParametersSettings SettingsInternal { get => settings; set => settings = value; }

		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.AdvancedParameters;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			// The specific DTO type is built here instead of using ToDtoCore, so the settings can
			// travel with the base fields.
			var dto = new EditUserAdvancedParametersOperationDto();
			FillDtoCore(dto);

			// Reading Settings creates default settings when none were loaded, so dto.Settings is
			// never null here.
			dto.Settings = Settings.ToDto();
			return dto;
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
			// Throws InvalidCastException when a DTO of another operation type is passed. A null
			// dto has already failed in FromDtoCore.
			var concreteDto = (EditUserAdvancedParametersOperationDto)dto;
			// When the DTO has no settings, the current settings are kept rather than reset.
			if (concreteDto.Settings != null)
			{
				// Merges into the existing instance, which is created first if it does not exist
				// yet. The reference is not replaced.
				Settings.FromDto(concreteDto.Settings);
			}
		}
	}

	[XmlRoot(ElementName = "enableAccount", Namespace = AdaxesXml.NamespaceUri)]
	public class EnableAccountOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.EnableAccount;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	[XmlRoot(ElementName = "establishEmailOnGroup", Namespace = AdaxesXml.NamespaceUri)]
	public class EstablishEmailOnGroupOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.EstablishEmailAddressOnGroup;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	[XmlRoot(ElementName = "establishEmail", Namespace = AdaxesXml.NamespaceUri)]
	public class EstablishEmailOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.EstablishEmailAddress;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	/// <summary>
	/// A single configuration entry holding on/off flags for several mailbox actions, plus settings
	/// for create, move and edit-properties.
	/// </summary>
	[XmlRoot(ElementName = "exchangeTasks", Namespace = AdaxesXml.NamespaceUri)]
	public class ExchangeTasksOperation : OperationBase
	{
		private bool createMailboxEnabled;
		/// <summary>
		/// Null when the element is absent from the XML. The CreateMailboxSettings getter fills it
		/// in on first read.
		/// </summary>
		private CreateExchangeMailboxSettings createMailboxSettings;
		private bool moveMailboxEnabled;
		private MoveExchangeMailboxSettings moveMailboxSettings;
		private bool deleteMailboxEnabled;
		private bool deleteEMailAddressEnabled;
		private bool establishEMailAddressEnabled;
		private bool removeExchangeAttributesEnabled;
		private bool establishEMailAddressOnGroupEnabled;
		private bool editExchangePropertiesEnabled;
		private ExchangePropertiesSettings editExchangePropertiesSettings;

		/// <summary>
		/// Gets or sets a value indicating whether the CreateMailbox operation specified by the current configuration item is enabled. Use <see cref="CreateMailboxSettings"/> to get/set the settings for this operation.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("createMailboxEnabled")]
		public bool CreateMailboxEnabled
		{
			get => createMailboxEnabled;
			set => createMailboxEnabled = value;
		}

		/// <summary>
		/// Never returns null. Reading it assigns a default instance, and from then on the
		/// "createMailboxSettings" element is written out.
		/// </summary>
		[XmlIgnore]
		public CreateExchangeMailboxSettings CreateMailboxSettings { get => createMailboxSettings ??= new CreateExchangeMailboxSettings(); set => createMailboxSettings = value; }

		/// <summary>
		/// Serialized view of the same field. It stays null, and the element is omitted, until
		/// something reads or assigns the settings.
		/// </summary>
		[XmlElement("createMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
		public CreateExchangeMailboxSettings CreateMailboxSettingsInternal { get => createMailboxSettings; set => createMailboxSettings = value; }

		/// <summary>
		/// Gets or sets a value indicating whether the MoveMailbox operation specified by the current configuration item is enabled. Use <see cref="MoveMailboxSettings"/> to get/set the settings for this operation.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("moveMailboxEnabled")]
		public bool MoveMailboxEnabled
		{
			get => moveMailboxEnabled;
			set => moveMailboxEnabled = value;
		}

		/// <summary>
		/// Same lazy pattern as CreateMailboxSettings. Reading it makes "moveMailboxSettings"
		/// appear in later XML output.
		/// </summary>
		[XmlIgnore]
		public MoveExchangeMailboxSettings MoveMailboxSettings { get => moveMailboxSettings ??= new MoveExchangeMailboxSettings(); set => moveMailboxSettings = value; }

		[XmlElement("moveMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
		public MoveExchangeMailboxSettings MoveMailboxSettingsInternal { get => moveMailboxSettings; set => moveMailboxSettings = value; }

		/// <summary>
		/// Gets or sets a value indicating whether the DeleteMailbox operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("deleteMailboxEnabled")]
		public bool DeleteMailboxEnabled
		{
			get => deleteMailboxEnabled;
			set => deleteMailboxEnabled = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the DeleteEMail operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("deleteEMailAddressEnabled")]
		public bool DeleteEMailAddressEnabled
		{
			get => deleteEMailAddressEnabled;
			set => deleteEMailAddressEnabled = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EstablishEMail operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("establishEMailAddressEnabled")]
		public bool EstablishEMailAddressEnabled
		{
			get => establishEMailAddressEnabled;
			set => establishEMailAddressEnabled = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the RemoveExchangeAttributes operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("removeExchangeAttributesEnabled")]
		public bool RemoveExchangeAttributesEnabled
		{
			get => removeExchangeAttributesEnabled;
			set => removeExchangeAttributesEnabled = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EstablishEMailOnGroup operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("establishEMailAddressOnGroupEnabled")]
		public bool EstablishEMailAddressOnGroupEnabled
		{
			get => establishEMailAddressOnGroupEnabled;
			set => establishEMailAddressOnGroupEnabled = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EditExchangeProperties operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute("editExchangePropertiesEnabled")]
		public bool EditExchangePropertiesEnabled
		{
			get => editExchangePropertiesEnabled;
			set => editExchangePropertiesEnabled = value;
		}

		/// <summary>
		/// Same lazy pattern. Reading it means "editExchangePropertiesSettings" is serialized from
		/// then on.
		/// </summary>
		[XmlIgnore]
		public ExchangePropertiesSettings EditExchangePropertiesSettings { get => editExchangePropertiesSettings ??= new ExchangePropertiesSettings(); set => editExchangePropertiesSettings = value; }

		[XmlElement("editExchangePropertiesSettings", Namespace = AdaxesXml.NamespaceUri)]
		public ExchangePropertiesSettings EditExchangePropertiesSettingsInternal { get => editExchangePropertiesSettings; set => editExchangePropertiesSettings = value; }

		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.ExchangeTasks;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			// Only the base operation fields reach the DTO. The flags and settings of this class
			// are not included.
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			// Only the base fields are restored. The flags and settings of this class keep their
			// current values.
			FromDtoCore(dto);
		}
	}

	[XmlRoot(ElementName = "export", Namespace = AdaxesXml.NamespaceUri)]
	public class ExportOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.Export;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	[XmlRoot(ElementName = "exportVCard", Namespace = AdaxesXml.NamespaceUri)]
	public class ExportVCardOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.ExportVCard;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	[XmlRoot(ElementName = "moveMailbox", Namespace = AdaxesXml.NamespaceUri)]
	public class MoveMailboxOperation : OperationBase
	{
		/// <summary>
		/// Null when the XML has no "moveMailboxSettings" element. Reading MoveMailboxSettings
		/// creates it.
		/// </summary>
		private MoveExchangeMailboxSettings moveMailboxSettings;

		[XmlIgnore]
		public MoveExchangeMailboxSettings MoveMailboxSettings { get => moveMailboxSettings ??= new MoveExchangeMailboxSettings(); set => moveMailboxSettings = value; }

		[XmlElement("moveMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
		public MoveExchangeMailboxSettings MoveMailboxSettingsInternal { get => moveMailboxSettings; set => moveMailboxSettings = value; }

		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.MoveMailbox;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			var dto = new MoveMailboxOperationDto();
			FillDtoCore(dto);

			// Reading MoveMailboxSettings guarantees a non-null DTO value, even when nothing was
			// loaded.
			dto.MoveMailboxSettings = MoveMailboxSettings.ToDto();
			return dto;
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
			// Throws InvalidCastException unless the DTO is a MoveMailboxOperationDto.
			var concreteDto = (MoveMailboxOperationDto)dto;
			// A missing value leaves the current settings as they are.
			if (concreteDto.MoveMailboxSettings != null)
			{
				MoveMailboxSettings.FromDto(concreteDto.MoveMailboxSettings);
			}
		}
	}

	[XmlRoot(ElementName = "move", Namespace = AdaxesXml.NamespaceUri)]
	public class MoveOperation : OperationBase
	{
		/// <inheritdoc />
		[XmlIgnore]
		public override OperationType OperationType => OperationType.Move;

		/// <inheritdoc />
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None)
		{
			return ToDtoCore();
		}

		/// <inheritdoc />
		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	/// <summary>
	/// Base for every portal action. It keeps the enabled state, per-object-type and per-grid
	/// visibility, and the result and reason display settings, and it converts them to and from
	/// DTOs.
	/// </summary>
	public abstract class OperationBase : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Name of the <b>view</b> operation.
		/// </summary>
		internal const string ViewOperationName = "view";
		/// <summary>
		/// Name of the <b>addMembers</b> operation.
		/// </summary>
		internal const string AddMembersOperationName = "addMembers";
		/// <summary>
		/// Name of the <b>addToGroup</b> operation.
		/// </summary>
		internal const string AddToGroupOperationName = "addToGroup";
		/// <summary>
		/// Name of the <b>changePassword</b> operation.
		/// </summary>
		internal const string ChangePasswordOperationName = "changePassword";
		/// <summary>
		/// Name of the <b>copy</b> operation.
		/// </summary>
		internal const string CopyOperationName = "copy";
		/// <summary>
		/// Name of the <b>create</b> operation.
		/// </summary>
		internal const string CreateOperationName = "create";
		/// <summary>
		/// Name of the <b>custom</b> operation.
		/// </summary>
		internal const string CustomOperationName = "custom";
		/// <summary>
		/// Name of the <b>delete</b> operation.
		/// </summary>
		internal const string DeleteOperationName = "delete";
		/// <summary>
		/// Name of the <b>disableAccount</b> operation.
		/// </summary>
		internal const string DisableAccountOperationName = "disableAccount";
		/// <summary>
		/// Name of the <b>edit</b> operation.
		/// </summary>
		internal const string EditOperationName = "edit";
		/// <summary>
		/// Name of the <b>editUserAdvancedParameters</b> operation.
		/// </summary>
		internal const string EditUserAdvancedParametersOperationName = "editUserAdvancedParameters";
		/// <summary>
		/// Name of the <b>enableAccount</b> operation.
		/// </summary>
		internal const string EnableAccountOperationName = "enableAccount";
		/// <summary>
		/// Name of the <b>exchangeTasks</b> operation.
		/// </summary>
		internal const string ExchangeTasksOperationName = "exchangeTasks";
		/// <summary>
		/// Name of the <b>export</b> operation.
		/// </summary>
		internal const string ExportOperationName = "export";
		/// <summary>
		/// Name of the <b>move</b> operation.
		/// </summary>
		internal const string MoveOperationName = "move";
		/// <summary>
		/// Name of the <b>rename</b> operation.
		/// </summary>
		internal const string RenameOperationName = "rename";
		/// <summary>
		/// Name of the <b>resetAccount</b> operation.
		/// </summary>
		internal const string ResetAccountOperationName = "resetAccount";
		/// <summary>
		/// Name of the <b>resetPassword</b> operation.
		/// </summary>
		internal const string ResetPasswordOperationName = "resetPassword";
		/// <summary>
		/// Name of the <b>sendMail</b> operation.
		/// </summary>
		internal const string SendMailOperationName = "sendMail";
		/// <summary>
		/// Name of the <b>sendSMS</b> operation.
		/// </summary>
		internal const string SendSmsOperationName = "sendSMS";
		/// <summary>
		/// Name of the <b>unlockAccount</b> operation.
		/// </summary>
		internal const string UnlockAccountOperationName = "unlockAccount";
		/// <summary>
		/// Name of the <b>restoreDeletedObject</b> operation.
		/// </summary>
		internal const string RestoreDeletedObjectOperationName = "restoreDeletedObject";
		/// <summary>
		/// Name of the <b>addToBasket</b> operation.
		/// </summary>
		internal const string AddToBasketOperationName = "addToBasket";
		/// <summary>
		/// Name of the <b>exportVCard</b> operation.
		/// </summary>
		internal const string ExportVCardOperationName = "exportVCard";

		/// <summary>
		/// Name of the <b>createMailbox</b> operation.
		/// </summary>
		internal const string CreateMailboxOperationName = "createMailbox";
		/// <summary>
		/// Name of the <b>moveMailbox</b> operation.
		/// </summary>
		internal const string MoveMailboxOperationName = "moveMailbox";
		/// <summary>
		/// Name of the <b>deleteMailbox</b> operation.
		/// </summary>
		internal const string DeleteMailboxOperationName = "deleteMailbox";
		/// <summary>
		/// Name of the <b>establishEmail</b> operation.
		/// </summary>
		internal const string EstablishEmailOperationName = "establishEmail";
		/// <summary>
		/// Name of the <b>establishEmailOnGroup</b> operation.
		/// </summary>
		internal const string EstablishEmailOnGroupOperationName = "establishEmailOnGroup";
		/// <summary>
		/// Name of the <b>deleteEmail</b> operation.
		/// </summary>
		internal const string DeleteEmailOperationName = "deleteEmail";
		/// <summary>
		/// Name of the <b>editExchangeProperties</b> operation.
		/// </summary>
		internal const string EditExchangePropertiesOperationName = "editExchangeProperties";

		/// <summary>
		/// Name of the <b>convertToSharedMailbox</b> operation
		/// </summary>
		internal const string ConvertToSharedMailboxName = "convertToSharedMailbox";

		/// <summary>
		/// Name of the <b>convertToRegularMailbox</b> operation
		/// </summary>
		internal const string ConvertToRegularMailboxName = "convertToRegularMailbox";

		/// <summary>
		/// Name of the <b>resetMultifactorAuthentication</b> operation
		/// </summary>
		internal const string ResetMultifactorAuthenticationName = "resetMultifactorAuthentication";

		/// <summary>
		/// Name of the <b>convertMailbox</b> operation
		/// </summary>
		internal const string ConvertMailboxName = "convertMailbox";

		/// <summary>
		/// Name of the <b>removeMembers</b> operation.
		/// </summary>
		internal const string RemoveMembersOperationName = "removeMembers";

		/// <summary>
		/// Name of the <b>removeFromGroup</b> operation.
		/// </summary>
		internal const string RemoveFromGroupOperationName = "removeFromGroup";

		/// <summary>
		/// Defaults to false with the parameterless constructor, which is the one the XML
		/// serializer uses.
		/// </summary>
		private bool enabled;
		private OperationObjectTypeCustomization[] objectTypeVisibilityCustomization;
		private OperationGridViewCustomization[] gridViewVisibilityCustomization;
		/// <summary>
		/// Becomes true whenever the operation is filled from a DTO.
		/// </summary>
		private bool isPersisted;

		/// <summary>
		/// Not serialized. Each subclass fixes its type, and ToString uses it.
		/// </summary>
		[XmlIgnore]
		public abstract OperationType OperationType { get; }

		public abstract OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options = WebInterfaceConvertToDtoOptions.None);

		public abstract void FromDto(OperationDtoBase dto);

		/// <summary>
		/// Initializes a new instance of the <see cref="OperationBase"/> class.
		/// </summary>
		protected OperationBase()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OperationBase"/> class with the specified enabled state.
		/// </summary>
		protected OperationBase(bool enabled)
		{
			this.enabled = enabled;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the operation specified by the current configuration item is enabled.
		/// </summary>
		/// <returns>True if an operation is enabled, otherwise - false.</returns>
		[XmlAttribute(AttributeName = "enabled")]
		public bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		/// <summary>
		/// The getter never returns null: a missing list reads as an empty array. Setting it drops
		/// null items.
		/// </summary>
		[XmlIgnore]
		public OperationObjectTypeCustomization[] ObjectTypeVisibilityCustomizations
		{
			get => GetObjectTypeVisibilityCustomizations();
			set => SetObjectTypeVisibilityCustomizations(value);
		}

		/// <summary>
		/// The getter returns a copy, so changes to the returned array do not affect the stored
		/// list. Setting null clears the list.
		/// </summary>
		[XmlIgnore]
		public OperationGridViewCustomization[] GridViewVisibilityCustomizations
		{
			get => GetGridViewVisibilityCustomizations();
			set => SetGridViewVisibilityCustomizations(value);
		}

		[XmlAttribute(AttributeName = "isPersisted")]
		public bool IsPersisted
		{
			get => isPersisted;
			set => isPersisted = value;
		}

		/// <summary>
		/// Raw field for serialization. It can be null, and then the "objectTypeVisibility" element
		/// is omitted.
		/// </summary>
		[XmlArray("objectTypeVisibility", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", typeof(OperationObjectTypeCustomization))]
		public OperationObjectTypeCustomization[] ObjectTypeVisibilityCustomizationInternal
		{
			get => objectTypeVisibilityCustomization;
			set => objectTypeVisibilityCustomization = value;
		}

		/// <summary>
		/// Raw field for serialization. It can be null, and then the "gridViewVisibility" element
		/// is omitted.
		/// </summary>
		[XmlArray("gridViewVisibility", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", typeof(OperationGridViewCustomization))]
		public OperationGridViewCustomization[] GridViewVisibilityCustomizationInternal
		{
			get => gridViewVisibilityCustomization;
			set => gridViewVisibilityCustomization = value;
		}

		/// <summary>
		/// Gets or sets the view settings of the operation result.
		/// </summary>
		[XmlIgnore]
		public OperationResultViewSettings Result { get => result ??= new OperationResultViewSettings(); set => result = value; }

		/// <summary>
		/// Because the field starts with an instance, the "result" element is written unless null
		/// is assigned here.
		/// </summary>
		[XmlElement("result", Namespace = AdaxesXml.NamespaceUri)]
		public OperationResultViewSettings ResultInternal { get => result; set => result = value; }

		/// <summary>
		/// Gets or sets the view settings of the input reason.
		/// </summary>
		[XmlIgnore]
		public OperationReasonViewSettings Reason { get => reason ??= new OperationReasonViewSettings(); set => reason = value; }

		/// <summary>
		/// Same as ResultInternal: a new object writes "reason" by default.
		/// </summary>
		[XmlElement("reason", Namespace = AdaxesXml.NamespaceUri)]
		public OperationReasonViewSettings ReasonInternal { get => reason; set => reason = value; }

		/// <summary>
		/// Created eagerly, unlike the subclass settings, so result and reason are present even for
		/// operations built in code.
		/// </summary>
		private OperationResultViewSettings result = new OperationResultViewSettings();
		private OperationReasonViewSettings reason = new OperationReasonViewSettings();

		public override string ToString()
		{
			// "G" gives the enum member name. An undefined value prints as its number.
			return OperationType.ToString("G");
		}

		protected OperationDtoBase ToDtoCore()
		{
			// Used by operations that have no extra fields. The OperationType is passed into the
			// DTO so the receiver can tell them apart.
			var dto = new SimpleOperationDto(OperationType);
			FillDtoCore(dto);
			return dto;
		}

		protected void FillDtoCore(OperationDtoBase dto)
		{
			// IsPersisted is not copied to the DTO.
			dto.Enabled = Enabled;
			// These helpers always return arrays, empty when nothing is configured, never null.
			dto.ObjectTypeCustomizations = CreateObjectTypeCustomizationItemsDto(this);
			dto.GridViewCustomizations = CreateGridCustomizationItemsDto(this);

			// Result and Reason are read through the lazy getters, so the DTO always gets non-null
			// values here.
			dto.Result = Result.ToDto();
			dto.Reason = Reason.ToDto();
		}

		protected void FromDtoCore(OperationDtoBase dto)
		{
			Enabled = dto.Enabled;
			// Set unconditionally: any instance filled from a DTO counts as persisted, whatever
			// the DTO says.
			IsPersisted = true;

			// A null list means "unchanged". An empty list clears the customizations.
			if (dto.ObjectTypeCustomizations != null)
			{
				// New customization objects are built, so later edits to the DTO do not reach this
				// instance.
				ObjectTypeVisibilityCustomizations = dto.ObjectTypeCustomizations.Select(c => new OperationObjectTypeCustomization(c.ObjectType, c.DisplayMode)).ToArray();
			}

			if (dto.GridViewCustomizations != null)
			{
				GridViewVisibilityCustomizations = dto.GridViewCustomizations.Select(c => new OperationGridViewCustomization(c.GridViewComponent, c.DisplayMode)).ToArray();
			}

			// Null result or reason in the DTO keeps the current settings. Otherwise they are
			// merged into the existing instance.
			if (dto.Result != null)
			{
				Result.FromDto(dto.Result);
			}

			if (dto.Reason != null)
			{
				Reason.FromDto(dto.Reason);
			}
		}

		/// <summary>
		/// Returns a new array the same length as the stored list, in the same order. With no
		/// customizations it returns an empty array.
		/// </summary>
		public static OperationObjectTypeCustomizationDto[] CreateObjectTypeCustomizationItemsDto(OperationBase operation)
		{
			// Never null, because the getter substitutes an empty array.
			var customizations = operation.ObjectTypeVisibilityCustomizations;
			var itemsCount = customizations.Length;

			var result = new OperationObjectTypeCustomizationDto[itemsCount];
			for (var i = 0; i < itemsCount; i++)
			{
				var customization = customizations[i];
				result[i] = new OperationObjectTypeCustomizationDto
				{
					ObjectType = customization.ObjectType,
					DisplayMode = customization.DisplayMode
				};
			}

			return result;
		}

		public static OperationGridViewCustomizationDto[] CreateGridCustomizationItemsDto(OperationBase operation)
		{
			// The getter already returns a copy, so this loop reads a snapshot.
			var customizations = operation.GridViewVisibilityCustomizations;
			var result = new OperationGridViewCustomizationDto[customizations.Length];

			for (var i = 0; i < customizations.Length; i++)
			{
				var customization = customizations[i];
				result[i] = new OperationGridViewCustomizationDto
				{
					GridViewComponent = customization.GridViewComponent,
					DisplayMode = customization.DisplayMode
				};
			}

			return result;
		}

		private OperationObjectTypeCustomization[] GetObjectTypeVisibilityCustomizations()
		{
			// Returns the stored array itself when there is one, not a copy.
			return objectTypeVisibilityCustomization ?? Array.Empty<OperationObjectTypeCustomization>();
		}

		private void SetObjectTypeVisibilityCustomizations(OperationObjectTypeCustomization[] items)
		{
			if (items == null)
			{
				objectTypeVisibilityCustomization = null;
				return;
			}

			// Null entries are dropped. With three items of which one is null, two are stored.
			objectTypeVisibilityCustomization = items.Where(item => item != null).ToArray();
		}

		private OperationGridViewCustomization[] GetGridViewVisibilityCustomizations()
		{
			if (gridViewVisibilityCustomization != null)
			{
				return gridViewVisibilityCustomization.ToArray();
			}
			return Array.Empty<OperationGridViewCustomization>();
		}

		/// <summary>
		/// Accepts any IEnumerable. An item that is not an OperationGridViewCustomization throws
		/// InvalidCastException.
		/// </summary>
		private void SetGridViewVisibilityCustomizations(System.Collections.IEnumerable items)
		{
			if (items == null)
			{
				gridViewVisibilityCustomization = null;
				return;
			}

			// Null items pass through the cast, so unlike the object-type list they are kept.
			gridViewVisibilityCustomization = items.Cast<OperationGridViewCustomization>().ToArray();
		}
	}

	/// <summary>
	/// One grid view with its display mode for an operation, serialized as an "add" item under
	/// "gridViewVisibility".
	/// </summary>
	public class OperationGridViewCustomization
	{
		public OperationGridViewCustomization()
		{
		}

		public OperationGridViewCustomization(GridViewComponent gridViewComponent, OperationDisplayMode displayMode)
		{
			this.gridViewComponent = gridViewComponent;
			this.displayMode = displayMode;
		}

		/// <summary>
		/// Gets or sets the grid view component for which customization is specified.
		/// </summary>
		[XmlIgnore]
		public GridViewComponent GridViewComponent { get => gridViewComponent; set => gridViewComponent = value; }
		/// <summary>
		/// Gets or sets the display mode for the specified grid view component.
		/// </summary>
		[XmlIgnore]
		public OperationDisplayMode DisplayMode { get => displayMode; set => displayMode = value; }

		/// <summary>
		/// Stored in XML as the numeric enum value. Any integer is accepted and cast without
		/// checking that it is defined.
		/// </summary>
		[XmlAttribute("gridViewComponent")]
		public int GridViewComponentInternal { get => (int)gridViewComponent; set => gridViewComponent = (GridViewComponent)value; }

		/// <summary>
		/// Same numeric mapping for the display mode: the underlying int is written and read back
		/// with no validation.
		/// </summary>
		[XmlAttribute("displayMode")]
		public int DisplayModeInternal { get => (int)displayMode; set => displayMode = (OperationDisplayMode)value; }

		private GridViewComponent gridViewComponent;
		private OperationDisplayMode displayMode;
	}
}
