using System;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// The web interface section settings.
	/// </summary>
	internal class WebInterfaceSectionSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Title and description are localized strings looked up through the key held in this
		/// element.
		/// </summary>
		protected DirectoryObjectSectionElement configurationObject;
		protected bool hiddenByDefault;
		protected string title;
		protected string description;
		/// <summary>
		/// Ordinal comparison: text that differs only in case or culture counts as changed.
		/// </summary>
		private readonly StringComparer cmp = StringComparer.Ordinal;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebInterfaceSectionSettings"/> class. 
		/// </summary>
		/// <param name="configurationType">Type of the configuration</param>
		public WebInterfaceSectionSettings(string configurationType) : base(configurationType)
		{
			// New sections start visible until loaded or told otherwise.
			hiddenByDefault = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether [hidden by default].
		/// </summary>
		/// <value><c>true</c> if [hidden by default]; otherwise, <c>false</c>.</value>
		public bool HiddenByDefault
		{
			get { return hiddenByDefault; }
			set { hiddenByDefault = value; }
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>The configuration object.</value>
		public override object ConfigurationObject
		{
			get { return configurationObject; }
			set
			{
				configurationObject = value as DirectoryObjectSectionElement;
				if (configurationObject == null)
				{
					// Unlike sibling classes there is no throw after the helper, so a wrong type
					// leaves the field null.
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectSectionElement));
				}
			}
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns><c>true</c> if this instance is modified; otherwise, <c>false</c>.</returns>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

			// Compares the resolved text for the current configuration type, not the stored
			// resource key.
			if (!cmp.Equals(ConfigurationResourceHelper.GetResourceString(
				ConfigurationType, configurationObject.Title), title))
			{
				return true;
			}

			if (!cmp.Equals(ConfigurationResourceHelper.GetResourceString(
				ConfigurationType, configurationObject.Description), description))
			{
				return true;
			}

			return configurationObject.HiddenByDefault != hiddenByDefault;
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
			hiddenByDefault = configurationObject.HiddenByDefault;
			title = ConfigurationResourceHelper.GetResourceString(ConfigurationType, configurationObject.Title);
			description = ConfigurationResourceHelper.GetResourceString(ConfigurationType, configurationObject.Description);
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
			configurationObject.HiddenByDefault = hiddenByDefault;
			// Writes the text into the resources under the element's existing key; the key itself
			// is not changed.
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, configurationObject.Title, title);
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, configurationObject.Description, description);
		}

		/// <summary>
		/// Copies values only; the bound element and configuration type stay with each instance.
		/// </summary>
		public override void CopyTo(object copy)
		{
			var settings = copy as WebInterfaceSectionSettings;
			if (settings == null)
			{
				return;
			}
			settings.hiddenByDefault = hiddenByDefault;
			settings.title = title;
			settings.description = description;
		}
	}
}
