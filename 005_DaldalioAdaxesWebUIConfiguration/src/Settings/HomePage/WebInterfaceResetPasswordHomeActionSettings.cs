/*
 * Edits a reset-password home page action by wrapping a ResetPasswordHomeActionElement and handing
 * its Parameters to a nested HPAParametersSettings. Binding the element through
 * ConfigurationObject also binds the nested parameters. Load, Save and IsModified then run the
 * nested parameters first and the base class second.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceResetPasswordHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		HPAParametersSettings paramsSettings;
		ResetPasswordHomeActionElement configurationObject;

		public WebInterfaceResetPasswordHomeActionSettings(string configurationType)
			: base(configurationType)
		{
			this.paramsSettings = new HPAParametersSettings(configurationType);
		}

		public HPAParametersSettings ParametersSettings
		{
			get { return paramsSettings; }
			set { this.paramsSettings = value; }
		}

		#region WebInterfaceSettingsImpl implementation
		public override object ConfigurationObject
		{
			get
			{
				return this.configurationObject;
			}
			set
			{
				// A non-matching value is handed to the helper, and the explicit throw after it
				// makes sure the setter never continues with a null element.
				this.configurationObject = value as ResetPasswordHomeActionElement;
				if (this.configurationObject == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(ResetPasswordHomeActionElement));
					throw new InvalidOperationException();
				}

				// The parameters must be bound here, so that their later Load or Save works on
				// this element's Parameters.
				this.paramsSettings.ConfigurationObject = this.configurationObject.Parameters;
                
                base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.configurationObject == null)
			{
				// With no element attached, for example a new action not yet saved, the settings
				// always count as modified.
				return true;
			}
			if (this.paramsSettings.IsModified())
			{
				return true;
			}
			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

			this.paramsSettings.Load();

			base.Load();
		}

		public override void Save()
		{
            if (this.ConfigurationObject == null)
            {
                // Going through the setter also binds paramsSettings to the new element's
                // Parameters, so the Save below has a target.
                this.ConfigurationObject = new ResetPasswordHomeActionElement();
            }
            paramsSettings.Save();
			base.Save();
		}

		public override void CopyTo(object copy)
		{
			base.CopyTo(copy);
			// The cast throws if copy is not this same settings type.
			WebInterfaceResetPasswordHomeActionSettings rPswSettings = (WebInterfaceResetPasswordHomeActionSettings)copy;
			this.paramsSettings.CopyTo(rPswSettings.ParametersSettings);			
		}
		#endregion
	}
}
