using System;
using System.Globalization;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// An exception that is thrown when is occured error about database belongs more than one replication group.
	/// </summary>
	[Serializable]
	public class AmbiguousReplicationGroupException : System.Runtime.InteropServices.COMException
	{
		/// <summary>
		/// Only internal code can construct this exception; the message names the database that
		/// belongs to more than one replication group.
		/// </summary>
		internal AmbiguousReplicationGroupException(string database) : base(BuildMessage(database))
		{
			// Set after the base constructor, so it replaces the HResult the base assigned.
			HResult = unchecked((int)0x80004005);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AmbiguousReplicationGroupException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		/// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is null.</exception>
		/// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Runtime.InteropServices.ExternalException.HResult"/> is zero (0). </exception>
		protected AmbiguousReplicationGroupException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		private static string BuildMessage(string database)
		{
			return string.Format(CultureInfo.CurrentCulture, Strings.ErrorDBBelongManyReplicationGroupsTemplate, database);
		}
	}
}
