/*
 * Wraps a delete-object home-page action element for editing. All shared target-object state lives
 * in the base class; this type only checks the element's type, reports a missing element as
 * modified, and creates an element on the first Save.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceDeleteObjectHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		private DeleteObjectHomeActionElement deleteObjectActionElement;

		public WebInterfaceDeleteObjectHomeActionSettings( string configurationType )
			: base( configurationType )
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return deleteObjectActionElement;
			}
			set
			{
				deleteObjectActionElement = value as DeleteObjectHomeActionElement;
				if( deleteObjectActionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( DeleteObjectHomeActionElement ) );
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if( deleteObjectActionElement == null )
			{
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( deleteObjectActionElement );

			base.Load();
		}

		public override void Save()
		{
			// A new element must be handed to the base before base.Save, so that the base writes
			// its values into it.
			if( deleteObjectActionElement == null )
			{
				deleteObjectActionElement = new DeleteObjectHomeActionElement();
				base.ConfigurationObject = deleteObjectActionElement;
			}

			base.Save();
		}
	}
}
