/*
 * Rewrites a type configuration's mouseover popup settings, keeping each entry but rebuilding some
 * with a null third constructor argument. Fixed lists decide for well-known types; any other type
 * is rebuilt only when its browsing settings mark it as a container. The overall Enabled flag is
 * carried over unchanged.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Web.Common.Configuration.Browsing;

	public class MouseoverPopupSettingsModifier : WebUIConfigurationModifier
	{
		private const string id = "MouseoverPopupSettingsModifier";	

		public override string Id
		{
			get
			{
				return id;
			}
		}

		public override void ModifyConfiguration(WebUIConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			var typeConfig = configuration as WebUITypeConfiguration;
			// Configurations that are not type configurations are left untouched.
			if (typeConfig == null)
			{
				return;
			}

			// Copied to an array so Array.Find can search browsing types below.
			var browseSettings = new BrowsingObjectTypeSettings[typeConfig.BrowsingFilterOptionsSettings.ObjectTypes.Count];
			typeConfig.BrowsingFilterOptionsSettings.ObjectTypes.CopyTo(browseSettings, 0);

			List<MouseoverPopupSettingsForObjectType> newPopupSetting = new List<MouseoverPopupSettingsForObjectType>();
			foreach (var popupSetting in typeConfig.MouseoverPopupSettings.Settings)
			{
				// These types keep their popup setting unchanged.
				if (string.Equals("user", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("contact", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("computer", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("adm-LinkedMailbox", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("adm-RoomMailbox", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("adm-EquipmentMailbox", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase))
				{
					newPopupSetting.Add(popupSetting);
				}
				else if (string.Equals("group", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("adm-BusinessUnit", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase) ||
					string.Equals("container", popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase))
				{
					newPopupSetting.Add(new MouseoverPopupSettingsForObjectType(popupSetting.Enabled, popupSetting.ObjectType, null));
				}
				else 
				{
					// Other types are matched case-insensitively against browsing settings; the
					// first match decides.
					var matchedSetting = Array.Find(browseSettings, browseSetting => string.Equals(browseSetting.ObjectType, popupSetting.ObjectType, StringComparison.OrdinalIgnoreCase));
					if (matchedSetting != null)
					{
						if (matchedSetting.IsContainer)
						{
							newPopupSetting.Add(new MouseoverPopupSettingsForObjectType(popupSetting.Enabled, popupSetting.ObjectType, null));
						}
						else 
						{
							newPopupSetting.Add(popupSetting);
						}
					}
					else
					{
						// Types with no browsing settings keep their popup setting unchanged.
						newPopupSetting.Add(popupSetting);
					}
				}
			} 

			// Replaces the whole MouseoverPopupSettings object; entry order matches the original.
			typeConfig.MouseoverPopupSettings = new MouseoverPopupSettings(typeConfig.MouseoverPopupSettings.Enabled, newPopupSetting.ToArray());
		}
	}
}
