/*
 * Create restriction that can also be checked per object type name.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorCreateOperation : IConfigurationRestrictorOperation
	{
		bool IsAllowedFor(string objectType);
	}
}
