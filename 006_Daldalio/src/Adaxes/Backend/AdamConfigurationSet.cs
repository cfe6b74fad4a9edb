using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Represents an ADAM configuration set.
	/// </summary>
	internal class AdamConfigurationSet
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="server">The computer name.</param>
		public AdamConfigurationSet( string server )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( server, "server" );

			this.server = server;
		}

		/// <summary>
		/// Returns all the instances in the configuration set.
		/// </summary>
		public IList<AdamInstance> FindInstances()
		{
			// Instances are the nTDSDSA objects under the Sites container of the configuration
			// partition; "1.1" requests no attributes, since only the DN is needed.
			string searchBase = "cn=Sites" + "," +
				NtdsRootDse.GetRootDse( new LdapDirectoryIdentifier( server ) ).ConfigurationNamingContext;
			try
			{
				SearchResultEntryCollection searchResult;
				using (LdapConnection connection = new LdapConnectionBuilder( server ).Build())
				{
					LdapSearchHelper ldapSearcher = new LdapSearchHelper( connection );
					searchResult = ldapSearcher.FetchSubtree(
						searchBase, FilterBuilder.Create( "objectCategory", "nTDSDSA" ), true, new string[] { "1.1" } );
				}
				List<AdamInstance> result = new List<AdamInstance>( searchResult.Count );
				foreach (SearchResultEntry entry in searchResult)
				{
					result.Add( new AdamInstance( server, entry.DistinguishedName ) );
				}
				return result;
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder( ex, server ).CreateException();
			}
		}

		/// <summary>
		/// Returns the owner of an FSMO role in the configuration set.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <returns>The instance.</returns>
		public AdamInstance GetRoleOwner( AdamFsmoRole role )
		{
			return AdamFsmoRoleManager.GetManager( role ).FindRoleOwner( server );
		}

		/// <summary>
		/// Removes the specified instance from the configuration set.
		/// </summary>
		/// <param name="instanceToRemove">The instance.</param>
		/// <remarks>
		/// If <paramref name="instanceToRemove"/> owns any of the FSMO roles, this method tries to
		/// transfer them to another available alive instance from the configuration set.
		/// </remarks>
		public void RemoveInstance( AdamInstance instanceToRemove )
		{
			if (instanceToRemove == null)
			{
				throw new ArgumentNullException( "instanceToRemove" );
			}

			// A same-site alive instance is preferred, then any alive one; with none, the removal
			// is logged and skipped rather than deleting the instance's own records.
			AdamInstance anotherServer = FindNearestAliveServer( instanceToRemove );
			if (anotherServer == null)
			{
				Logger.Log( 2326, instanceToRemove.DsServiceName );
				return;
			}

			// Roles are moved before deletion so the configuration set keeps its role owners; a
			// failed transfer is only logged and the deletion still proceeds.
			TransferRoleIfOwner( instanceToRemove, anotherServer, AdamFsmoRole.DomainNamingMaster );
			TransferRoleIfOwner( instanceToRemove, anotherServer, AdamFsmoRole.SchemaMaster );

			LdapConnection connection = null;
			try
			{
				// The delete is sent to the surviving instance, and the tree delete control
				// removes the whole subtree under the instance's service object.
				connection = new LdapConnectionBuilder( anotherServer.HostPort ).Build();
				DeleteRequest request = new DeleteRequest( instanceToRemove.DsServiceName );
				request.Controls.Add( new TreeDeleteControl() );
				connection.SendRequest( request );
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder( ex, anotherServer.HostPort ).CreateException();
			}
			finally
			{
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		private AdamInstance FindNearestAliveServer( AdamInstance currentOwner )
		{
			AdamInstance foundInstance = null;
			foreach (AdamInstance instance in FindInstances())
			{
				// Instances are told apart by host and port, case-insensitively; the instance
				// being removed is never chosen.
				if (!StringComparer.OrdinalIgnoreCase.Equals( currentOwner.HostPort, instance.HostPort ))
				{
					if (instance.IsAlive())
					{
						// The first alive same-site match returns at once; otherwise the first
						// alive instance from another site is kept.
						if (StringComparer.OrdinalIgnoreCase.Equals( currentOwner.Site, instance.Site ))
						{
							// Found in the same site
							return instance;
						}
						else if (foundInstance == null)
						{
							// Found in another site
							foundInstance = instance;
						}
					}
				}
			}
			return foundInstance;
		}

		private static void TransferRoleIfOwner( AdamInstance instanceToCheck, AdamInstance instanceToTransfer, AdamFsmoRole role )
		{
			if (instanceToCheck.IsRoleOwner( role ))
			{
				try
				{
					instanceToTransfer.TransferFsmoRole( role );
				}
				catch (COMException ex)
				{
					Logger.Log( 2330, role, instanceToTransfer.HostPort,
						new Utils.SystemLog.LogMessageOptions() { Exception = ex } );
				}
			}
		}

		private readonly string server;
	}
}
