/*
 * Request model naming a directory object to restore, a new name, and whether to check that the
 * recycle bin is enabled. All values are stored as given, with no null checks.
 */
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class RestoreHereModel
	{
		private DirectoryObjectKey objectToRestore;
		private string newName;
		private bool checkRecycleBinEnabled;

		public RestoreHereModel( DirectoryObjectKey objectToRestore, string newName, bool checkRecycleBinEnabled )
		{
			this.objectToRestore = objectToRestore;
			this.newName = newName;
			this.checkRecycleBinEnabled = checkRecycleBinEnabled;
		}

		public DirectoryObjectKey ObjectToRestore { get { return objectToRestore; } }
		public string NewName { get { return newName; } }
		public bool CheckRecycleBinEnabled { get { return checkRecycleBinEnabled; } }
	}
}
