using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Represents customizable column sets.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
	public class ComponentColumnsDto
	{
		/// <summary>
		/// View component column settings are associated with
		/// </summary>
		[DataMember]
		public GridViewComponent Component { get; set; }

		/// <summary>
		/// Column settings
		/// </summary>
		[DataMember]
		public Models.Common.ColumnsDto Columns { get; set; }
	}
}
