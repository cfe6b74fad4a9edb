using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that removes ab object from a group.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20262))]
	public class RemoveGroupMemberActionDto : TargetObjectGroupActionDtoBase
	{
		/// <summary>
		/// Left out of the JSON. This type was added in Adaxes20262, the same version at which the
		/// legacy converter stops being registered.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.RemoveGroupMember;
	}
}
