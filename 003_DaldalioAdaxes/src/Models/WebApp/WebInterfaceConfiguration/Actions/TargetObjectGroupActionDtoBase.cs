using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents common settings for an group membership management actions.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public abstract partial class TargetObjectGroupActionDtoBase : TargetObjectActionDtoBase
	{
	}
}
