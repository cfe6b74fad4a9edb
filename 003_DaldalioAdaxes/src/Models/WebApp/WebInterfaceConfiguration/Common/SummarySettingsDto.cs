using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains settings for the summary.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class SummarySettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether summary should be shown to the user.
		/// </summary>
		[DataMember]
		public bool Enabled { get; set; }
	}
}
