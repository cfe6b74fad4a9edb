/*
 * Holds the three lists that ScopeCache fills when arranging DNs, one each for cached in-scope,
 * cached not-in-scope and uncached DNs, each kept in input order.
 */
namespace Daldalio.Adaxes.Adsi
{
	internal class ScopeCacheArrangedObjectDNs
	{
		private readonly LinkedList<string> _inScopeObjectDNs = new LinkedList<string>();
		public LinkedList<string> InScopeObjectDNs => _inScopeObjectDNs; 


		private readonly LinkedList<string> _notInScopeObjectDNs = new LinkedList<string>();
		public LinkedList<string> NotInScopeObjectDNs => _notInScopeObjectDNs; 


		private readonly LinkedList<string> _unknownObjectDNs = new LinkedList<string>();
		public LinkedList<string> UnknownObjectDNs => _unknownObjectDNs; 

	}
}
