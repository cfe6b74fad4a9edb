/*
 * Stores one Web UI access-control setting: a type from the interop enum, plus read-only lists of
 * directory object references that are allowed and denied. All three values are set once in the
 * constructor and read through getters, and the class is marked serializable.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	[Serializable]
	public class AccessControlSettings
	{
		private readonly ADM_WEBUI_ACCESSCONTROLTYPE_ENUM accessControlType;

		private ReadOnlyCollection<DirectoryObjectReference> allowedSpecificItems;

		private ReadOnlyCollection<DirectoryObjectReference> deniedSpecificItems;

		public ADM_WEBUI_ACCESSCONTROLTYPE_ENUM AccessControlType
		{
			get
			{
				return accessControlType;
			}
		}

		public ReadOnlyCollection<DirectoryObjectReference> AllowedSpecificItems
		{
			get
			{
				return allowedSpecificItems;
			}
		}

		public ReadOnlyCollection<DirectoryObjectReference> DeniedSpecificItems
		{
			get
			{
				return deniedSpecificItems;
			}
		}

		public AccessControlSettings(ADM_WEBUI_ACCESSCONTROLTYPE_ENUM accessControlType, DirectoryObjectReference[] allowedSpecificItems, DirectoryObjectReference[] deniedSpecificItems)
		{
			this.accessControlType = accessControlType;
			// Null arrays become empty collections, so neither list property is ever null.
			// ReadOnlyCollection wraps the caller's array rather than copying it, so later writes
			// to that array stay visible.
			this.allowedSpecificItems = new ReadOnlyCollection<DirectoryObjectReference>(allowedSpecificItems ?? Array.Empty<DirectoryObjectReference>());
			this.deniedSpecificItems = new ReadOnlyCollection<DirectoryObjectReference>(deniedSpecificItems ?? Array.Empty<DirectoryObjectReference>());
		}
	}
}
