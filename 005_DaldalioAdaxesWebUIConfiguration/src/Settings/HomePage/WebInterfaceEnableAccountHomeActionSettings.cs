/*
 * Lets the enable-account home-page action be edited through the target-object settings base. This
 * class owns only the typed element reference, validates it in the ConfigurationObject setter, and
 * supplies a fresh element when Save runs without one.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceEnableAccountHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		private EnableAccountHomeActionElement enableAccountActionElement;

		public WebInterfaceEnableAccountHomeActionSettings( string configurationType )
			: base( configurationType )
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return enableAccountActionElement;
			}
			set
			{
				// The typed field is assigned before the check, so a rejected value leaves the
				// field null.
				enableAccountActionElement = value as EnableAccountHomeActionElement;
				if( enableAccountActionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( EnableAccountHomeActionElement ) );
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if( enableAccountActionElement == null )
			{
				// No element yet means unsaved state, which is reported as changed.
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( enableAccountActionElement );

			base.Load();
		}

		public override void Save()
		{
			if( enableAccountActionElement == null )
			{
				enableAccountActionElement = new EnableAccountHomeActionElement();
				base.ConfigurationObject = enableAccountActionElement;
			}

			base.Save();
		}
	}
}
