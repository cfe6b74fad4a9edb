/*
 * Represents a failed Exchange Online PowerShell call as an exception carrying a message, an
 * optional error code and the remote exception's type name. Callers can test that type name
 * case-insensitively. CreateFrom first looks for a "RemoteException" PSObject in the source
 * exception's Data and otherwise parses the exception's message text.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	public class ExchangeOnlinePSException : Exception
	{
		public string ErrorCode { get; }
		public string RemoteExceptionTypeName { get; }

		public ExchangeOnlinePSException(string message, string errorCode, string remoteExceptionTypeName)
			: base(message)
		{
			this.ErrorCode = errorCode;
			this.RemoteExceptionTypeName = remoteExceptionTypeName;
		}

		public static ExchangeOnlinePSException CreateFrom(Exception e) {
			ExceptionHelper.ThrowIfNull(e, "e");

			// A PSObject stored under "RemoteException" takes priority. Its Message property
			// replaces the outer message when present, and the error code stays null on this path.
			if (e.Data.Contains("RemoteException")) {
				if (e.Data["RemoteException"] is PSObject remote) {
					string message = remote.Properties["Message"]?.Value as string ?? e.Message;
					string typeName = null;
					// TypeName is preferred over ClassName; if neither property exists, the type
					// name stays null.
					if (remote.Properties["TypeName"] is { } remoteTypeName) {
						typeName = remoteTypeName.Value as string;
					} else if (remote.Properties["ClassName"] is { } remoteClassName) {
						typeName = remoteClassName.Value as string;
					}
					return new ExchangeOnlinePSException(message, errorCode: null, typeName);
				}
			}

			// The message is split into at most three pieces on '|' and reversed, so the last
			// piece becomes the message. For example, "E1|SomeType|Text" yields message "Text",
			// type "SomeType" and code "E1". "a|b|c|d" yields message "c|d", type "b" and code
			// "a". Text without '|' becomes the message alone.
			var parts = e.Message.Split(new[] { '|' }, 3);
			Array.Reverse(parts);
			if (parts.Length == 0)
			{
				return new ExchangeOnlinePSException(e.Message, errorCode: null, remoteExceptionTypeName: null);
			}

			string parsedMessage = parts[0];
			string code = null;
			string typeName2 = null;
			if (parts.Length > 1)
			{
				typeName2 = parts[1];
			}
			if (parts.Length > 2)
			{
				code = parts[2];
			}

			return new ExchangeOnlinePSException(parsedMessage, code, typeName2);
		}

		public bool IsRemoteExceptionInstanceOf(string typeName)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(typeName, this.RemoteExceptionTypeName);
		}
	}
}
