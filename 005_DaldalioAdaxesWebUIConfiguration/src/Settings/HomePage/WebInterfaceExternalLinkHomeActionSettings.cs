/*
 * Editable settings for a home action that links to an external URL, with a flag for opening it in
 * a new window, on top of the general home action settings. Binding casts the element and forwards
 * it to the base class. Load copies the URL and flag into fields, and Save writes them back,
 * creating and binding an element if none is bound. IsModified and CopyTo cover both fields before
 * deferring to the base class.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceExternalLinkHomeActionSettings : WebInterfaceHomeActionSettings
	{
		private ExternalLinkHomeActionElement linkToUrlActionElement;
		/// <summary>
		/// Working copies of the element's values; they only reach the element on Save.
		/// </summary>
		private string externalUrl;
		private bool openInNewWindow;

		public WebInterfaceExternalLinkHomeActionSettings(string configurationType)
			: base(configurationType)
		{
		}

		public string ExternalUrl
		{
			get { return externalUrl; }
			set { externalUrl = value; }
		}

		public bool OpenInNewWindow
		{
			get { return openInNewWindow; }
			set { openInNewWindow = value; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return linkToUrlActionElement;
			}
			set
			{
				this.linkToUrlActionElement = value as ExternalLinkHomeActionElement;
				if (this.linkToUrlActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ExternalLinkHomeActionElement));
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.linkToUrlActionElement == null)
			{
				// An unbound action has nothing stored and counts as changed.
				return true;
			}

			// URLs are compared by exact ordinal value, so values differing only in letter case
			// count as changed. Any field difference short-circuits before the base comparison.
			return !StringComparer.Ordinal.Equals(this.externalUrl, this.linkToUrlActionElement.ExternalUrl) ||
				this.openInNewWindow != this.linkToUrlActionElement.OpenInNewWindow ||
				base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.linkToUrlActionElement);

			this.externalUrl = this.linkToUrlActionElement.ExternalUrl;
			this.openInNewWindow = this.linkToUrlActionElement.OpenInNewWindow;

			base.Load();
		}

		public override void Save()
		{
			if (this.linkToUrlActionElement == null)
			{
				// The new element is bound through the base class so that base.Save writes into
				// the same element.
				this.linkToUrlActionElement = new ExternalLinkHomeActionElement();

				base.ConfigurationObject = this.linkToUrlActionElement;
			}

			this.linkToUrlActionElement.ExternalUrl = this.externalUrl;
			this.linkToUrlActionElement.OpenInNewWindow = openInNewWindow;

			base.Save();
		}

		public override void CopyTo(object copy)
		{
			// Only copies into another instance of this type; anything else is ignored.
			WebInterfaceExternalLinkHomeActionSettings WebInterfaceExternalLinkHomeActionSettings = copy as WebInterfaceExternalLinkHomeActionSettings;
			if (WebInterfaceExternalLinkHomeActionSettings == null)
			{
				return;
			}

			WebInterfaceExternalLinkHomeActionSettings.externalUrl = this.externalUrl;
			WebInterfaceExternalLinkHomeActionSettings.openInNewWindow = this.openInNewWindow;

			base.CopyTo(copy);
		}
	}
}
