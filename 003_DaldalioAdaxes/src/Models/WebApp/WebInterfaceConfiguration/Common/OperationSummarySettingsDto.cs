using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings of summary used in operations.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class OperationSummarySettingsDto : SummarySettingsDto
	{
		/// <summary>
		/// Gets or sets a list of object types to include to the summary.
		/// </summary>
		/// <remarks>
		/// If not set, all object types whose form views are included to the operation view will be shown on summary.
		/// </remarks>
		[DataMember(EmitDefaultValue = false)]
		public string[] ObjectTypes { get; set; }
	}
}
