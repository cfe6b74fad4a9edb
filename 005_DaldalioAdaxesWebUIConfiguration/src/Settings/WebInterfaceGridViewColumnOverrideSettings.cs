/*
 * Holds a per-usage override of a column's default visibility, adding the grid-view usage to the
 * inherited flag. The element set here is also passed to the base, so both classes refer to one
 * object and the base's IsModified compares against it.
 */
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	internal class WebInterfaceGridViewColumnOverrideSettings : WebInterfaceGridViewBaseColumnSettings
	{
		private DirectoryGridViewUsage usage;
		private DirectoryGridViewColumnOverrideElement overrideElement;

		public WebInterfaceGridViewColumnOverrideSettings( string configurationType )
			: base( configurationType )
		{
		}

		public DirectoryGridViewUsage Usage
		{
			get
			{
				return usage;
			}
			set
			{
				usage = value;
			}
		}

		public override object ConfigurationObject
		{
			get
			{
				return overrideElement;
			}
			set
			{
				overrideElement = value as DirectoryGridViewColumnOverrideElement;
				if( overrideElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( DirectoryGridViewColumnOverrideElement ) );
				}

				base.ConfigurationObject = value;
			}
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( overrideElement );

			usage = overrideElement.GridViewUsage;

			base.Load();
		}

		public override void Save()
		{
			if( overrideElement == null )
			{
				// Usage is written only when the element is created; for an existing element, a
				// changed Usage is not saved.
				overrideElement = new DirectoryGridViewColumnOverrideElement();
				overrideElement.GridViewUsage = usage;
				base.ConfigurationObject = overrideElement;
			}
			// The base sets the same property on the same element again, since
			// base.ConfigurationObject now refers to it.
			overrideElement.VisibleByDefault = displayByDefault;

			base.Save();
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceGridViewColumnOverrideSettings copyTarget = copy as WebInterfaceGridViewColumnOverrideSettings;
			if( copyTarget == null )
			{
				return;
			}

			copyTarget.usage = usage;

			base.CopyTo( copy );
		}
	}
}
