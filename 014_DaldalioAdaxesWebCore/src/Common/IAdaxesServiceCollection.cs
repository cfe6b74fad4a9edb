using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Read-only list of services; the methods below act on that list.
	/// </summary>
	public interface IAdaxesServiceCollection : System.Collections.Generic.IReadOnlyList<IAdaxesService>
	{
		/// <summary>
		/// Checks that all services share one configuration set; returns a collection so it can be
		/// chained.
		/// </summary>
		IAdaxesServiceCollection EnsureAllFromSameConfigurationSet();

		/// <summary>
		/// Sorts the services in the collection so that services with better quality go before. If two services have equal quality, they are sorted by service name.
		/// </summary>
		void SortByQuality();

		/// <summary>
		/// Gets the first available service with <see cref="IAdaxesService.Version"/> equal or higher than the specified version. Returns NULL if
		/// no such service exists.
		/// </summary>
		IAdaxesService GetFirstAvailable(Version minVersion);
	}
}
