/*
 * Rewrites the mouse-over popup settings of a Web UI configuration snapshot. Groups, business
 * units, containers and any type that the browsing filter settings mark as a container keep only
 * their enabled flag and object type. Other types, including those missing from the browse
 * settings, keep their settings unchanged. Snapshots that are not WebUITypeConfigurationSnapshot
 * are returned untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// This modifier resets the mouse-over popup settings for group, business unit
	/// and container object types to their enabled state only.
	/// </summary>
	public class MouseoverPopupSettingsModifier : WebUIConfigurationSnapshotModifier
	{
		private const string id = "MouseoverPopupSettingsModifier";

		/// <inheritdoc/>
		public override string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Replaces mouse-over popup object type settings for groups, business units, containers
		/// and object types that are containers in browse settings with settings that keep only the enabled state.
		/// </summary>
		/// <param name="configuration">
		/// The configuration snapshot that will be modified.
		/// </param>
		public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			// Only typed snapshots carry browse and popup settings, so any other snapshot type is
			// left as it is.
			WebUITypeConfigurationSnapshot config = configuration as WebUITypeConfigurationSnapshot;
			if (config == null)
				return;

			// The browse settings are copied into an array so that Array.Find can search them once
			// for each popup setting.
			BrowsingObjectTypeSettings[] browsesettings =
				new BrowsingObjectTypeSettings[config.BrowsingFilterOptionsSettings.ObjectTypes.Count];
			config.BrowsingFilterOptionsSettings.ObjectTypes.CopyTo(browsesettings, 0);

			List<MouseoverPopupSettingsForObjectType> itemstokeep = new List<MouseoverPopupSettingsForObjectType>();
			foreach (MouseoverPopupSettingsForObjectType popupSetting in config.MouseoverPopupSettings.Settings)
			{
				// These types are kept as they are, even if the browse settings mark them as
				// containers. Matching ignores case, so "User" counts as "user".
				if (string.Equals(popupSetting.ObjectType, "user", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "contact", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "computer", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
				{
					itemstokeep.Add(popupSetting);
					continue;
				}

				if (string.Equals(popupSetting.ObjectType, "group", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "adm-BusinessUnit", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(popupSetting.ObjectType, "container", StringComparison.OrdinalIgnoreCase))
				{
					// The entry is rebuilt with a null third argument, so only Enabled and
					// ObjectType carry over.
					itemstokeep.Add(new MouseoverPopupSettingsForObjectType(popupSetting.Enabled,
						popupSetting.ObjectType, null));
					continue;
				}

				// Finds the first browse entry whose ObjectType matches, ignoring case. For
				// example, a custom type whose browse entry has IsContainer true is rebuilt the
				// same way as a group.
				BrowsingObjectTypeSettings found = Array.Find(browsesettings, delegate(BrowsingObjectTypeSettings browseSetting)
				{
					return string.Equals(browseSetting.ObjectType, popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase);
				});

				if (found != null)
				{
					if ((found.IsContainer))
					{
						itemstokeep.Add(new MouseoverPopupSettingsForObjectType(popupSetting.Enabled, popupSetting.ObjectType, null));
					}
					else
					{
						itemstokeep.Add(popupSetting);
					}
				}
				else
				{
					itemstokeep.Add(popupSetting);
				}
			}

			// Entries keep their original order, and the section-wide Enabled value is carried
			// over.
			config.MouseoverPopupSettings = new MouseoverPopupSettings(config.MouseoverPopupSettings.Enabled,
				itemstokeep.ToArray());
		}
	}
}
