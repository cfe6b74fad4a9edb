using System;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceHomeActionSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// Unique per instance until Load replaces it with the stored id.
		/// </summary>
		internal Guid ActionId { get; private set; }

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebInterfaceHomeActionSettings"/> class. 
		/// </summary>
		/// <param name="configurationType">Type of the configuration</param>
		public WebInterfaceHomeActionSettings(string configurationType) : base(configurationType)
		{
			// New actions start enabled and with a fresh id.
			enabled = true;
			ActionId = Guid.NewGuid();
		}

		private HomeActionElement actionElement;
		private bool enabled;
		private string name;
		private string description;
		private string confirmation;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="WebInterfaceHomeActionSettings"/> is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return name; }
			set { name = value; }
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
		/// Gets or sets the confirmation.
		/// </summary>
		/// <value>The confirmation.</value>
		public string Confirmation
		{
			get { return confirmation; }
			set { confirmation = value; }
		}

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		/// <value>The configuration object.</value>
		public override object ConfigurationObject
		{
			get { return actionElement; }
			set
			{
				actionElement = value as HomeActionElement;
				if (actionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(HomeActionElement));
				}
			}
		}

		/// <summary>
		/// Determines whether this instance is modified.
		/// </summary>
		/// <returns><c>true</c> if this instance is modified; otherwise, <c>false</c>.</returns>
		public override bool IsModified()
		{
			if (actionElement == null)
			{
				return true;
			}

			if (actionElement.Enabled != enabled)
			{
				return true;
			}

			var cmp = StringComparer.Ordinal;
			if (!cmp.Equals(ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Name), name))
			{
				return true;
			}
			if (!cmp.Equals(ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Description), description))
			{
				return true;
			}
			if (!cmp.Equals(ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Confirmation), confirmation))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(actionElement);
			enabled = actionElement.Enabled;
			name = ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Name);
			description = ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Description);
			confirmation = ConfigurationResourceHelper.GetResourceString(ConfigurationType, actionElement.Confirmation);
			// Load takes the stored id, replacing the one made in the constructor.
			ActionId = actionElement.Id;
		}

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(actionElement);
			actionElement.Enabled = enabled;
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, actionElement.Name, name);
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, actionElement.Description, description);
			ConfigurationResourceHelper.SetResourceString(ConfigurationType, actionElement.Confirmation, confirmation);
			actionElement.Id = ActionId;
		}

		public override void CopyTo(object copy)
		{
			var settings = copy as WebInterfaceHomeActionSettings;
			if (settings == null)
			{
				return;
			}
			settings.enabled = enabled;
			settings.name = name;
			settings.description = description;
			settings.confirmation = confirmation;
			// The copy keeps the same id; call RegenerateActionId when it must be a separate
			// action.
			settings.ActionId = ActionId;
		}

		/// <summary>
		/// Gives this action a new identity, for example after copying it from another action.
		/// </summary>
		public void RegenerateActionId()
		{
			ActionId = Guid.NewGuid();
		}
	}
}
