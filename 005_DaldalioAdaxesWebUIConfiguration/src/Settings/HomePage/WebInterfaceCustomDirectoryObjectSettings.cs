/*
 * Edits a single directory object entry, which consists of its distinguished name. Load copies
 * ObjectDN from the bound element, and Save writes it back, creating a new element if none is
 * bound. IsModified compares the two values, ignoring case. The objects collection settings create
 * one of these per element and read ConfigurationObject back after Save to refill the collection.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceCustomDirectoryObjectSettings : WebInterfaceSettingsImpl
	{
		private CustomDirectoryObjectElement customObjectElement;
		/// <summary>
		/// Working copy of the element's DN; it only reaches the element on Save.
		/// </summary>
		private string objectDN;

		public WebInterfaceCustomDirectoryObjectSettings(string configurationType)
			: base(configurationType)
		{
		}

		public string ObjectDN
		{
			get { return objectDN; }
			set { objectDN = value; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return customObjectElement;
			}
			set
			{
				this.customObjectElement = value as CustomDirectoryObjectElement;
				if (this.customObjectElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomDirectoryObjectElement));
				}
			}
		}

		public override bool IsModified()
		{
			if (this.customObjectElement == null)
			{
				// An unbound entry counts as changed.
				return true;
			}

			// Comparison ignores case, so CN=Alice against cn=alice counts as unchanged.
			return !StringComparer.OrdinalIgnoreCase.Equals(this.objectDN, this.customObjectElement.ObjectDN);
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.customObjectElement);

			this.objectDN = this.customObjectElement.ObjectDN;
		}

		public override void Save()
		{
			if (this.customObjectElement == null)
			{
				// The new element is only held here; the collection settings pick it up through
				// ConfigurationObject after calling Save.
				this.customObjectElement = new CustomDirectoryObjectElement();
			}

			this.customObjectElement.ObjectDN = this.objectDN;
		}

		public override void CopyTo(object copy)
		{
			// Null and targets of other types are both ignored.
			if (copy == null)
			{
				return;
			}

			WebInterfaceCustomDirectoryObjectSettings WebInterfaceCustomDirectoryObjectSettings = copy as WebInterfaceCustomDirectoryObjectSettings;
			if (WebInterfaceCustomDirectoryObjectSettings == null)
			{
				return;
			}

			WebInterfaceCustomDirectoryObjectSettings.ObjectDN = ObjectDN;
		}
	}
}
