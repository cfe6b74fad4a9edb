namespace Daldalio.Adaxes.Backend
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Utils;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Adsi.Utils;

	/// <summary>
	/// Manages registration of well-known containers. Provides methods to resolve
	/// container path by GUID or by alias, and vice versa.
	/// </summary>
	public static class WellKnownContainerManager
	{
		/// <summary>
		/// Win32 "no such object" code. It is converted to an HRESULT before being compared with
		/// COMException.ErrorCode.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		private static readonly Dictionary<Guid, WellKnownContainerInfo> objectGuid2InfoMap = new Dictionary<Guid, WellKnownContainerInfo>();
		/// <summary>
		/// Aliases are compared ordinally and with case, so "Users" and "users" are two different
		/// aliases.
		/// </summary>
		private static readonly Dictionary<string, WellKnownContainerInfo> alias2InfoMap = new Dictionary<string, WellKnownContainerInfo>(StringComparer.Ordinal);

		/// <summary>
		/// One lock guards both maps so they stay in step: every registered info appears in both or
		/// in neither.
		/// </summary>
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Gets container info by container GUID. If well-known container is not found
		/// <b>null</b> is returned.
		/// </summary>
		/// <param name="objectGuid">GUID of well-known container.</param>
		/// <returns>Well-known container info by specified GUID.</returns>
		public static WellKnownContainerInfo GetWellKnownContainer(Guid objectGuid)
		{
			lock (syncRoot)
			{
				WellKnownContainerInfo info;
				return objectGuid2InfoMap.TryGetValue(objectGuid, out info) ? info : null;
			}
		}

		/// <summary>
		/// Gets container info by container alias. If well-known container is not found
		/// <b>null</b> is returned.
		/// </summary>
		/// <param name="alias">Alias of well-known container.</param>
		public static WellKnownContainerInfo GetWellKnownContainer(string alias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			lock (syncRoot)
			{
				WellKnownContainerInfo info;
				return alias2InfoMap.TryGetValue(alias, out info) ? info : null;
			}
		}

		/// <summary>
		/// Retrieves all registered well-known containers.
		/// </summary>
		public static IList<WellKnownContainerInfo> GetWellKnownContainers()
		{
			lock (syncRoot)
			{
				// The values are copied under the lock so callers can enumerate without holding
				// it. The order of the list is not defined.
				var list = new List<WellKnownContainerInfo>(alias2InfoMap.Count);
				foreach (var info in alias2InfoMap.Values)
				{
					list.Add(info);
				}

				return list;
			}
		}

		/// <summary>
		/// Registers well-known container.
		/// </summary>
		public static void RegisterWellKnownContainer(WellKnownContainerInfo info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			lock (syncRoot)
			{
				// Both duplicate checks run before either Add. A rejected info leaves both maps
				// unchanged.
				if (objectGuid2InfoMap.ContainsKey(info.ObjectGuid))
				{
					throw new InvalidOperationException(BackendStrings.ErrorWellKnownContainerGuisRegistered);
				}

				if (alias2InfoMap.ContainsKey(info.Alias))
				{
					throw new InvalidOperationException(BackendStrings.ErrorWellKnownContainerAliasRegistered);
				}

				objectGuid2InfoMap.Add(info.ObjectGuid, info);
				alias2InfoMap.Add(info.Alias, info);
			}
		}

		/// <summary>
		/// Unregisters well-known container with specified GUID.
		/// </summary>
		/// <param name="objectGuid">GUID of well-known container to unregister.</param>
		public static void UnregisterWellKnownContainer(Guid objectGuid)
		{
			lock (syncRoot)
			{
				WellKnownContainerInfo info;
				if (objectGuid2InfoMap.TryGetValue(objectGuid, out info))
				{
					// Entries are removed by the stored info's own keys, so both maps drop the
					// same entry.
					objectGuid2InfoMap.Remove(info.ObjectGuid);
					alias2InfoMap.Remove(info.Alias);
				}
			}
		}

		/// <summary>
		/// Unregisters well-known container with specified alias.
		/// </summary>
		/// <param name="alias">Alias of well-known container to unregister.</param>
		public static void UnregisterWellKnownContainer(string alias)
		{
			lock (syncRoot)
			{
				WellKnownContainerInfo info;
				// Unlike the lookup overload, the alias is not validated here. A null alias throws
				// from the dictionary lookup.
				if (alias2InfoMap.TryGetValue(alias, out info))
				{
					objectGuid2InfoMap.Remove(info.ObjectGuid);
					alias2InfoMap.Remove(info.Alias);
				}
			}
		}

		/// <summary>
		/// Unregister all well-known containers.
		/// </summary>
		public static void UnregisterAll()
		{
			lock (syncRoot)
			{
				objectGuid2InfoMap.Clear();
				alias2InfoMap.Clear();
			}
		}

		/// <summary>
		/// Ensures required container object exists and registers it as well-known container.
		/// </summary>
		/// <param name="objectPath">Container location.</param>
		/// <param name="objectType">LDAP class of the container.</param>
		/// <param name="description">Description of the container.</param>
		/// <param name="alias">Alias for container.</param>
		internal static void EnsureExistsAndRegistered(AdsPath objectPath, string objectType, string description, string alias)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			// The object is created only if it is missing. Registration throws if the GUID or
			// alias is already registered.
			AdsiHelper.EnsureObjectExists(objectPath, objectType, description);

			var info = new WellKnownContainerInfo(AdmObjectBinder.BindToObject(objectPath), alias);
			WellKnownContainerManager.RegisterWellKnownContainer(info);
		}

		/// <summary>
		/// Ensures required container object exists and registered as well-known container.
		/// If there is an object on specified location but it has different object class
		/// then function creates new container of required class on specified location,
		/// moves all content from old container to it's new location, deletes original object and
		/// registers it as well-known container.
		/// </summary>
		/// <param name="objectPath">Container location.</param>
		/// <param name="objectType">LDAP class of the container.</param>
		/// <param name="objectDescription">Description of the container.</param>
		/// <param name="alias">Alias for container.</param>
		internal static void EnsureExistsAndRegisteredFixObjectClass(AdsPath objectPath, string objectType, string objectDescription, string alias)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			IAdmObject container;
			try
			{
				container = AdmObjectBinder.BindToObject(objectPath);
			}
			catch (COMException ex)
			{
				// Only a missing object leads to creation. Any other COM error propagates
				// unchanged.
				if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
				{
					throw;
				}

				// If the container does not exist yet
				AdsiHelper.EnsureObjectExists(objectPath, objectType, objectDescription);
				container = AdmObjectBinder.BindToObject(objectPath);
			}

			var className = AdsiHelper.GetObjectClassName(container);
			// Object classes are compared without case.
			if (!StringComparer.OrdinalIgnoreCase.Equals(className, objectType))
			{
				container = CreateObjectAndMoveContent(container, objectType);
				// The description is written only when the container was replaced. A container
				// that already has the right class keeps its current description.
				if (!string.IsNullOrEmpty(objectDescription))
				{
					container.Put("description", objectDescription);
					container.SetInfo();
				}
			}

			var info = new WellKnownContainerInfo(container, alias);
			WellKnownContainerManager.RegisterWellKnownContainer(info);
		}

		private static IAdmObject CreateObjectAndMoveContent(IAdmObject origObject, string newObjectType)
		{
			DN origDN = origObject.ObjectInfo.DN;
			var parentDN = origDN.Parent;						

			var origParent = (IADsContainer)AdmObjectBinder.BindToObject(
				new AdsPath(origObject.ObjectInfo.Path.Server, parentDN.ToString()));

			IAdmObject newObject = null;
			try
			{
				// The new container gets a generated RDN beside the original, because the original
				// still holds the target name.
				string newRdn = AdsiHelper.GenerateRdn(newObjectType);

				newObject = (IAdmObject)origParent.Create(newObjectType, newRdn);
				newObject.SetInfo();

				MoveAllChildren((IADsContainer)origObject, (IADsContainer)newObject);

				// The original is renamed to a temporary RDN first to free its name. The new
				// container then takes the original leaf name, so the final DN equals origDN.
				string tempRdn = AdsiHelper.GenerateRdn(AdsiHelper.GetObjectClassName(origObject));

				origObject = (IAdmObject)origParent.MoveHere(origObject.ADsPath, tempRdn);				
				newObject = (IAdmObject)origParent.MoveHere(newObject.ADsPath, origDN.Leaf.ToString());

				((IADsDeleteOps)origObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF);

				return newObject;
			}
			catch (Exception)
			{
				// Rollback runs only once the new container exists. Children move back, the new
				// container is deleted, and the original name is restored if it was already
				// renamed.
				if (newObject != null)
				{
					// this part is in case if notification server was stopped in the process
					MoveAllChildren((IADsContainer)newObject, (IADsContainer)origObject);
					((IADsDeleteOps)newObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF);

					if (!origObject.ObjectInfo.DN.Leaf.Equals(origDN.Leaf))
					{
						origParent.MoveHere(origObject.ADsPath, origDN.Leaf.ToString());
					}
				}

				// The original exception is rethrown after the rollback.
				throw;
			}
		}

		private static void MoveAllChildren(IADsContainer origContainer, IADsContainer newParent)
		{
			// Children are collected first because moving them would change the container being
			// enumerated.
			var objects = new List<IAdmObject>();
			foreach (IAdmObject child in origContainer)
			{
				objects.Add(child);
			}

			foreach (IAdmObject child in objects)
			{
				// A null RDN keeps each child's existing name under the new parent.
				newParent.MoveHere(child.ADsPath, null);
			}
		}
	}
}
