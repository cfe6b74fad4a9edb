/*
 * Supplies attribute aliases and, through a separate call, a long USN-changed value.
 */
using Castle.Core;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
	public interface IAttributeAliasProvider
	{
		long GetUsnChanged();

		IAdmAttributeAlias[] GetAliases();
	}
}
