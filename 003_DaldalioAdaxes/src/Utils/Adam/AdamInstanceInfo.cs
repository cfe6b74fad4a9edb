/*
 * Describes a directory instance reached at a host and port and, only when that host turns out to
 * be the current computer, fills in its service name, data directory, instance name and binary
 * directory from the Windows services registry. The constructor first compares the host with the
 * computer's fully qualified DNS name, then with the DNS host entry's name and aliases, all
 * case-insensitively. A local match triggers ReadAdamRegistryInformation, which finds the "ADAM_"
 * service whose "Port LDAP" parameter equals the port. For a remote host those four properties
 * stay null.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;
using System.Net;

using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils.Adam
{
	public class AdamInstanceInfo
	{
		private readonly string host;
		private readonly int port;
		/// <summary>
		/// Decided once in the constructor; when false the registry-derived fields below are never
		/// assigned.
		/// </summary>
		private readonly bool isOnCurrentComputer;

		/// <summary>
		/// Assigned only by ReadAdamRegistryInformation, so they stay null for a remote instance.
		/// </summary>
		private string binDirectory;
		private string dataDirectory;
		private string instanceName;
		private string serviceName;

		/// <summary>
		/// The host must be non-null and non-empty; the port is not checked. For a local host the
		/// constructor also reads the registry and can throw AdamInstanceException.
		/// </summary>
		public AdamInstanceInfo( string host, int port )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( host, "host" );

			this.host = host;
			this.port = port;

			// Determine if this ADAM instance resides on
			// the current computer

			string fqdn = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
			// Exact name check first, so a DNS lookup is needed only when it fails.
			isOnCurrentComputer = StringComparer.OrdinalIgnoreCase.Equals( fqdn, this.host );
			if ( !isOnCurrentComputer )
			{
				// Gets the DNS host entry for current computer
				IPHostEntry hostEntry = Dns.GetHostEntry( fqdn );

				// Checks if the specified host is an alias of current computer
				if ( StringComparer.OrdinalIgnoreCase.Equals( hostEntry.HostName, this.host ) )
					isOnCurrentComputer = true;
				else
				{
					foreach ( string alias in hostEntry.Aliases )
						if ( StringComparer.OrdinalIgnoreCase.Equals( alias, this.host ) )
						{
							isOnCurrentComputer = true;
							break;
						}
				}
			}

			// Remote instances need no registry data.
			if ( !isOnCurrentComputer )
				return;

			// Determine the service name and planned data directory
			ReadAdamRegistryInformation();
		}

		public string Host { get { return host; } }
		public int Port { get { return port; } }
		public bool IsOnCurrentComputer { get { return isOnCurrentComputer; } }

		public string BinDirectory { get { return binDirectory; } }
		public string DataDirectory { get { return dataDirectory; } }
		public string InstanceName { get { return instanceName; } }
		public string ServiceName { get { return serviceName; } }

		/// <summary>
		/// For example, host "srv1" and port 389 give "srv1:389".
		/// </summary>
		public string Server { get { return Host + ":" + Port; } }

		private void ReadAdamRegistryInformation()
		{
			Microsoft.Win32.RegistryKey adamServicesRegKey =
				Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
					@"SYSTEM\CurrentControlSet\Services"
				);

			// Loop through the service keys and find the one that corresponds
			// to our ADAM instance
			using ( adamServicesRegKey )
			{
				foreach ( string subKeyName in adamServicesRegKey.GetSubKeyNames() )
				{
					// The prefix test is ordinal and case-sensitive.
					if ( subKeyName.StartsWith( "ADAM_", StringComparison.Ordinal ) )
					{
						// Get the service key
						Microsoft.Win32.RegistryKey serviceSubKey = adamServicesRegKey.OpenSubKey( subKeyName );

						// First, check the port
						using ( serviceSubKey )
						{
							Microsoft.Win32.RegistryKey paramsKey = serviceSubKey.OpenSubKey( "Parameters" );
							// Services without a Parameters key are skipped rather than treated as
							// errors.
							if ( paramsKey == null )
								continue;

							using ( paramsKey )
							{
								object port = paramsKey.GetValue( "Port LDAP" );
								if ( port == null )
									continue;

								// The first "ADAM_" service, in enumeration order, whose LDAP port
								// equals ours is taken as the match.
								if ( (int)port != this.port )
									// Not the same port
									continue;

								// We found what we were looking for
								this.serviceName = subKeyName;

								// Once the port matches, all three values are required; a missing
								// one throws instead of moving on to the next service.
								object dataDir = paramsKey.GetValue( "DSA Working Directory" );
								if ( dataDir == null )
									throw new AdamInstanceException( Strings.ErrorReadAdamInstanceInfo );
								this.dataDirectory = (string)dataDir;

								object instName = paramsKey.GetValue( "Long instance name" );
								if ( instName == null )
									throw new AdamInstanceException( Strings.ErrorReadAdamInstanceInfo );
								this.instanceName = (string)instName;

								object binPath = paramsKey.GetValue( "CommonBinPath" );
								if ( binPath == null )
									throw new AdamInstanceException( Strings.ErrorReadAdamInstanceInfo );
								this.binDirectory = (string)binPath;

								return;
							}
						}
					}
				}
			}

			// Reached only when no "ADAM_" service has a matching port.
			throw new AdamInstanceException( Strings.ErrorReadAdamInstanceInfo );
		}
	}
}
