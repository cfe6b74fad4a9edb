using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Allows to manage FSMO roles.
	/// </summary>
	internal abstract class AdamFsmoRoleManager
	{
		/// <summary>
		/// Returns the distinguished name of the object that contains the role owner.
		/// </summary>
		/// <param name="server">The computer name.</param>
		/// <returns>A distinguished name.</returns>
		protected abstract string GetRoleTargetObjectDN( string server );

		/// <summary>
		/// Returns the name of the LDAP attribute that transfers the FSMO role.
		/// </summary>
		protected abstract string TransferRoleOperationAttribute { get; }

		/// <summary>
		/// Gets the currently assigned role owner.
		/// </summary>
		/// <param name="server">The computer name.</param>
		/// <returns>The instance.</returns>
		public AdamInstance FindRoleOwner( string server )
		{
			try
			{
				string dn;
				using (LdapConnection connection = new LdapConnectionBuilder( server ).Build())
				{
					LdapSearchHelper ldapSearcher = new LdapSearchHelper( connection );
					// The fSMORoleOwner value is the DN of the owning instance's service object,
					// which is turned into an instance on the same server.
					dn = LdapSearchHelper.GetTextValue(
						ldapSearcher.FetchSingleEntry( GetRoleTargetObjectDN( server ), true, "fSMORoleOwner" ),
						"fSMORoleOwner", true );
				}
				return new AdamInstance( server, dn );
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder( ex, server ).CreateException();
			}
		}

		/// <summary>
		/// Returns the role manager.
		/// </summary>
		/// <param name="role">The FSMO role.</param>
		public static AdamFsmoRoleManager GetManager( AdamFsmoRole role )
		{
			// The managers are stateless singletons; only the domain naming and schema roles are
			// supported.
			switch (role)
			{
				case AdamFsmoRole.DomainNamingMaster:
					return domainNamingRoleManager;
				case AdamFsmoRole.SchemaMaster:
					return schemaRoleManager;
				default:
					throw new ArgumentOutOfRangeException( "role" );
			}
		}

		/// <summary>
		/// Seizes the FSMO role by specifying a new owner in the directory.
		/// </summary>
		/// <param name="instanceToSeize">The instance that will own the role.</param>
		public void SeizeRole( AdamInstance instanceToSeize )
		{
			try
			{
				using (LdapConnection connection = new LdapConnectionBuilder( instanceToSeize.HostPort ).Build())
				{
					// Seizing writes the owner attribute directly on the new owner's own replica,
					// without contacting the current owner, so it works when that owner is
					// unreachable.
					ModifyRequest request = new ModifyRequest(
						GetRoleTargetObjectDN( instanceToSeize.HostPort ),
						 DirectoryAttributeOperation.Replace, "fSMORoleOwner", instanceToSeize.DsServiceName
					);
					connection.SendRequest( request );
				}
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder( ex, instanceToSeize.HostPort ).CreateException();
			}
		}

		/// <summary>
		/// Transfers the FSMO role to the specified instance.
		/// </summary>
		/// <param name="instanceToTransfer">The instance that will own the role.</param>
		public void TransferRole( AdamInstance instanceToTransfer )
		{
			LdapConnection connection = null;
			try
			{
				connection = new LdapConnectionBuilder( instanceToTransfer.HostPort ).Build();
				// A transfer is a write to the root DSE (empty DN) of the receiving instance; the
				// operational attribute with value "1" makes that instance request the role from
				// the current owner.
				ModifyRequest request = new ModifyRequest( string.Empty, DirectoryAttributeOperation.Add, TransferRoleOperationAttribute, "1" );
				connection.SendRequest( request );
			}
			catch (DirectoryException ex)
			{
				throw new DirectoryErrorExceptionBuilder( ex, instanceToTransfer.HostPort ).CreateException();
			}
			finally
			{
				if (connection != null)
				{
					connection.Dispose();
				}
			}
		}

		private class DomainNamingFsmoRoleManager : AdamFsmoRoleManager
		{
			protected override string GetRoleTargetObjectDN( string server )
			{
				NtdsRootDse rootDse = NtdsRootDse.GetRootDse( new LdapDirectoryIdentifier( server ) );
				// The domain naming role owner is recorded on the Partitions container of the
				// configuration partition.
				return "cn=Partitions" + "," + rootDse.ConfigurationNamingContext;
			}

			protected override string TransferRoleOperationAttribute
			{
				get { return "becomeDomainMaster"; }
			}
		}

		private class SchemaFsmoRoleManager : AdamFsmoRoleManager
		{
			protected override string GetRoleTargetObjectDN( string server )
			{
				// The schema role owner is recorded on the schema partition's root object.
				return NtdsRootDse.GetRootDse( new LdapDirectoryIdentifier( server ) ).SchemaNamingContext;
			}

			protected override string TransferRoleOperationAttribute
			{
				get { return "becomeSchemaMaster"; }
			}
		}

		protected AdamFsmoRoleManager()
		{
		}

		private static readonly DomainNamingFsmoRoleManager domainNamingRoleManager = new DomainNamingFsmoRoleManager();

		private static readonly SchemaFsmoRoleManager schemaRoleManager = new SchemaFsmoRoleManager();
	}
}
