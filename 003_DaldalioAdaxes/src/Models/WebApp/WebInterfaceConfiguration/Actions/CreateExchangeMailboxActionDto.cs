using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for creating Exchange mailbox.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class CreateExchangeMailboxActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the parameters of the operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public CreateExchangeMailboxSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; the value is fixed per class, so it cannot disagree with the
		/// concrete type that was read.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.CreateExchangeMailbox;
	}
}
