using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that modifies Exchange properties.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
	public class ModifyExchangePropertiesActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the recipient type the modify operation should be performed for.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public ExchangePropertiesRecipientType RecipientType { get; set; }

		/// <summary>
		/// Gets or sets parameters of the Exchange properties management operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public ExchangePropertiesSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Gets or sets parameters of the Exchange properties management operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[Obsolete("Use ParametersCustomization.")]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153), UntilVersion = nameof(AdaxesVersions.Adaxes20162))]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public ExchangePropertiesSettingsDto Parameters { get; set; }

		/// <summary>
		/// Left out of the JSON; Parameters is obsolete and is skipped when null, so new
		/// configurations write only ParametersCustomization.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.EditExchangeProperties;
	}
}
