/*
 * Serializable status of a group members update: whether it is running, when it last finished in
 * UTC, and whether Entra ID sync is needed, with setters limited to this assembly.
 */
using System;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class AdmUpdateGroupMembersStatus : Interop.Adsi.PersistentObjects.IAdmUpdateGroupMembersStatus
	{
		private bool updating;
		private DateTime lastUpdateDateUtc;
		private bool entraIdSyncRequired;

		public bool Updating
		{
			get { return updating; }
			internal set { updating = value; }
		}

		public DateTime LastUpdateDateUtc
		{
			get { return lastUpdateDateUtc; }
			internal set { lastUpdateDateUtc = value; }
		}

		public bool EntraIdSyncRequired
		{
			get { return entraIdSyncRequired; }
			internal set { entraIdSyncRequired = value; }
		}
	}
}
