using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Represents quick select filter settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class QuickSelectFilterSettingsDto
	{
		/// <summary>
		/// Gets or sets the list of select items.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public QuickSelectFilterItemDto[] SelectItems { get; set; }

		/// <summary>
		/// Gets or sets the list of filter items.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public QuickSelectFilterItemDto[] FilterItems { get; set; }
	}
}
