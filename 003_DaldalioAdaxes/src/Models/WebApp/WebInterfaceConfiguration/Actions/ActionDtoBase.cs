using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents common settings for an action.
	/// </summary>
	[JsonConverter(typeof(LegacyPolymorphicJsonConverter<ActionDtoBase, ActionDtoBase.IStronglyTypedAction>))]
	[KnownType(nameof(ChangePasswordActionDto))]
	[KnownType(nameof(ConvertMailboxActionDto))]
	[KnownType(nameof(CopyObjectActionDto))]
	[KnownType(nameof(CreateExchangeMailboxActionDto))]
	[KnownType(nameof(CreateObjectActionDto))]
	[KnownType(nameof(CustomCommandActionDto))]
	[KnownType(nameof(DeleteObjectActionDto))]
	[KnownType(nameof(DisableAccountActionDto))]
	[KnownType(nameof(EnableAccountActionDto))]
	[KnownType(nameof(AddGroupMemberActionDto))]
	[KnownType(nameof(RemoveGroupMemberActionDto))]
	[KnownType(nameof(ManageGroupMembersActionDto))]
	[KnownType(nameof(ManageMemberOfActionDto))]
	[KnownType(nameof(ModifyExchangePropertiesActionDto))]
	[KnownType(nameof(ModifyM365PropertiesActionDto))]
	[KnownType(nameof(ModifyObjectActionDto))]
	[KnownType(nameof(MoveExchangeMailboxActionDto))]
	[KnownType(nameof(MoveObjectActionDto))]
	[KnownType(nameof(ResetMfaActionDto), SkipOnAdaxesVersions = true)]
	[KnownType(nameof(ResetPasswordActionDto))]
	public abstract partial class ActionDtoBase : ActionDtoBase.IStronglyTypedAction
	{
		#region Serializable properties

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the unique identifier of an action.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public string Id { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the action title to be displayed on user interface.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public string DisplayName { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets a value indicating whether the action is enabled and should be displayed to end users.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public bool Enabled { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the action description.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public string Description { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the action confirmation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public string Confirmation { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether custom confirmation is enabled.
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public bool CustomConfirmationEnabled { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the icon index.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public int IconIndex { get; set; }

		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the access control settings for a specific view.
		/// </summary>
		/// <remarks>
		/// If not specified, default access control is used.
		/// </remarks>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public AccessControlSettingsDto AccessControl { get; set; }

		/// <summary>
		/// Adaxes version: 6.2 or greater
		/// Gets or sets the settings of the operation reason view.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public OperationReasonViewSettingsCustomizationDto Reason { get; set; }

		/// <summary>
		/// Adaxes version: 7.0 or greater
		/// Gets or sets the settings of the operation result.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20161))]
		public OperationResultViewSettingsCustomizationDto Result { get; set; }

		#endregion

		#region Non-Serializable properties

		/// <summary>
		/// Not a data member; the legacy converter uses this value to pick the concrete action
		/// type, so every subclass must return a distinct, fixed value.
		/// </summary>
		[LegacyTypeDiscriminator]
		public abstract ActionType Type { get; }

		#endregion

		/// <summary>
		/// Copies only the shared base members, by reference, so AccessControl, Reason and Result
		/// end up shared between both instances. Members declared in subclasses are not copied.
		/// </summary>
		protected static void Copy(ActionDtoBase from, ActionDtoBase to)
		{
			// Both arguments are required; a null throws before any member is written.
			ExceptionHelper.ThrowIfNull(from, nameof(from));
			ExceptionHelper.ThrowIfNull(to, nameof(to));

			to.Id = from.Id;
			to.DisplayName = from.DisplayName;
			to.Enabled = from.Enabled;
			to.Description = from.Description;
			to.Confirmation = from.Confirmation;
			to.CustomConfirmationEnabled = from.CustomConfirmationEnabled;
			to.IconIndex = from.IconIndex;
			to.AccessControl = from.AccessControl;
			to.Reason = from.Reason;
			to.Result = from.Result;
		}
	}
}
