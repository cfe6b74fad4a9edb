/*
 * Extends the section settings with an edit-button flag and nested Office 365 property settings
 * bound to the section element's Office365Properties child. Each operation runs on this level, on
 * the base section and on the nested properties, so binding, loading, saving and copying keep all
 * three in step.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// The settings of o365section.
	/// </summary>
	internal sealed class WebInterfaceO365SectionSettings : WebInterfaceSectionSettings
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebInterfaceO365SectionSettings"/> class.
		/// </summary>
		/// <param name="configurationType">
		/// Type of the configuration.
		/// </param>
		public WebInterfaceO365SectionSettings(string configurationType)
			: base(configurationType)
		{
			Initialize(configurationType);
		}

		/// <summary>
		/// Sections of this kind start hidden, unlike the base default, and take their edit-button
		/// default from a fresh element.
		/// </summary>
		private void Initialize(string configurationType)
		{
			HiddenByDefault = true;
			var instance = new DirectoryObjectO365SectionElement();
			ShowEditButton = instance.ShowEditButton;
			Properties = new WebInterfaceO365PropertiesSettings(configurationType);
		}

		internal bool ShowEditButton { get; set; }
		internal WebInterfaceO365PropertiesSettings Properties { get; set; }

		private DirectoryObjectO365SectionElement configElement;

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>
		/// The configuration object.
		/// </value>
		public override object ConfigurationObject
		{
			get
			{
				return configElement;
			}
			set
			{
				configElement = value as DirectoryObjectO365SectionElement;

				if (configElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectO365SectionElement));
					// This extra throw keeps the setter from continuing with a null element if the
					// helper returns.
					throw new InvalidOperationException();
				}

				// The base binding comes first, then the nested properties are bound to the child
				// element, so the same element drives all levels.
				base.ConfigurationObject = value;
				Properties.ConfigurationObject = configElement.Office365Properties;
			}
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is modified; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsModified()
		{
			if (configElement == null)
			{
				return true;
			}

			if (base.IsModified())
			{
				return true;
			}

			if (ShowEditButton != configElement.ShowEditButton)
			{
				return true;
			}

			if (Properties.IsModified())
			{
				return true;
			}

			return false;
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configElement);
			// The whole chain down to Licenses is checked before any value changes, so a missing
			// child fails without a partial load.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configElement.Office365Properties);
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configElement.Office365Properties.Licenses);
			ShowEditButton = configElement.ShowEditButton;
			Properties.Load();

			base.Load();
		}

		public override void Save()
		{
			if (configElement == null)
			{
				// Going through the setter rather than the field also binds the base section and
				// the nested properties to the new element.
				ConfigurationObject = new DirectoryObjectO365SectionElement();
			}

			((DirectoryObjectO365SectionElement)ConfigurationObject).ShowEditButton = ShowEditButton;
			Properties.Save();

			base.Save();
		}

		public override void CopyTo(object copy)
		{
			var result = copy as WebInterfaceO365SectionSettings;

			if (result == null)
			{
				return;
			}

			result.ShowEditButton = ShowEditButton;
			Properties.CopyTo(result.Properties);

			base.CopyTo(copy);
		}
	}
}
