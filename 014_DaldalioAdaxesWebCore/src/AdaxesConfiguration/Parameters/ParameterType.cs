/*
 * Kinds of parameter; each concrete ParameterInfo subclass must report one through Type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public enum ParameterType
	{
		Check,
		Text,
		DateTime,
		List,
		CheckList,
		ADObject,
		PropertyName,
		LDAPFilter
	}
}
