/*
 * Holds, unchecked and read-only, where a deleted object last lived: its last parent, its last
 * relative name, and whether it is a configuration object.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DeletedObjectInfo
	{
		private string	lastKnownParent;
		private string	lastKnownRdn;
		private bool	isConfigObject;

		public DeletedObjectInfo(string lastKnownParent, string lastKnownRdn, bool isConfigObject)
		{
			this.lastKnownParent	= lastKnownParent;
			this.lastKnownRdn		= lastKnownRdn;
			this.isConfigObject		= isConfigObject;
		}

		public string LastKnownParent
		{
			get
			{
				return this.lastKnownParent;
			}
		}
		public string LastKnownRdn
		{
			get
			{
				return this.lastKnownRdn;
			}
		}
		public bool IsConfigObject
		{
			get
			{
				return this.isConfigObject;
			}
		}
	}
}
