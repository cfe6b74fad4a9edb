using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Settings used for user images.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class UserImagesSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether custom property is enabled.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool? CustomPropertyEnabled { get; set; }

		/// <summary>
		/// Gets or sets the custom property name.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string CustomProperty { get; set; }
	}
}
