/*
 * Adapts the disable-account home-page action element to the shared target-object settings base.
 * The setter rejects any other element type, and with no element attached IsModified returns true
 * while Load throws.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceDisableAccountHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		private DisableAccountHomeActionElement disableAccountActionElement;

		public WebInterfaceDisableAccountHomeActionSettings( string configurationType )
			: base( configurationType )
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return disableAccountActionElement;
			}
			set
			{
				disableAccountActionElement = value as DisableAccountHomeActionElement;
				if( disableAccountActionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( DisableAccountHomeActionElement ) );
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if( disableAccountActionElement == null )
			{
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			// Load requires an attached element; only Save can create one.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( disableAccountActionElement );

			base.Load();
		}

		public override void Save()
		{
			// On the first Save an empty element is created and passed to the base, which then
			// stores the shared target-object values in it.
			if( disableAccountActionElement == null )
			{
				disableAccountActionElement = new DisableAccountHomeActionElement();
				base.ConfigurationObject = disableAccountActionElement;
			}

			base.Save();
		}
	}
}
