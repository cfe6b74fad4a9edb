/*
 * Describes the five FSMO roles. For each role it holds the rootDSE attribute that requests the
 * role, the extended right needed to change its owner, and how to get, for a server, the DN of the
 * object that records the owner. A single static table, built on first use, serves lookups by role
 * value, by attribute name, or by owner container DN. Each nested subclass fixes these constants
 * and supplies the DN.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal abstract class FsmoRoleInfo
	{
		private readonly ADM_FSMO_ROLE_ENUM fsmoRole;
		private readonly string rootDseBecomeAttribute;
		private readonly Guid becomeOwnerExtendedRight;

		/// <summary>
		/// Built lazily by Roles and read only through that property.
		/// </summary>
		private static Dictionary<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo> roles;

		public abstract string GetRoleObjectDN(string server);

		protected FsmoRoleInfo(ADM_FSMO_ROLE_ENUM fsmoRole,
			string rootDseBecameAttribute,
			Guid becomeOwnerExtendedRight
			)
		{
			// The attribute name is passed to ExceptionHelper.ThrowIfNullOrEmpty before any value
			// is stored.
			ExceptionHelper.ThrowIfNullOrEmpty(rootDseBecameAttribute,
				"rootDseBecameAttribute");
			this.fsmoRole = fsmoRole;
			rootDseBecomeAttribute = rootDseBecameAttribute;
			this.becomeOwnerExtendedRight = becomeOwnerExtendedRight;
		}

		public ADM_FSMO_ROLE_ENUM FsmoRole
		{
			get
			{
				return fsmoRole;
			}
		}

		public string RootDseBecomeAttribute
		{
			get
			{
				return rootDseBecomeAttribute;
			}
		}

		public Guid BecomeOwnerExtendedRight
		{
			get
			{
				return becomeOwnerExtendedRight;
			}
		}

		private static Dictionary<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo> Roles
		{
			get
			{
				// Threads racing here may each build a table, but CompareExchange publishes only
				// the first one, and every caller returns the stored table.
				if (roles == null)
				{
					Dictionary<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo> roleInfos =
						new Dictionary<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo>();
					roleInfos.Add(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_INFRASTRUCTURE,
						new InfrastructureMasterRoleInfo());
					roleInfos.Add(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_NAMING,
						new NamingMasterRoleInfo());
					roleInfos.Add(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_PDC,
						new PdcRoleInfo());
					roleInfos.Add(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_RID,
						new RidMasterRoleInfo());
					roleInfos.Add(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_SCHEMA,
						new SchemaMasterRoleInfo());
					Interlocked.CompareExchange(ref roles, roleInfos, null);
				}
				return roles;
			}
		}

		/// <summary>
		/// A role value that is not among the five in the table makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public static FsmoRoleInfo GetRoleInfo(ADM_FSMO_ROLE_ENUM role)
		{
			return Roles[role];
		}

		/// <summary>
		/// Matches the attribute ignoring case, so becomepdc finds the PDC role; returns null when
		/// nothing matches.
		/// </summary>
		public static FsmoRoleInfo GetRoleInfoByBecomeAttribute
			(string becomeAttribute)
		{
			foreach (KeyValuePair<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo> pair in Roles)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(pair.Value
					.RootDseBecomeAttribute, becomeAttribute))
				{
					return pair.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Computes each role's object DN for the given server and compares it with DN.AreEqual, so
		/// one call can resolve up to five DNs. It returns the first match, or null.
		/// </summary>
		public static FsmoRoleInfo GetRoleInfoByFsmoOwnerContainer
			(string fsmoOwnerContainerDN, string server)
		{
			foreach (KeyValuePair<ADM_FSMO_ROLE_ENUM, FsmoRoleInfo> pair in Roles)
			{
				if (DN.AreEqual(pair.Value.GetRoleObjectDN(server), fsmoOwnerContainerDN))
				{
					return pair.Value;
				}
			}
			return null;
		}

		#region Role Extensions

		private class InfrastructureMasterRoleInfo : FsmoRoleInfo
		{
			public InfrastructureMasterRoleInfo()
				:
				base(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_INFRASTRUCTURE,
					"becomeInfrastructureMaster",
					ExtendedRights.ChangeInfrastructureMaster)
			{
			}

			public override string GetRoleObjectDN(string server)
			{
				return WellKnownDirectoryObjectResolver
					.GetInfrastructureContainerDN(server);
			}
		}

		private class NamingMasterRoleInfo : FsmoRoleInfo
		{
			public NamingMasterRoleInfo()
				:
				base(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_NAMING,
					"becomeDomainMaster",
					ExtendedRights.ChangeDomainMaster)
			{
			}

			public override string GetRoleObjectDN(string server)
			{
				return WellKnownDirectoryObjectResolver
					.GetCrossRefContainerDN(server);
			}
		}

		private class PdcRoleInfo : FsmoRoleInfo
		{
			public PdcRoleInfo()
				:
				base(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_PDC,
					"becomePdc",
					ExtendedRights.ChangePdc)
			{
			}

			/// <summary>
			/// The PDC role resolves to the server's default naming context.
			/// </summary>
			public override string GetRoleObjectDN(string server)
			{
				return ServerInfoFactory.GetOnPremiseServerInfo(server).RootDse.DefaultNamingContext;
			}
		}

		private class RidMasterRoleInfo : FsmoRoleInfo
		{
			public RidMasterRoleInfo()
				:
				base(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_RID,
					"becomeRidMaster",
					ExtendedRights.ChangeRidMaster)
			{
			}

			public override string GetRoleObjectDN(string server)
			{
				return WellKnownDirectoryObjectResolver.GetRidManagerDN(server);
			}
		}

		private class SchemaMasterRoleInfo : FsmoRoleInfo
		{
			public SchemaMasterRoleInfo()
				:
				base(ADM_FSMO_ROLE_ENUM.ADM_FSMO_ROLE_SCHEMA,
					"becomeSchemaMaster",
					ExtendedRights.ChangeSchemaMaster)
			{
			}

			/// <summary>
			/// The schema master role resolves to the server's schema naming context.
			/// </summary>
			public override string GetRoleObjectDN(string server)
			{
				return ServerInfoFactory.GetOnPremiseServerInfo(server).RootDse.SchemaNamingContext;
			}
		}

		#endregion
	}
}
