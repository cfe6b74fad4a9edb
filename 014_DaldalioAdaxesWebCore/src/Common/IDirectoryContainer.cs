using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Directory object that can hold children.
	/// </summary>
	public interface IDirectoryContainer : IDirectoryObject
	{
		/// <summary>
		/// Creates a new object in the container.
		/// </summary>
		/// <exception cref="ArgumentNullException">objectName</exception>
		/// <exception cref="ArgumentException">objectName is empty</exception>
		IDirectoryObject CreateHere(string objectName, string objectType);

		/// <summary>
		/// Copies an object into the container.
		/// </summary>
		/// <param name="source">The object to copy.</param>
		/// <exception cref="ArgumentNullException">source</exception>
		/// <returns>New object description.</returns>
		IDirectoryObject CopyHere(IDirectoryObject source);

		/// <summary>
		/// Restores the deleted object from the Deleted Objects container into the current container.
		/// </summary>
		Task<OperationResult> RestoreHereAsync(DirectoryObjectKey objectToRestore, string newName);

		/// <summary>
		/// Moves an object into the container.
		/// </summary>
		/// <param name="movingObject">The object to move.</param>
		/// <exception cref="ArgumentNullException">movingObject</exception>
		Task<OperationResult> MoveHereAsync(IDirectoryObject movingObject);
	}
}
