/*
 * Base class for grid-view column settings. It holds only whether a column is shown by default and
 * syncs that flag with the VisibleByDefault value of an attached column element.
 */
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceGridViewBaseColumnSettings : WebInterfaceSettingsImpl
	{
		private GridViewColumnBaseElement baseColumnElement;

		/// <summary>
		/// Protected so that subclasses can write the edited value into their own element during
		/// Save.
		/// </summary>
		protected bool displayByDefault;

		public WebInterfaceGridViewBaseColumnSettings( string configurationType )
			: base( configurationType )
		{
			displayByDefault = false;
		}

		public bool DisplayByDefault
		{
			get
			{
				return displayByDefault;
			}
			set
			{
				displayByDefault = value;
			}
		}


		public override object ConfigurationObject
		{
			get
			{
				return baseColumnElement;
			}
			set
			{
				baseColumnElement = value as GridViewColumnBaseElement;
				if( baseColumnElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof( GridViewColumnBaseElement ) );
				}
			}
		}

		public override bool IsModified()
		{
			if( baseColumnElement == null )
			{
				return true;
			}

			// Only the visibility flag is compared.
			return displayByDefault != baseColumnElement.VisibleByDefault;
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( baseColumnElement );

			displayByDefault = baseColumnElement.VisibleByDefault;
		}

		public override void Save()
		{
			// Unlike the subclasses, this Save never creates an element, so a subclass must attach
			// one through ConfigurationObject before calling base.Save.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( baseColumnElement );

			baseColumnElement.VisibleByDefault = displayByDefault;
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceGridViewBaseColumnSettings copyTarget = copy as WebInterfaceGridViewBaseColumnSettings;
			if( copyTarget == null )
			{
				return;
			}

			// Only the flag is copied; the target keeps its own element.
			copyTarget.displayByDefault = displayByDefault;
		}
	}
}
