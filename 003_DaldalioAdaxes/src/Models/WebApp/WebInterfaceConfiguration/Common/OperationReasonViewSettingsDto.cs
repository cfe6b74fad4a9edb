using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Represents settings of the operation reason view.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class OperationReasonViewSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether operation reason should be requested.
		/// </summary>
		[DataMember]
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the reason request view title.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the request view introduction text.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ConfigurableTextDto IntroText { get; set; }

		/// <summary>
		/// Gets or sets the label of the reason text field.
		/// </summary>
		[DataMember]
		[MaxLength(255)]
		public string ReasonLabel { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether specifying reason is required.
		/// </summary>
		[DataMember]
		public bool ReasonRequired { get; set; }
	}
}
