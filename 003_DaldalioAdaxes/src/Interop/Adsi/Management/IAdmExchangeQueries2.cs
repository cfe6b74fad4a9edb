namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	/// <summary>
	/// Newer form of the Exchange queries; the web interface's AdaxesService casts the service's
	/// Exchange queries to it. Its callers use only the members of <see cref="IAdmExchangeQueries"/>.
	/// </summary>
	public interface IAdmExchangeQueries2 : IAdmExchangeQueries
	{
	}
}
