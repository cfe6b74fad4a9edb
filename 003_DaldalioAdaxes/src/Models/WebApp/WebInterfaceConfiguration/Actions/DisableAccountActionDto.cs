/*
 * Holds the settings of an action that disables an account. It adds no data of its own: every
 * setting comes from TargetObjectActionDtoBase and ActionDtoBase, and the class only fixes the
 * action kind.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that disables an account.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class DisableAccountActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Type stays out of the JSON properties because the concrete class already fixes it.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.DisableAccount;
	}
}
