using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Contains settings for filtering the objects of a specific type in browsing mode.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class BrowsingObjectTypeSettingsDto
	{
		/// <summary>
		/// Gets or sets the object type to use these settings for.
		/// </summary>
		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets a value indicating,
		/// whether object type is a container in a browsing tree.
		/// </summary>
		[DataMember]
		public bool IsContainer { get; set; }

		/// <summary>
		/// Gets or sets an object type icon's index.
		/// </summary>
		[DataMember]
		public int IconIndex { get; set; }

		/// <summary>
		/// Gets or sets the criteria to use to narrow filtering.
		/// </summary>
		/// <remarks>
		/// Specified <see cref="CriteriaItemSettingsDto.ObjectClass"/> is ignored.
		/// </remarks>
		[DataMember]
		public CriteriaItemSettingsDto Criteria { get; set; } = new CriteriaItemSettingsDto();
	}
}
