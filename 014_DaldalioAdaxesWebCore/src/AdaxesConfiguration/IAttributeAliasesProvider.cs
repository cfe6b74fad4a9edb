/*
 * Supplies attribute aliases as a list.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public interface IAttributeAliasesProvider
	{
		IList<AttributeAlias> GetAliasesAttributes();
	}
}
