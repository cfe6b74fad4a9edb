using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that moves Exchange mailboxes.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
	public class MoveExchangeMailboxActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the parameters of the Exchange mailbox move operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public MoveExchangeMailboxSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; ParametersCustomization is omitted when null, so a missing value
		/// reads back as null.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.MoveExchangeMailbox;
	}
}
