/*
 * Holds the settings of an action that enables an account. All of its data comes from
 * TargetObjectActionDtoBase and ActionDtoBase; this class only pins the action kind.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that enables an account.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class EnableAccountActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Kept out of the JSON properties, since each class returns one fixed value.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.EnableAccount;
	}
}
