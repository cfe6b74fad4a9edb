using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings used for Must change password at next logon option in Reset Password view.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class MustChangePasswordOptionsDto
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
		/// Gets or sets the default value for Must change password at next logon option.
		/// </summary>
		[DataMember]
		public bool DefaultValue { get; set; }
	}
}
