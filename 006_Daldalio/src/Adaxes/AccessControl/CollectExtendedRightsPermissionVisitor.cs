/*
 * Collects the GUIDs of the extended rights and custom commands that the visited roles grant to
 * one access token. The base visitor drops disabled roles, deny entries and entries without the
 * control-access bit. It then calls ProcessAllowRolePermission for each remaining allow entry of a
 * role that is effective for the token. That method turns each entry into GUIDs in
 * grantedExtendedRights: one right, every right allowed for one class, or every right overall.
 * Custom-command GUIDs per object class are read on first need and cached in a case-insensitive
 * map that later calls reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	internal class CollectExtendedRightsPermissionVisitor : CollectGrantedPermissionVisitor
	{
		/// <summary>The access mask bit (ADS_RIGHT_DS_CONTROL_ACCESS) that the permissions this visitor collects carry.</summary>
		private const int ExtendedRightAccessMask = 0x100;

		public CollectExtendedRightsPermissionVisitor(AccessToken accessToken,
													  IEnumerable<string> acceptableObjectTypes,
													  IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{
		}

		protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
		{
			// The base Visit uses this to drop entries before it checks whether the role applies
			// to the token; for example, a mask of 0x130 has 0x130 & 0x100 = 0x100, so the entry
			// is kept.
			return ((int)rolePermission.AccessMask & ExtendedRightAccessMask) == 0;
		}

		protected override void ProcessAllowRolePermission(RolePermission rolePermission)
		{
			if (((int)rolePermission.AccessMask & ExtendedRightAccessMask)
				!= ExtendedRightAccessMask)
			{
				return;
			}

			// An empty inherited object type means the entry applies to every class, so only a
			// non-empty one is filtered against the acceptable types.
			if (rolePermission.InheritedObjectType != Guid.Empty
				&& !IsObjectTypeAcceptable(rolePermission.InheritedObjectType))
			{
				return;
			}

			// An empty ObjectType means the entry covers all extended rights rather than a single
			// right.
			if (rolePermission.ObjectType == Guid.Empty)
			{
				Guid[] extendedRightsGuids;
				if (rolePermission.InheritedObjectType == Guid.Empty)
				{
					// With both GUIDs empty, every fixed right plus the custom commands of the
					// acceptable types is granted, and BreakVisiting ends the traversal so no
					// later role is processed.
					extendedRightsGuids = GetAllExtendedRightsGuids(AcceptableObjectTypes);
					grantedExtendedRights.UnionWith(extendedRightsGuids);
					BreakVisiting();
				}
				else
				{
					// Limited to one class: only the rights that apply to that class and its
					// custom commands are added, and visiting goes on.
					extendedRightsGuids = GetAllExtendedRightGuids(
						rolePermission.InheritedObjectType);
					grantedExtendedRights.UnionWith(extendedRightsGuids);
				}
			}
			else if (rolePermission.ObjectType == ExtendedRights.ExecuteAllCustomCommands
					 && rolePermission.InheritedObjectType != Guid.Empty)
			{
				// A class-scoped "execute all custom commands" grant expands into that class's
				// command GUIDs; a class the schema does not know adds nothing.
				var objectClass = GetObjectClassByGuid(rolePermission.InheritedObjectType);
				if (objectClass == null)
					return;

				var customCommandRightGuids = GetCustomCommandGuidByObjectClass(objectClass.Name);
				grantedExtendedRights.UnionWith(customCommandRightGuids);
			}
			else
			{
				// Any other single right is recorded as given, including ExecuteAllCustomCommands
				// when it has no inherited object type.
				grantedExtendedRights.Add(rolePermission.ObjectType);
			}
		}

		/// <summary>
		/// Returns the visitor's own set, so it reflects every grant processed so far.
		/// </summary>
		public HashSet<Guid> GrantedExtendedRights { get => grantedExtendedRights; }

		#region Getting all extended rights and custom commands

		/// <summary>
		/// The result is a List, so a GUID in both sources appears twice. objectTypes is
		/// AcceptableObjectTypes here, which is null when the visitor was built without acceptable
		/// types.
		/// </summary>
		public static Guid[] GetAllExtendedRightsGuids(IReadOnlyCollection<string> objectTypes)
		{
			var compatibleGuids = new List<Guid>();
			compatibleGuids.AddRange(ExtendedRights.AllExtendedRights);
			var customCommandGuids = CustomCommandQueries.GetCommandsIDs(true, objectTypes);
			compatibleGuids.AddRange(customCommandGuids);
			return compatibleGuids.ToArray();
		}

		private Guid[] GetAllExtendedRightGuids(Guid objectTypeGuid)
		{
			var userObjectClass = GetObjectClassByGuid(objectTypeGuid);

			// Holds the class GUID plus the GUIDs of its superiors, so a class whose superiors
			// include user passes the user check below.
			var schemeObjectClassGuids = new HashSet<Guid>
			{
				objectTypeGuid
			};

			if (userObjectClass != null)
			{
				foreach (DirectorySchemaItemRef superior in userObjectClass.Superiors)
				{
					var superiorObjectClass = ServiceSchema.GetObjectClass(superior.ItemName);
					schemeObjectClassGuids.Add(superiorObjectClass.Guid);
				}
			}

			var extendedRights = new HashSet<Guid>(ExtendedRights.AllExtendedRights);
			// Password, enrollment, home-directory and MFA rights stay only for classes with user
			// among themselves or their superiors. Computer is excluded by its own GUID even if
			// its superiors include user.
			if (!schemeObjectClassGuids.Contains(ObjectClassGuids.User)
				|| objectTypeGuid == ObjectClassGuids.Computer)
			{
				extendedRights.Remove(ExtendedRights.UserForceChangePassword);
				extendedRights.Remove(ExtendedRights.UserChangePassword);
				extendedRights.Remove(ExtendedRights.EnrollDisenrollUser);
				extendedRights.Remove(ExtendedRights.ArchiveHomeDirectory);
				extendedRights.Remove(ExtendedRights.ResetMultifactorAuthentication);
			}

			// The mailbox and e-mail checks below compare objectTypeGuid alone, not its superiors,
			// so only the classes named in each condition keep those rights.
			if (objectTypeGuid != ObjectClassGuids.User &&
				objectTypeGuid != ObjectClassGuids.InetOrgPerson)
			{
				extendedRights.Remove(ExtendedRights.CreateMailbox);
				extendedRights.Remove(ExtendedRights.ConvertToRegularMailbox);
			}

			if (objectTypeGuid != ObjectClassGuids.User
				&& objectTypeGuid != ObjectClassGuids.InetOrgPerson
				&& objectTypeGuid != ObjectClassGuids.AdmLinkedMailbox)
			{
				extendedRights.Remove(ExtendedRights.ConvertToSharedMailbox);
			}

			if (objectTypeGuid != ObjectClassGuids.User
				&& objectTypeGuid != ObjectClassGuids.InetOrgPerson
				&& objectTypeGuid != ObjectClassGuids.AdmLinkedMailbox
				&& objectTypeGuid != ObjectClassGuids.AdmEquipmentMailbox
				&& objectTypeGuid != ObjectClassGuids.AdmRoomMailbox
				&& objectTypeGuid != ObjectClassGuids.AdmPublicFolderMailbox
				&& objectTypeGuid != ObjectClassGuids.AdmSystemMailbox)
			{
				extendedRights.Remove(ExtendedRights.MoveMailbox);
				extendedRights.Remove(ExtendedRights.ExportMailbox);
				extendedRights.Remove(ExtendedRights.DeleteMailbox);
			}

			if (objectTypeGuid != ObjectClassGuids.User &&
				objectTypeGuid != ObjectClassGuids.InetOrgPerson &&
				objectTypeGuid != ObjectClassGuids.Group &&
				objectTypeGuid != ObjectClassGuids.Contact)
			{
				extendedRights.Remove(ExtendedRights.EstablishEmailAddress);
				extendedRights.Remove(ExtendedRights.DeleteEmailAddress);
			}

			// The "execute all custom commands" right is always removed here. It is replaced by
			// the class's own command GUIDs when the class is known.
			extendedRights.Remove(ExtendedRights.ExecuteAllCustomCommands);

			if (userObjectClass != null)
			{
				IList<Guid> customCommandRightGuids = GetCustomCommandGuidByObjectClass(userObjectClass.Name);
				extendedRights.UnionWith(customCommandRightGuids);
			}

			return extendedRights.ToArray();
		}

		private ObjectClass GetObjectClassByGuid(Guid objectClassGuid)
		{
			// Callers treat a null result as a class the schema does not know.
			return ServiceSchema.TryGetObjectClass(objectClassGuid);
		}

		private IList<Guid> GetCustomCommandGuidByObjectClass(string objectClass)
		{
			// Built once per visitor instance on first use; later calls reuse the same map.
			if (objectType2CustomCommandGuids == null)
				objectType2CustomCommandGuids = CreateObjectType2CustomCommandGuidsMap();

			List<Guid> guids;
			// An unknown class gets an empty array. A known one gets the cached list itself.
			return objectType2CustomCommandGuids.TryGetValue(objectClass, out guids)
				? guids
				: Array.Empty<Guid>();
		}

		private Dictionary<string, List<Guid>> CreateObjectType2CustomCommandGuidsMap()
		{
			IAdmCustomCommandInfo[] infos;
			try
			{
				// Only commands for AcceptableObjectTypes are fetched, so the map covers just
				// those types.
				infos = CustomCommandQueries.GetCommandsInfo(
					true,
					AcceptableObjectTypes);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// A COM failure yields an empty map, which grants no custom-command rights instead
				// of failing the visit.
				infos = Array.Empty<IAdmCustomCommandInfo>();
			}

			var result = new Dictionary<string, List<Guid>>(StringComparer.OrdinalIgnoreCase);
			foreach (IAdmCustomCommandInfo info in infos)
			{
				foreach (string objectType in info.GetObjectTypes())
				{
					// A command listed for several object types is added to the list of each type.
					if (!result.TryGetValue(objectType, out List<Guid> commandGuids))
					{
						commandGuids = new List<Guid>();
						result.Add(objectType, commandGuids);
					}

					Guid commandGuid;
					try
					{
						// A command whose Id does not parse is skipped for this type only. The key
						// added above remains, possibly with an empty list.
						commandGuid = new Guid(info.Id);
					}
					catch (Exception)
					{
						//Command Guid is incorrect
						continue;
					}

					commandGuids.Add(commandGuid);
				}
			}

			return result;
		}

		#endregion

		private readonly HashSet<Guid> grantedExtendedRights = new HashSet<Guid>();
		private Dictionary<string, List<Guid>> objectType2CustomCommandGuids;
	}
}
