/*
 * Base restriction: IsAllowed tells whether the configuration enables the operation at all.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorOperation
	{
		bool IsAllowed { get; }
	}
}
