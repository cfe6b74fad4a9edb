using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Collections of all available Adaxes services.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "B613111A-BA03-4CAD-940C-16DFC58A4066" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServices : IEnumerable
	{
		/// <summary>
		/// Gets domain name to which collection corresponds to.
		/// </summary>
		string DomainName { get; }

		/// <summary>
		/// Gets the number of services in the collection.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Gets the service object by index.
		/// </summary>
		/// <param name="index">Index of the service in the collection (starting with '1').</param>
		/// <returns>Service object.</returns>
		IAdmService GetObject(int index);

		/// <summary>
		/// Sorts the services in collection by quality.
		/// </summary>
		void SortByQuality();
	}
}
