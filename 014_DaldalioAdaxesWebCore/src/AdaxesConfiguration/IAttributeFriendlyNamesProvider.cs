/*
 * Returns attribute friendly names for a language, along with a long GetUsnChanged value.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public interface IAttributeFriendlyNamesProvider
	{
		long GetUsnChanged();

		AttributeFriendlyNames[] GetAttributeFriendlyNames(string language);
	}
}
