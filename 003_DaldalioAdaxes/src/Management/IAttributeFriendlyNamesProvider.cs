/*
 * Supplies attribute friendly names for a language string, plus a separate long USN-changed value.
 */
using Daldalio.Adaxes.Interop.Adsi.Management;
using Castle.Core;

namespace Daldalio.Adaxes.Management
{
	public interface IAttributeFriendlyNamesProvider
	{
		long GetUsnChanged();

		IAdmAttributeFriendlyNames[] GetFriendlyNames(string language);
	}
}
