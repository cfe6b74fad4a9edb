using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that adds an object to a group.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class AddGroupMemberActionDto : TargetObjectGroupActionDtoBase
	{
		/// <summary>
		/// Derived from the class itself, so it is left out of the JSON members; the converter
		/// supplies the type discriminator.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.AddGroupMember;
	}
}
