/*
 * Holds whether a cache item exists and when it was last written; ObjectsCache reports a missing
 * file with DateTime.MinValue as the time.
 */
using System;

namespace Daldalio.Adaxes.Utils
{
	internal class ObjectsCacheItemInfo
	{
		private readonly bool exists;
		private readonly DateTime lastModifiedTime;

		public ObjectsCacheItemInfo(bool exists, DateTime lastModifiedTime)
		{
			this.exists = exists;
			this.lastModifiedTime = lastModifiedTime;
		}

		public bool Exists
		{
			get { return exists; }
		}

		public DateTime LastModifiedTime
		{
			get { return lastModifiedTime; }
		}
	}
}
