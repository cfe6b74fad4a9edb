using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains settings to use when defining the list of objects of specific type to work with.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ObjectTypeCriteriaSettingsDto
	{
		/// <summary>
		/// Gets or sets the object type to configure criterion for.
		/// </summary>
		[DataMember]
		public string Type { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object of the specified <see cref="Type"/>s should be processed by operation.
		/// </summary>
		[DataMember]
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// Gets or sets the criterion to apply to objects of the specified <see cref="Type"/>.
		/// </summary>
		[DataMember]
		public CriteriaItemSettingsDto Criteria { get; set; } = new CriteriaItemSettingsDto();
	}
}
