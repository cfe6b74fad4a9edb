/*
 * Edits one titled group of directory objects. The title is kept through the resource helper,
 * keyed by the element's Title: Load resolves it to display text, and Save writes that text to the
 * resource rather than to the element. The group's objects are handled by a nested objects
 * settings object bound to the element's Items. When no element is bound, Save creates one and
 * binds its Items, which lets groups added in the editor be saved.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Is not a big hierarchy.")]
	internal class WebInterfaceCustomDirectoryObjectGroupSettings : WebInterfaceSettingsImpl
	{
		private CustomDirectoryObjectGroupElement groupElement;

		private WebInterfaceCustomDirectoryObjectsSettings objectsSettings;

		/// <summary>
		/// Holds resolved display text, not the element's Title value.
		/// </summary>
		private string title;

		public WebInterfaceCustomDirectoryObjectGroupSettings(string configurationType)
			: base(configurationType)
		{
			this.objectsSettings = new WebInterfaceCustomDirectoryObjectsSettings(configurationType);
		}

		public WebInterfaceCustomDirectoryObjectsSettings Objects
		{
			get { return objectsSettings; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return groupElement;
			}
			set
			{
				this.groupElement = value as CustomDirectoryObjectGroupElement;
				if (this.groupElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectElement));
				}

				// Rebinding on each assignment keeps the nested objects pointed at this element's
				// collection.
				objectsSettings.ConfigurationObject = this.groupElement.Items;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				CustomDirectoryObjectGroupElement ch = value as CustomDirectoryObjectGroupElement;
				if (ch == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectElement));
				}

				objectsSettings.DefaultConfigurationObject = ch.Items;

				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.groupElement == null)
			{
				// An unbound group counts as changed.
				return true;
			}

			// Objects are checked first. The title comparison ignores case, so Users against users
			// counts as unchanged.
			return this.objectsSettings.IsModified() ||
				!StringComparer.OrdinalIgnoreCase.Equals(this.title, ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, this.groupElement.Title));
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.groupElement);

			this.title = ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, this.groupElement.Title);

			this.objectsSettings.Load();
		}

		public override void Save()
		{
			if (this.groupElement == null)
			{
				this.groupElement = new CustomDirectoryObjectGroupElement();

				// The nested objects are rebound to the new element's Items so that their Save
				// fills this element's collection.
				objectsSettings.ConfigurationObject = this.groupElement.Items;
			}

			// The element's Title serves as the resource key; the text itself goes to the resource
			// store.
			ConfigurationResourceHelper.SetResourceString(this.ConfigurationType, this.groupElement.Title, this.title);

			this.objectsSettings.Save();
		}

		public override void CopyTo(object copy)
		{
			// A direct cast, so a target of another type throws InvalidCastException, and null
			// passes the cast but fails on the next line.
			WebInterfaceCustomDirectoryObjectGroupSettings groupSettingsCopy = (WebInterfaceCustomDirectoryObjectGroupSettings)copy;
			
			// The copy receives the title but an emptied object list; objects are not copied
			// across.
			groupSettingsCopy.Objects.Items.Clear();

			groupSettingsCopy.Title = this.Title;
		}
	}
}
