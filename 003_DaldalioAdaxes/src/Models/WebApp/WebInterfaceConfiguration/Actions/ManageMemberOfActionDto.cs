namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Named among the known types of <see cref="ActionDtoBase"/>. <see cref="ActionType"/> has no
	/// value for it, so no action is made of this type: it is abstract and holds nothing.
	/// </summary>
	public abstract class ManageMemberOfActionDto : TargetObjectActionDtoBase
	{
	}
}
