/*
 * An exception whose Message adds the string values of its Data dictionary to the base message,
 * one per line under a header.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory
{
	[Serializable]
	public class LdapConnectionPoolFullException : Exception
	{
		public LdapConnectionPoolFullException()
		{
		}

		public LdapConnectionPoolFullException(string message) : base(message)
		{
		}

		public LdapConnectionPoolFullException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected LdapConnectionPoolFullException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Gets the description of the exception.
		/// </summary>
		/// <value>The description of the exception.</value>
		public override string Message
		{
			// The dump is rebuilt on every read of Message, so entries added to Data after
			// construction still appear.
			get { return base.Message+DumpPool(); }
		}

		/// <summary>
		/// Dumps pool information.
		/// </summary>
		/// <returns>Information about active connections in the pool.</returns>
		private string DumpPool()
		{
			StringBuilder builder = new StringBuilder();
			IDictionary connectionsData = Data;
			// With an empty Data dictionary the message is unchanged. Once there is any entry the
			// header is written, even if every value is then skipped.
			if (connectionsData.Count > 0)
			{
				builder.Append(Environment.NewLine);
				builder.Append(Strings.LdapConnectionPoolFullExceptionDumpHeader);
				builder.Append(Environment.NewLine);
				foreach (object connectionData in connectionsData.Values)
				{
					// Values that are not strings, or that are empty, are skipped; keys are never
					// printed.
					string data = connectionData as string;
					if (string.IsNullOrEmpty(data))
						continue;
					builder.Append(data);
					builder.Append(Environment.NewLine);
				}
			}
			return builder.ToString();
		}

	}
}
