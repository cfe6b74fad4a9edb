/*
 * Wraps a read-only list of domain controller names and returns the first one that answers. Names
 * are tried in list order, optionally with a port, by a liveness check and then a RootDSE read.
 * Every name tried is collected for the error message, and if none answers a DirectoryComException
 * is thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
	/// <summary>
	/// Represents the readonly collection of allowed DCs.
	/// </summary>
	public class AllowedDCCollection : ReadOnlyCollection<string>
	{
		/// <summary>
		/// Creates an instance with the specified list containing allowed DCs.
		/// </summary>
		public AllowedDCCollection(IList<string> list) : base(list)
		{
		}

		/// <summary>
		/// Returns the identifier of the first available DC.
		/// </summary>
		public NtdsDirectoryIdentifier GetFirstAvailableDC(int? portNumber)
		{
			// Gathers the identifiers of every DC tried, comma-separated, for the error message.
			var sb = new StringBuilder();

			using (var enumerator = this.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// With a null port the identifier is built from the name alone; otherwise the
					// given port is attached.
					var serverIdentifier = portNumber == null
						? new NtdsDirectoryIdentifier(enumerator.Current)
						: new NtdsDirectoryIdentifier(enumerator.Current, portNumber.Value);

					try
					{
						OnPremiseServerInfoFactory.EnsureServerIsAlive(serverIdentifier);

						_ = NtdsRootDse.GetRootDse(serverIdentifier);
						return serverIdentifier;
					}
					catch (COMException exc)
					{
						// Only these two Win32 codes mark the server as down. Other COM errors
						// just move on to the next DC, and non-COM exceptions propagate to the
						// caller.
						if (exc.ErrorCode == ComHresult.FromWin32(8250)
							|| exc.ErrorCode == ComHresult.FromWin32(8207))
						{
							OnPremiseServerInfoFactory.MarkServerAsDown(serverIdentifier);
						}
					}

					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(serverIdentifier);
				}
			}

			// Reached when the list is empty or every DC failed; with an empty list the message
			// names no servers.
			throw new DirectoryComException(
				String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorNoDCIsAvailableTemplate, sb),
				ComHresult.FromWin32(8207));
		}

	}
}
