namespace Daldalio.Adaxes.Backend
{
	using System;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Resources;

	/// <summary>
	/// Defines information about well-known container.
	/// </summary>
	public sealed class WellKnownContainerInfo
	{
		private readonly string alias;
		private readonly Guid objectGuid;
		private readonly AdsPath objectPath;

		/// <summary>
		/// Constructs object.
		/// </summary>
		/// <param name="objectPath">Adsi path to container object.</param>
		/// <param name="alias">Alias for container.</param>
		public WellKnownContainerInfo(AdsPath objectPath, string alias)
			: this(AdmObjectBinder.BindToObject(objectPath), alias)
		{ }

		/// <summary>
		/// Constructs object.
		/// </summary>
		/// <param name="admObject">Adsi container object.</param>
		/// <param name="alias">Alias for container.</param>
		public WellKnownContainerInfo(IAdmObject admObject, string alias)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}

			if (!admObject.ObjectInfo.Bound)
			{
				throw new ArgumentException(BackendStrings.ErrorObjectUnbound, "admObject");
			}

			// Only objects from the backend server are accepted. Server names are compared without
			// case, so "SRV1" and "srv1" match.
			if (!StringComparer.OrdinalIgnoreCase.Equals(admObject.ObjectInfo.Path.Server, BackendInfo.Instance.Server))
			{
				throw new ArgumentException(BackendStrings.ErrorObjectIsNotBackendObject);
			}

			// The alias is checked after the object checks, so a bad object is reported before an
			// empty alias.
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

			// GUID and path are captured once here. A later move or rename of the directory object
			// does not update this info.
			this.objectGuid = admObject.ObjectInfo.ObjectGuid;
			this.objectPath = admObject.ObjectInfo.Path;
			this.alias = alias;
		}

		/// <summary>
		/// Friendly name used as alias for well-known container. This name is used by library users
		/// to resolve well-known container path.
		/// </summary>
		public string Alias
		{
			get
			{
				return this.alias;
			}
		}

		/// <summary>
		/// GUID of well-known container.
		/// </summary>
		public Guid ObjectGuid
		{
			get
			{
				return this.objectGuid;
			}
		}

		/// <summary>
		/// ADsPath to well-known container object.
		/// </summary>
		public AdsPath ObjectPath
		{
			get
			{
				return this.objectPath;
			}
		}
	}
}
