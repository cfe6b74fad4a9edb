/*
 * Holds a fixed description of web interface access control: a control type plus lists of
 * directory objects that are explicitly allowed and explicitly denied. The constructor captures
 * everything once, and the getters only return what was captured, so an instance behaves as a
 * plain value.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[System.Serializable]
	public class AccessControlSettings
	{
		private readonly ADM_WEBUI_ACCESSCONTROLTYPE_ENUM accessControlType;

		private ReadOnlyCollection<DirectoryObjectReference> allowedSpecificItems;
		private ReadOnlyCollection<DirectoryObjectReference> deniedSpecificItems;

		public AccessControlSettings(
				ADM_WEBUI_ACCESSCONTROLTYPE_ENUM accessControlType,
				DirectoryObjectReference[] allowedSpecificItems,
				DirectoryObjectReference[] deniedSpecificItems)
		{
			this.accessControlType = accessControlType;

			// A null array becomes an empty collection, so callers can enumerate
			// AllowedSpecificItems and DeniedSpecificItems without null checks. The collection
			// wraps the given array.
			this.allowedSpecificItems = new ReadOnlyCollection<DirectoryObjectReference>(allowedSpecificItems ?? new DirectoryObjectReference[] { });
			this.deniedSpecificItems = new ReadOnlyCollection<DirectoryObjectReference>(deniedSpecificItems ?? new DirectoryObjectReference[] { });
		}

		#region 'Public properties' region

		public ADM_WEBUI_ACCESSCONTROLTYPE_ENUM AccessControlType
		{
			get
			{
				return this.accessControlType;
			}
		}

		public ReadOnlyCollection<DirectoryObjectReference> AllowedSpecificItems
		{
			get
			{
				return this.allowedSpecificItems;
			}
		}

		public ReadOnlyCollection<DirectoryObjectReference> DeniedSpecificItems
		{
			get
			{
				return this.deniedSpecificItems;
			}
		}

		#endregion
	}
}
