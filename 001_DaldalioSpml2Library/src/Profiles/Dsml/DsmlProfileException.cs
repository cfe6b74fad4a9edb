/*
 * Exception type for errors specific to the DSML profile, such as an unknown filter element name.
 * It inherits everything from Spml2Exception, and its protected constructor taking
 * SerializationInfo lets the runtime rebuild it after binary serialization.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Runtime.Serialization;
	using System.Diagnostics.Contracts;

	[Serializable]
	public class DsmlProfileException : Spml2Exception
	{
		#region Construction and serialization

		public DsmlProfileException() { }

		public DsmlProfileException(string message) : base(message) { }

		public DsmlProfileException(string message, Exception innerException) : base(message, innerException) { }

		protected DsmlProfileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion
	}
}
