/*
 * Holds the settings of an action that moves objects. The common and target-container settings
 * come from TargetObjectContainerActionDtoBase, and this class only sets the action kind to Move.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that moves objects.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class MoveObjectActionDto : TargetObjectContainerActionDtoBase
	{
		/// <summary>
		/// Hidden from JSON, because the value is the same for every instance of this class.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.Move;
	}
}
