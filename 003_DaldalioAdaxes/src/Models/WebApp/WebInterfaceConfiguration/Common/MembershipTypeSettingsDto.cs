using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Represents group membership type settings.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class MembershipTypeSettingsDto
	{
		/// <summary>
		/// Gets or sets a value indicating whether the field is visible.
		/// </summary>
		[DataMember]
		public bool Visible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the field is read-only.
		/// </summary>
		[DataMember]
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Gets or sets the membership type default value to use if it is empty.
		/// </summary>
		[DataMember]
		public ADM_GROUPMEMBERSHIPTYPE_ENUM DefaultValue { get; set; }
	}
}
