/*
 * Edits a content element that holds a flat list of directory objects plus titled groups, each
 * with their own objects. The flat list is one nested objects settings object that is rebound to
 * the element's Items. Groups are instead rebuilt as a fresh list of group settings on every Load,
 * and written back on Save by clearing and refilling the element's Groups. IsModified checks the
 * groups (count, each group's own state, titles in order) before the flat objects.
 * ConfigurationObject must be assigned first, since Load, Save and IsModified check for a bound
 * element.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Is not a big hierarchy.")]
	internal class WebInterfaceCustomDirectoryObjectContentSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Null until ConfigurationObject is set; groups are read from it during Load, not during
		/// binding.
		/// </summary>
		private CustomDirectoryObjectContentElement contentElement;

		private WebInterfaceCustomDirectoryObjectsSettings objectsSettings;

		/// <summary>
		/// Replaced in content on each Load. Callers add, remove or reorder entries through Groups,
		/// and Save mirrors that order into the element.
		/// </summary>
		private List<WebInterfaceCustomDirectoryObjectGroupSettings> groupsSettings;

		public WebInterfaceCustomDirectoryObjectContentSettings(string configurationType)
			: base(configurationType)
		{
			this.groupsSettings = new List<WebInterfaceCustomDirectoryObjectGroupSettings>();
			this.objectsSettings = new WebInterfaceCustomDirectoryObjectsSettings(configurationType);
		}

		public WebInterfaceCustomDirectoryObjectsSettings Objects
		{
			get { return objectsSettings; }
		}

		public IList<WebInterfaceCustomDirectoryObjectGroupSettings> Groups
		{
			get { return groupsSettings; }
		}

		/// <summary>
		/// Returns true on the first difference found: a count mismatch, any group reporting its
		/// own change, or titles not matching position by position. For example, configuration
		/// titles A, B against settings titles B, A, with both groups unchanged, yields true
		/// because the order differs.
		/// </summary>
		private bool GroupsModified(IList<WebInterfaceCustomDirectoryObjectGroupSettings> settingsGroups, CustomDirectoryObjectGroupElementCollection configurationGroups)
		{
			// The count check comes before any resource lookups, so mismatched lengths cost
			// nothing further.
			if (settingsGroups.Count != configurationGroups.Count)
			{
				return true;
			}

			List<string> configurationGroupTitles = new List<string>();
			foreach (CustomDirectoryObjectGroupElement group in configurationGroups)
			{
				// Titles are resolved through the resource helper in the same way group settings
				// resolve them on Load, so display text is compared with display text.
				configurationGroupTitles.Add(ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, group.Title));
			}

			List<string> settingsGroupTitles = new List<string>();
			foreach (WebInterfaceCustomDirectoryObjectGroupSettings settingsGroup in settingsGroups)
			{
				// A group with no bound element reports itself as modified here, so newly added
				// groups always register as a change.
				if (settingsGroup.IsModified())
				{
					return true;
				}

				settingsGroupTitles.Add(settingsGroup.Title);
			}

			// Order matters and the default comparer is case-sensitive, whereas each group's own
			// title check ignores case.
			if (!configurationGroupTitles.SequenceEqual(settingsGroupTitles))
			{
				return true;
			}

			return false;
		}

		public override object ConfigurationObject
		{
			get
			{
				return contentElement;
			}
			set
			{
				this.contentElement = value as CustomDirectoryObjectContentElement;
				if (this.contentElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectContentElement));
				}

				// Only the flat objects are bound here; group settings are created and bound
				// during Load.
				objectsSettings.ConfigurationObject = this.contentElement.Items;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				CustomDirectoryObjectContentElement ch = value as CustomDirectoryObjectContentElement;
				if (ch == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectContentElement));
				}

				// Defaults reach only the flat objects and the base class; group settings receive
				// none.
				objectsSettings.DefaultConfigurationObject = ch.Items;

				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.contentElement);

			if (GroupsModified(this.groupsSettings, this.contentElement.Groups))
			{
				return true;
			}

			// The flat objects are checked only after the groups match.
			return this.objectsSettings.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.contentElement);

			this.objectsSettings.Load();

			// Clearing discards earlier group settings objects, so references taken from Groups
			// before Load no longer track the configuration.
			this.groupsSettings.Clear();

			foreach (CustomDirectoryObjectGroupElement groupElement in this.contentElement.Groups)
			{
				// Each group gets its own settings object, which is bound to its element and
				// loaded immediately.
				WebInterfaceCustomDirectoryObjectGroupSettings newGroupSettings = new WebInterfaceCustomDirectoryObjectGroupSettings(ConfigurationType);

				newGroupSettings.ConfigurationObject = groupElement;

				newGroupSettings.Load();

				this.groupsSettings.Add(newGroupSettings);
			}
		}

		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.contentElement);

			this.objectsSettings.Save();

			// Groups are replaced wholesale, so removed entries disappear and the element's order
			// follows the settings list.
			this.contentElement.Groups.Clear();

			foreach (WebInterfaceCustomDirectoryObjectGroupSettings groupSettings in this.groupsSettings)
			{
				// Save runs before ConfigurationObject is read, because a group without an element
				// creates one in its Save.
				groupSettings.Save();

				CustomDirectoryObjectGroupElement groupElement = groupSettings.ConfigurationObject as CustomDirectoryObjectGroupElement;

				if (groupElement != null)
				{
					this.contentElement.Groups.Add(groupElement);
				}
			}
		}

		public override void CopyTo(object copy)
		{
		}
	}
}
