/*
 * Classifies the object a log record refers to. Values are explicit, so reordering the members
 * keeps their numbers.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto
{
	public enum LogRecordObjectKind
	{
		DirectoryObject = 0,
		WellKnownPrincipal = 1,
		UnavailableObject = 2
	}
}
