using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Represents settings of the operation result.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class OperationResultViewSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether custom result messages should be displayed.
		/// </summary>
		[DataMember]
		public bool Custom { get; set; }

		/// <summary>
		/// Gets or sets a successful operation completion text.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ConfigurableTextDto SuccessText { get; set; }

		/// <summary>
		/// Gets or sets an operation completion text displayed in a case when an operation is initiated and requires approval.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ConfigurableTextDto ApprovalRequiredText { get; set; }
	}
}
