/*
 * Binds one manage-group-membership home action element to editable settings and hands its two
 * child parts, group selection info and parameters, to their own settings objects. Setting
 * ConfigurationObject or DefaultConfigurationObject casts the element, gives each child its
 * matching sub-element, then passes the element to the base. Load, Save, IsModified and CopyTo
 * each act on the two children first and on the base last. ConfigurationObject must be set before
 * Load, while Save creates a fresh element when none is bound.
 */
using System;
using HomeConfiguration = Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	using Web = Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Represents the "Manage group membership" home action.
	/// </summary>
	internal class WebInterfaceManageGroupMembershipHomeActionSettings : WebInterfaceHomeActionSettings
	{
		/// <summary>
		/// Null until ConfigurationObject is set or Save creates an element, and IsModified treats
		/// null as modified.
		/// </summary>
		HomeConfiguration.ManageGroupMembershipHomeActionElement configurationObject;

		WebInterfaceGroupSelectionInfoSettings groupSelectionSettings;
		WebInterfaceManageGroupMembershipHomeActionParametersSettings parameters;

		public WebInterfaceManageGroupMembershipHomeActionSettings(string configurationType)
			: base(configurationType)
		{
			// The children are created once here and kept for the life of this object; later
			// bindings only change which element they point to.
			groupSelectionSettings = new WebInterfaceGroupSelectionInfoSettings(configurationType);
			parameters = new WebInterfaceManageGroupMembershipHomeActionParametersSettings(configurationType);
		}

		public WebInterfaceGroupSelectionInfoSettings GroupSelectionInfoSettings
		{
			get { return groupSelectionSettings; }
		}

		public WebInterfaceManageGroupMembershipHomeActionParametersSettings Parameters
		{
			get { return parameters; }
		}

		public override object ConfigurationObject
		{
			get { return configurationObject; }
			set
			{
				configurationObject = value as Web.Home.ManageGroupMembershipHomeActionElement;
                if (configurationObject == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.Home.ManageGroupMembershipHomeActionElement));
					// Reached only if the helper returns, and it keeps the setter from using a
					// null element below.
					throw new InvalidOperationException();
                }

				// The children are bound before the base, so they point at sub-elements of the
				// same element the base receives.
				groupSelectionSettings.ConfigurationObject = configurationObject.GroupSelectionInfo;
				parameters.ConfigurationObject = configurationObject.Parameters;

				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				Web.Home.ManageGroupMembershipHomeActionElement defaultConfigurationObject =
					value as Web.Home.ManageGroupMembershipHomeActionElement;

                if (defaultConfigurationObject == null)
                {
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.Home.ManageGroupMembershipHomeActionElement));
					throw new InvalidOperationException();
                }

				groupSelectionSettings.DefaultConfigurationObject = defaultConfigurationObject.GroupSelectionInfo;
				parameters.DefaultConfigurationObject = defaultConfigurationObject.Parameters;

				base.DefaultConfigurationObject = value;
			}
		}

		/// <summary>
		/// Checks whether the settings have been modified.
		/// </summary>
		/// <returns><b>true</b> if the settings were modified.</returns>
		public override bool IsModified()
		{
            // An unbound instance has nothing to compare against, so it is reported as changed,
            // which leads a caller to Save and so to creating the element.
            if (configurationObject == null)
            {
                return true;
            }

            if (groupSelectionSettings.IsModified())
            {
                return true;
            }

            if (parameters.IsModified())
            {
                return true;
            }

            if (base.IsModified())
            {
                return true;
            }

			return false;
		}

		/// <summary>
		/// Applies settings from configuration element.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

			groupSelectionSettings.Load();
			parameters.Load();

			base.Load();
		}

		/// <summary>
		/// Applies settings to configuration element.
		/// </summary>
		public override void Save()
		{
            if (configurationObject == null)
            {
				// Assigning through the property rather than the field alone rebinds both children
				// to the new element's sub-elements, so their Save calls write into it.
				configurationObject = new HomeConfiguration.ManageGroupMembershipHomeActionElement();
				ConfigurationObject = configurationObject;
			}

			groupSelectionSettings.Save();
			parameters.Save();

			base.Save();
		}

		/// <summary>
		/// Provides copy of the current settings instance.
		/// </summary>
		/// <param name="copy">Destination object.</param>
		public override void CopyTo(object copy)
		{
			WebInterfaceManageGroupMembershipHomeActionSettings copySettings = copy as WebInterfaceManageGroupMembershipHomeActionSettings;

            // A destination of another type is ignored and nothing is copied, not even base state.
            if (copySettings == null)
            {
				return;
			}

			this.groupSelectionSettings.CopyTo(copySettings.groupSelectionSettings);
			this.parameters.CopyTo(copySettings.parameters);

			base.CopyTo(copy);
		}
	}
}
