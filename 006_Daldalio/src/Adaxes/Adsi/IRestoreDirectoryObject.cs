/*
 * Declares restoring an object into a new parent with a new RDN, and a completion notification
 * taking restore arguments.
 */
using System.DirectoryServices;

namespace Daldalio.Adaxes.Adsi
{
	internal interface IRestoreDirectoryObject
	{
		void RestoreInto(IAdmObject newLocation, string newRdn);
		void NotifyRestoreComplete(RestoreObjectArgs args);
	}
}
