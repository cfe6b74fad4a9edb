using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains settings to use when defining the list of directory objects to work with.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ObjectTypesCriteriaSettingsDto
	{
		/// <summary>
		/// Gets or sets a collection of object type criterion settings.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ObjectTypeCriteriaSettingsDto[] ObjectTypes { get; set; }

		/// <summary>
		/// Gets or sets an additional criterion that is applied to all object types.
		/// </summary>
		/// <remarks>
		/// Specified <see cref="CriteriaItemSettingsDto.ObjectClass"/> property is ignored.
		/// </remarks>
		[DataMember]
		public CriteriaItemSettingsDto CommonCriteria { get; set; } = new CriteriaItemSettingsDto();
	}
}
