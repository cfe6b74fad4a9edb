namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Managed domain info that can be pinged, so a caller learns that the remote object really
	/// serves this interface before it reads IsExchangeSupported.
	/// </summary>
	public interface IAdmManagedDomainInfo2 : IAdmManagedDomainInfo
	{
		void Ping();
	}
}
