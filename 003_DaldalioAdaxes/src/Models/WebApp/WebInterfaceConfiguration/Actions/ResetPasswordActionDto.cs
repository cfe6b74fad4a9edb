using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for resetting user passwords on end user request.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class ResetPasswordActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the parameters used for password reset.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public ResetPasswordSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Gets or sets the customization of the message to be printed in event log.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public CustomMessageCustomizationDto CustomMessageCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; both customizations are omitted when null, so a missing value
		/// reads back as null.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.ResetPassword;
	}
}
