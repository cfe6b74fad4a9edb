using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Opens directory objects by key or well-known alias, through local data or the backend.
	/// </summary>
	public interface IDirectoryObjectProvider
	{
		IDirectoryObject GetObject(DirectoryObjectKey key);
		/// <summary>
		/// The domain form opens the object in the named domain.
		/// </summary>
		IDirectoryObject GetObject(DirectoryObjectKey key, string domain);

		T GetObject<T>(DirectoryObjectKey key) where T : IDirectoryObject;
		T GetObject<T>(DirectoryObjectKey key, string domain) where T : IDirectoryObject;

		Task<IDirectoryObject> GetObjectAsync(DirectoryObjectKey key);
		Task<T> GetObjectAsync<T>(DirectoryObjectKey key) where T : IDirectoryObject;

		/// <summary>
		/// Gets an object via local data provider (if the key corresponds to an object
		/// which is not delegated to the backend). Throws an exception if the object
		/// is delegated to the backend.
		/// </summary>
		/// <exception cref="ApplicationException">Onject is delegated to the backend</exception>
		IDirectoryObject GetObjectFast(DirectoryObjectKey key);

		IDirectoryObject GetWellKnownObject(WellKnownDirectoryObject alias);
		T GetWellKnownObject<T>(WellKnownDirectoryObject alias) where T : IDirectoryObject;

		Task<IDirectoryObject> GetWellKnownObjectAsync(WellKnownDirectoryObject alias);
		Task<T> GetWellKnownObjectAsync<T>(WellKnownDirectoryObject alias) where T : IDirectoryObject;

		/// <summary>
		/// Gets a well-known object via local data provider (if the alias corresponds to an object
		/// which is not delegated to the backend). Throws an exception if the object
		/// is delegated to the backend.
		/// </summary>
		/// <exception cref="ApplicationException">Onject is delegated to the backend</exception>
		IDirectoryObject GetWellKnownObjectFast(WellKnownDirectoryObject alias);

		/// <summary>
		/// The backend forms always go through the backend, even for objects local data could
		/// serve.
		/// </summary>
		IDirectoryObject GetBackendObject(DirectoryObjectKey key);
		T GetBackendObject<T>(DirectoryObjectKey key) where T : IDirectoryObject;
		Task<IDirectoryObject> GetBackendObjectAsync(DirectoryObjectKey key);
		Task<T> GetBackendObjectAsync<T>(DirectoryObjectKey key) where T : IDirectoryObject;

		/// <summary>
		/// Returns only the DN of the well-known object, without opening it.
		/// </summary>
		string GetWellKnownObjectDN(WellKnownDirectoryObject alias);
	}
}
