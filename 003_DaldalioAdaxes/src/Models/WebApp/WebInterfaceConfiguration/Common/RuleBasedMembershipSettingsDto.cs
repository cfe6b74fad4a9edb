using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settins used by Rule-Based Membership group membership management.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class RuleBasedMembershipSettingsDto
	{
		/// <summary>
		/// Gets or sets the value indicating whether last membership update time should be diplayed.
		/// </summary>
		[DataMember]
		public bool DisplayLastUpdateTime { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether manual membership update should be allowed.
		/// </summary>
		[DataMember]
		public bool AllowManualUpdate { get; set; }
	}
}
