/*
 * Parameter kinds, implicitly numbered from Check at 0 to PropertyName at 6.
 */
namespace Daldalio.Adaxes.Models.Parameters
{
	public enum ParameterType
	{
		Check = 0,
		Text,
		DateTime,
		List,
		CheckList,
		ADObject,
		PropertyName
	}
}
