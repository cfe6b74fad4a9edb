using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for deleting objects on end user request.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class DeleteObjectActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Left out of the JSON; this class adds nothing beyond the target-object settings, so the
		/// discriminator alone tells it apart.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.Delete;
	}
}
