/*
 * Redirection condition kinds, implicitly numbered from Unknown at 0 to Location at 5.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions
{
	public enum RedirectionConditionType // WI_REDIRECTIONCONDITIONTYPE_ENUM
	{
		Unknown = 0,
		GroupMember,
		BusinessUnitMember,
		PropertyRelationValue,
		SpecificUser,
		Location,
	}
}
