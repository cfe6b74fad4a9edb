using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that executed a custom command instantly.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
	public class CustomCommandActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the custom command to run in the instant action.
		/// </summary>
		[DataMember]
		public Guid CustomCommandId { get; set; }

		/// <summary>
		/// DafaultValue property reserved for internal use
		/// </summary>
		[DataMember(Name = "$$customCommandInfo", EmitDefaultValue = false)]
		[JsonPropertyName("$$customCommandInfo")]
		public CustomCommandDto CustomCommandInfo { get; set; }

		/// <summary>
		/// Gets or sets the customization of the settings.
		/// </summary>
		[DataMember]
		public CustomCommandSettingsOverrideCustomizationDto SettingsCustomization { get; set; } = new CustomCommandSettingsOverrideCustomizationDto();

		/// <summary>
		/// Left out of the JSON. SettingsCustomization starts non-null, so a payload that omits it
		/// still leaves a usable, default customization.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.CustomCommand;
	}
}
