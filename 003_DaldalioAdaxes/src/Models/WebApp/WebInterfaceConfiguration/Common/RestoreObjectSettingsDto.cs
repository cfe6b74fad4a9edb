using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains settings for restoring deleted object.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class RestoreObjectSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether to always restore names regardless selected restore options.
		/// </summary>
		[DataMember]
		public bool AlwaysUseOriginalName { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to always restore location regardless selected options.
		/// </summary>
		[DataMember]
		public bool AlwaysRestoreToLastKnownLocation { get; set; }

		/// <summary>
		/// Gets or sets settings for helping the user choose a new location to restore the object to.
		/// </summary>
		[DataMember]
		public LocationSelectionDto LocationSelection { get; set; }
	}
}
