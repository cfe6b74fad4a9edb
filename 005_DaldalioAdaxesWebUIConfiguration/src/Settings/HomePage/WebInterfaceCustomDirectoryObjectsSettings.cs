/*
 * Edits an ordered list of directory object entries backed by a configuration collection. Load
 * rebuilds the list with one entry settings object per collection element. Save clears the
 * collection and re-adds each entry's element after saving that entry, so the collection ends up
 * in the list's order. IsModified compares counts, then the DNs in order ignoring case, then each
 * entry's own state. Content and group settings each own one of these and bind it to their
 * element's Items.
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
	internal class WebInterfaceCustomDirectoryObjectsSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Working list exposed by Items; edits to it reach the collection only on Save.
		/// </summary>
		private List<WebInterfaceCustomDirectoryObjectSettings> objects;
		/// <summary>
		/// Null until ConfigurationObject is set; Load, Save and IsModified check for it first.
		/// </summary>
		private CustomDirectoryObjectElementCollection objectCollectionElement;

		public WebInterfaceCustomDirectoryObjectsSettings(string configurationType)
			: base(configurationType)
		{
			this.objects = new List<WebInterfaceCustomDirectoryObjectSettings>();
		}

		public IList<WebInterfaceCustomDirectoryObjectSettings> Items
		{
			get
			{
				return objects;
			}
		}

		public override object ConfigurationObject
		{
			get
			{
				return objectCollectionElement;
			}
			set
			{
				this.objectCollectionElement = value as CustomDirectoryObjectElementCollection;
				if (this.objectCollectionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectElementCollection));
				}
			}
		}

		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.objectCollectionElement);

			List<string> configurationDns = new List<string>();
			foreach (CustomDirectoryObjectElement customObjectElement in this.objectCollectionElement)
			{
				configurationDns.Add(customObjectElement.ObjectDN);
			}

			List<string> settingsDns = new List<string>();
			foreach (WebInterfaceCustomDirectoryObjectSettings customObjectSettings in this.objects)
			{
				settingsDns.Add(customObjectSettings.ObjectDN);
			}

			// Example: collection CN=A, CN=B against list CN=A gives counts 2 and 1, which reports
			// a change at once.
			if (settingsDns.Count != configurationDns.Count)
			{
				return true;
			}

			// Same count but a different order, such as CN=B, CN=A against CN=A, CN=B, also
			// reports a change.
			if (!configurationDns.SequenceEqual(settingsDns, StringComparer.OrdinalIgnoreCase))
			{
				return true;
			}

			// After the DNs match, entries with no bound element still report themselves as
			// modified.
			foreach (WebInterfaceCustomDirectoryObjectSettings customObjectSettings in this.objects)
			{
				if (customObjectSettings.IsModified())
				{
					return true;
				}
			}

			return false;
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.objectCollectionElement);

			// Previous entry settings are discarded and replaced with fresh ones bound to the
			// current elements.
			this.objects.Clear();

			foreach (CustomDirectoryObjectElement customObjectElement in this.objectCollectionElement)
			{
				WebInterfaceCustomDirectoryObjectSettings newCustomObjectSettings = new WebInterfaceCustomDirectoryObjectSettings(ConfigurationType);

				newCustomObjectSettings.ConfigurationObject = customObjectElement;

				newCustomObjectSettings.Load();

				this.objects.Add(newCustomObjectSettings);
			}
		}

		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.objectCollectionElement);

			// Clearing first means removed entries disappear from the collection and its order
			// follows the list.
			this.objectCollectionElement.Clear();

			foreach (WebInterfaceCustomDirectoryObjectSettings customObjectSettings in this.objects)
			{
				// Save runs before ConfigurationObject is read, because an entry without an
				// element creates one in Save.
				customObjectSettings.Save();

				objectCollectionElement.Add(customObjectSettings.ConfigurationObject as CustomDirectoryObjectElement);
			}
		}

		public override void CopyTo(object copy)
		{
		}
	}
}
