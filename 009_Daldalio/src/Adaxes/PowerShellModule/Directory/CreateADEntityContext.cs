/*
 * Bundles the requested property names and an AdsConnection into one object. Both references are
 * fixed at construction, but the collection itself can still change.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class CreateADEntityContext
	{
		private readonly ICollection<string> requestedProperties;
		private readonly AdsConnection connection;

		public CreateADEntityContext(ICollection<string> requestedProperties, AdsConnection connection)
		{
			this.requestedProperties = requestedProperties;
			this.connection = connection;
		}

		public ICollection<string> RequestedProperties
		{
			get { return requestedProperties; }
		}

		public AdsConnection Connection
		{
			get { return connection; }
		}
	}
}
