/*
 * Carries a members filter as a set of independent boolean flags, one per object or mailbox kind,
 * plus a criteria string. Each field is serialized as a data member.
 */
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Settings used by manage group member members filter action.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class MembersFilterSettingsDto
	{
		[DataMember]
		public bool TypeEnabled { get; set; }

		[DataMember]
		public bool TypeUser { get; set; }

		[DataMember]
		public bool TypeEnabledUser { get; set; }

		[DataMember]
		public bool TypeDisabledUser { get; set; }

		[DataMember]
		public bool TypeGroup { get; set; }

		[DataMember]
		public bool TypeContact { get; set; }

		[DataMember]
		public bool TypeComputer { get; set; }

		[DataMember]
		public bool TypeMailbox { get; set; }

		[DataMember]
		public bool TypeMailboxLinked { get; set; }

		[DataMember]
		public bool TypeMailboxRoom { get; set; }

		[DataMember]
		public bool TypeMailboxEquipment { get; set; }

		/// <summary>
		/// CriteriaEnabled switches the filter on the Criteria string below; unlike other settings,
		/// Criteria is a plain string rather than a criteria object.
		/// </summary>
		[DataMember]
		public bool CriteriaEnabled { get; set; }

		[DataMember]
		public string Criteria { get; set; }
	}
}
