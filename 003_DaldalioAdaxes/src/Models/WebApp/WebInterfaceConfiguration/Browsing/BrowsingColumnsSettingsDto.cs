using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Defines the set of columns that are displayed in multiple object type views.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class BrowsingColumnsSettingsDto
	{
		/// <summary>
		/// Gets or sets a collection of columns that can be changed by user.
		/// </summary>
		[DataMember]
		public string[] AvailableColumns { get; set; }

		/// <summary>
		/// Gets or sets as collection of column sets associated to view components
		/// </summary>
		[DataMember]
		public ComponentColumnsDto[] ComponentColumns { get; set; }

		/// <summary>
		/// PropertyName reserved for internal use
		/// </summary>
		[DataMember(Name = "$$tagHash", EmitDefaultValue = false)]
		[JsonPropertyName("$$tagHash")]
		public int TagHash { get; set; }
	}
}
