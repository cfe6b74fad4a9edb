/*
 * Holds the fixed settings passed through criteria parsing: a ForTombstone flag, the flag that
 * lets ParseLdapFilterValue keep values containing a reference delimiter as strings, and the
 * service context whose Schema supplies attribute syntaxes.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing
{
	public class CriteriaParsingContext
	{
		readonly bool forTombstone;

		readonly bool valueReferencesAllowed;

		readonly IAdmServiceContext context;

		public CriteriaParsingContext(bool forTombstone, bool valueReferencesAllowed, IAdmServiceContext context)
		{
			this.forTombstone = forTombstone;
			this.valueReferencesAllowed = valueReferencesAllowed;
			this.context = context;
		}

		public bool ForTombstone
		{
			get
			{
				return forTombstone;
			}
		}

		public bool ValueReferencesAllowed
		{
			get
			{
				return valueReferencesAllowed;
			}
		}

		public IAdmServiceContext Context
		{
			get
			{
				return context;
			}
		}
	}
}
