using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceCreateMailboxHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		/// <summary>
		/// Holds the typed element; the base class receives the same value.
		/// </summary>
		CreateExchangeMailboxHomeActionElement configurationObject = null;

		/// <summary>
		/// Gets or sets the parameters settings.
		/// </summary>
		/// <value>The parameters settings.</value>
		public HPAParametersSettings ParametersSettings { get; set; }

		#region Construction

		public WebInterfaceCreateMailboxHomeActionSettings( string configurationType )
			: base( configurationType )
		{
			this.ParametersSettings = new HPAParametersSettings( configurationType );
		}

		#endregion

		#region Implementation

		///<summary>
		/// Configuration object of the create mailbox home page action.
		///</summary>
		public override object ConfigurationObject
		{
			get
			{
				return this.configurationObject;
			}
			set
			{
				// The typed field is set before the check, so it is null when the value has the
				// wrong type.
				this.configurationObject = value as CreateExchangeMailboxHomeActionElement;

                if (this.configurationObject == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( CreateExchangeMailboxHomeActionElement ) );
					throw new InvalidOperationException();
				}


				// Parameters must be bound before the base setter runs, which receives the
				// original value.
				this.ParametersSettings.ConfigurationObject = this.configurationObject.Parameters;
				base.ConfigurationObject = value;

			}
		}


		/// <summary>
		/// Comparison of current and buffered settings.
		/// </summary>
		///<returns><c>true</c> if <see cref="WebInterfaceCreateMailboxHomeActionSettings"/> is modified</returns>
		public override bool IsModified()
		{
			// An unbound element is reported as modified.
			if ( this.configurationObject == null )
				return true;

			if ( this.ParametersSettings.IsModified() )
			{
				return true;
			}

			return base.IsModified();

		}


		/// <summary>
		/// Load configuration settings (Accept operation).
		/// </summary>
		/// <exception cref="InvalidOperationException"><c>InvalidOperationException</c>.</exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);
			// Parameters load before the base settings; Save keeps the same order.
			this.ParametersSettings.Load();
			base.Load();
		}


		/// <summary>
		/// Save configuration settings (Commit operation).
		/// </summary>
		public override void Save()
		{

            if (this.ConfigurationObject == null)
            {
                // Goes through the property setter, so a new element also rebinds the parameters
                // and the base settings before they save.
                this.ConfigurationObject = new CreateExchangeMailboxHomeActionElement();
            }
            this.ParametersSettings.Save();


			base.Save();
		}


		/// <summary>
		/// Copying.
		/// </summary>
		/// <param name="copy">copying object</param>
		public override void CopyTo( object copy )
		{
			base.CopyTo( copy );
			// A direct cast, so a copy target of another type throws here after the base copy has
			// already run.
			var dst = (WebInterfaceCreateMailboxHomeActionSettings)copy;
			this.ParametersSettings.CopyTo( dst.ParametersSettings );
		}

		#endregion
	}
}
