using System.Runtime.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Contains settings of a schema class
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class ObjectTypeConfigurationDto
	{
		/// <summary>
		/// Gets or sets the name of Active Directory schema class
		/// </summary>
		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets the view settings to use to display this schema class members or child objects
		/// </summary>
		[DataMember]
		public DirectoryObjectViewDto ObjectView { get; set; }

		/// <summary>
		/// Gets or sets the form settings to use to create the object of this schema class
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public DirectoryObjectViewDto CreateForm { get; set; }

		/// <summary>
		/// Gets or sets the form settings to use modify the object of this schema class
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public DirectoryObjectViewDto ModifyForm { get; set; }

		/// <summary>
		/// Gets or sets the form settings to use to rename the object of this schema class
		/// </summary>
		[DataMember]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20153))]
		public DirectoryObjectViewDto RenameForm { get; set; }
	}
}
