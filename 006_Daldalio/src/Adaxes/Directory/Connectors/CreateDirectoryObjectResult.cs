/*
 * Holds the path and GUID of a newly created directory object as a read-only pair set once by the
 * constructor.
 */
using System;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors
{
	internal class CreateDirectoryObjectResult
	{
		private readonly AdsPath path;
		private readonly Guid objectGuid;


		public CreateDirectoryObjectResult(AdsPath path, Guid objectGuid)
		{
			this.path = path;
			this.objectGuid = objectGuid;
		}


		public AdsPath Path
		{
			get { return this.path; }
		}

		public Guid ObjectGuid
		{
			get { return this.objectGuid; }
		}
	}
}
