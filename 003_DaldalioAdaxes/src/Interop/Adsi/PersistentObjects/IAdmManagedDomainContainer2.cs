/*
 * Extends the managed domain container with a lookup that returns an on-premise initial domain
 * name for a server name.
 */
namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	public interface IAdmManagedDomainContainer2 : IAdmManagedDomainContainer
	{
		#region Methods

		string GetOnPremiseInitialDomainName (string serverNameArg);

		#endregion
	}
}
