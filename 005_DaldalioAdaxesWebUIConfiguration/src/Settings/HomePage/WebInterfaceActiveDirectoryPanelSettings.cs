/*
 * Holds the editable state of a home-page panel: its content type, plus a nested custom-object
 * content settings object that mirrors the element's CustomObjectContent. Assigning
 * ConfigurationObject binds this object and the nested one, so it must happen before Load, Save or
 * IsModified, each of which checks for a bound element first. Load copies the element's values
 * into fields, Save writes them back, and IsModified compares the two. Each of them handles the
 * content type and then delegates to the nested content settings.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Is not a big hierarchy.")]
	internal class WebInterfaceActiveDirectoryPanelSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Null until ConfigurationObject is assigned; Load, Save and IsModified all require it.
		/// </summary>
		private ActiveDirectoryPanelElement panelElement;

		/// <summary>
		/// Working copy of the element's content type; it only reaches the element on Save.
		/// </summary>
		private ActiveDirectoryPanelContentType contentType;

		private WebInterfaceCustomDirectoryObjectContentSettings contentSettings;

		public WebInterfaceActiveDirectoryPanelSettings(string configurationType)
			: base(configurationType)
		{
			// Created once and rebound, not replaced, on each configuration assignment, so the
			// reference returned by CustomObjectContent stays the same object.
			this.contentSettings = new WebInterfaceCustomDirectoryObjectContentSettings(configurationType);
		}

		public ActiveDirectoryPanelContentType ContentType
		{
			get { return contentType; }
			set { contentType = value; }
		}

		public WebInterfaceCustomDirectoryObjectContentSettings CustomObjectContent
		{
			get { return contentSettings; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return panelElement;
			}

			set
			{
				// A value of another type casts to null and goes to the invalid-cast helper before
				// the nested binding below dereferences the element.
				this.panelElement = value as ActiveDirectoryPanelElement;
				if (this.panelElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ActiveDirectoryPanelElement));
				}

				contentSettings.ConfigurationObject = panelElement.CustomObjectContent;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				ActiveDirectoryPanelElement ch = value as ActiveDirectoryPanelElement;
				if (ch == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ActiveDirectoryPanelElement));
				}

				// Defaults go to the nested content settings first, then the base class records
				// the whole element.
				contentSettings.DefaultConfigurationObject = ch.CustomObjectContent;

				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.panelElement);

			// The nested content check only runs when the content type already matches, so a type
			// change short-circuits it.
			return this.contentType != this.panelElement.ContentType ||
				   this.contentSettings.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.panelElement);

			this.contentType = this.panelElement.ContentType;

			this.contentSettings.Load();
		}

		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.panelElement);

			this.panelElement.ContentType = this.contentType;

			this.contentSettings.Save();
		}

		public override void CopyTo(object copy)
		{
		}
	}
}
