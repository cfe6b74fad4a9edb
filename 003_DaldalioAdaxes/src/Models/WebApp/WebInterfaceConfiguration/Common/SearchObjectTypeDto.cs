using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains Search object type settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class SearchObjectTypeDto
	{
		/// <summary>
		/// Gets or sets the list of object stypes to search.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public string[] ObjectTypes { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object type is visible.
		/// </summary>
		[DataMember]
		public bool Visible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object type is checked.
		/// </summary>
		[DataMember]
		public bool Default { get; set; }
	}
}
