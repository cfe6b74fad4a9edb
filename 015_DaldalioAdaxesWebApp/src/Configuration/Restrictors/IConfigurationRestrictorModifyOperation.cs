/*
 * Modify restriction checkable per object type and property, plus an O365 properties switch.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorModifyOperation : IConfigurationRestrictorOperation
	{
		bool IsPropertyModificationAllowed(string objectType, string propertyName);

		bool IsO365PropertiesModificationAllowed();
	}
}
