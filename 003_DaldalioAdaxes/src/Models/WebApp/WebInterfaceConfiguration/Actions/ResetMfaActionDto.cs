using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that resets user MFA settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20203))]
	public class ResetMfaActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the parameters used for user MFA settings reset.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20203))]
		public ResetMfaSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON. The class is registered with SkipOnAdaxesVersions, so it is left
		/// out of the version-based known-type handling.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.MultifactorAuthentication;
	}
}
