namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Managed domain info whose callers read AvailableExchangeOrganizationTypes; older domain
	/// info objects lack it.
	/// </summary>
	public interface IAdmManagedDomainInfo3 : IAdmManagedDomainInfo2
	{
	}
}
