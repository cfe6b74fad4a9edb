using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Represents group update schedule settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class UpdateScheduleSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether the field is visible.
		/// </summary>
		[DataMember]
		public bool Visible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the field is read-only.
		/// </summary>
		[DataMember]
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Gets or sets the object default value to use if it is empty.
		/// </summary>
		[DataMember]
		public RecurrencePatternDto DefaultValue { get; set; }
	}
}
