using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	using Web = Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Represents the settings of the Home component of the Web Interface.
	/// </summary>
	internal class WebInterfaceHomeComponentSettings : WebInterfaceComponentSettings
	{
		/// <summary>
		/// Bound by the ConfigurationObject setter; Load, Save and IsModified throw while it is
		/// null.
		/// </summary>
		Web.HomeComponentElement homeComponentElement;

		bool activeDirectoryPaneVisible;
		bool businessUnitsPaneVisible;
		bool actionsPaneVisible;

		WebInterfaceHomeActionPanelSettings actionPanelSettings;
		WebInterfaceActiveDirectoryPanelSettings activeDirectoryPanelSettings;

		/// <summary>
		/// Initializes a new instance of <see cref="WebInterfaceHomeComponentSettings"/>.
		/// </summary>
		/// <param name="configurationType">Configuration type.</param>
		public WebInterfaceHomeComponentSettings(string configurationType)
			: base(configurationType)
		{
            // Child panel settings exist from construction, so the getters below never return null
            // even before a configuration element is assigned.
            actionPanelSettings = new WebInterfaceHomeActionPanelSettings(configurationType);
            activeDirectoryPanelSettings = new WebInterfaceActiveDirectoryPanelSettings(configurationType);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// Active Directory pane should be displayed.
		/// </summary>
		public bool ActiveDirectoryPaneVisible
		{
			get { return activeDirectoryPaneVisible; }
			set { activeDirectoryPaneVisible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// Business Units pane should be displayed.
		/// </summary>
		public bool BusinessUnitsPaneVisible
		{
			get { return businessUnitsPaneVisible; }
			set { businessUnitsPaneVisible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the
		/// Actions pane should be displayed.
		/// </summary>
		public bool ActionsPaneVisible
		{
			get { return actionsPaneVisible; }
			set { actionsPaneVisible = value; }
		}

		public WebInterfaceHomeActionPanelSettings ActionPanel
		{
			get { return actionPanelSettings; }
		}

		public WebInterfaceActiveDirectoryPanelSettings ActiveDirectoryPanel
		{
			get { return activeDirectoryPanelSettings; }
		}

		/// <summary>
		/// Gets or sets the configuration object.
		/// </summary>
		public override object ConfigurationObject
		{
			set
			{
				// Children are wired before the base setter, so by the time the base sees the
				// element the panels already point at its sub-elements.
				homeComponentElement = value as Web.HomeComponentElement;
                if (homeComponentElement == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.HomeComponentElement));
                }

				// The panel settings share sub-elements of this element, so saving them writes
				// into the same home component element.
				actionPanelSettings.ConfigurationObject = homeComponentElement.ActionPanel;
				activeDirectoryPanelSettings.ConfigurationObject = homeComponentElement.ActiveDirectoryPanel;
				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				// The default element is held only by the base and the children; this class keeps
				// no field for it.
				Web.HomeComponentElement defaultHomeComponentElement = value as Web.HomeComponentElement;

                if (defaultHomeComponentElement == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.HomeComponentElement));
                }

				actionPanelSettings.DefaultConfigurationObject = defaultHomeComponentElement.ActionPanel;
				activeDirectoryPanelSettings.DefaultConfigurationObject = defaultHomeComponentElement.ActiveDirectoryPanel;
				base.DefaultConfigurationObject = value;
			}
		}

		/// <summary>
		/// Checks whether the settings have been modified.
		/// </summary>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(homeComponentElement);

			// Pane flags are compared first because they are cheap; the first difference ends the
			// check without touching the panels.
			if (homeComponentElement.ActiveDirectoryVisible != activeDirectoryPaneVisible)
			{
				return true;
			}

			if (homeComponentElement.BusinessUnitsVisible != businessUnitsPaneVisible)
			{
				return true;
			}

			if (homeComponentElement.ActionsVisible != actionsPaneVisible)
			{
				return true;
			}

			// A change inside either panel counts as a change of the whole component.
			if (actionPanelSettings.IsModified() || activeDirectoryPanelSettings.IsModified())
			{
				return true;
			}

			return base.IsModified();
		}

		/// <summary>
		/// Applies settings from configuration element.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(homeComponentElement);

			// Pane flags are copied before the panels load, but neither step depends on the other.
			activeDirectoryPaneVisible = homeComponentElement.ActiveDirectoryVisible;
			businessUnitsPaneVisible = homeComponentElement.BusinessUnitsVisible;
			actionsPaneVisible = homeComponentElement.ActionsVisible;

			actionPanelSettings.Load();
			activeDirectoryPanelSettings.Load();

			base.Load();
		}

		/// <summary>
		/// Applies settings to configuration element.
		/// </summary>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(homeComponentElement);

			// Save writes straight into the bound element, so nothing persists unless the caller
			// stores that element afterwards.
			homeComponentElement.ActiveDirectoryVisible = activeDirectoryPaneVisible;
			homeComponentElement.BusinessUnitsVisible = businessUnitsPaneVisible;
			homeComponentElement.ActionsVisible = actionsPaneVisible;

			actionPanelSettings.Save();
			activeDirectoryPanelSettings.Save();

			base.Save();
		}
	}
}
