using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Contains settings for object filtering in browsing mode.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class BrowsingFilterSettingsDto
	{
		/// <summary>
		/// Gets or sets object type specifics settings.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public BrowsingObjectTypeSettingsDto[] ObjectTypes { get; set; }

		/// <summary>
		/// Gets or sets the common criteria to use to filter objects displayed by Browsing.
		/// </summary>
		/// <remarks>
		/// Specified <see cref="CriteriaItemSettingsDto.ObjectClass"/> is ignored.
		/// </remarks>
		[DataMember]
		public CriteriaItemSettingsDto CommonCriteria { get; set; } = new CriteriaItemSettingsDto();
	}
}
