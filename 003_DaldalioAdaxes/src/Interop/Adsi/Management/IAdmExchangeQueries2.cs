namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	/// <summary>
	/// Newer form of the Exchange queries; the web interface's AdaxesService casts the service's
	/// Exchange queries to it.
	/// </summary>
	public interface IAdmExchangeQueries2 : IAdmExchangeQueries
	{
		/// <summary>
		/// Does nothing; a successful call proves that the service supports these queries.
		/// </summary>
		void PingIAdmExchangeQueries2();
	}
}
