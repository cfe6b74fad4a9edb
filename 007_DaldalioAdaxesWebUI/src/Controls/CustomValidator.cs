/*
 * Decides whether the validated control's value is valid by raising a server-side event, and can
 * also hand a named client-side function to the client script. EvaluateIsValid reads the control's
 * value, accepts blank input unless ValidateEmptyText is set, and otherwise raises ServerValidate
 * through OnServerValidate. If no handler is attached, the value counts as valid.
 * AddClientScriptParameters passes the client function settings on as init parameters, and both
 * properties are kept in view state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	[ AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal ),
	AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal ),
	]
	public class CustomValidator: BaseValidator
	{
		/// <summary>
		/// Key under which ServerValidate handlers are stored in the control's Events list.
		/// </summary>
		private static readonly object eventKeyServerValidate = new object();

		#region Properties

		[ DefaultValue("")]
		public string ClientValidationFunction
		{
			get{ return ViewStateAccessor.GetValue<string>( "ClientValidationFunction", string.Empty ); }
			set{ ViewStateAccessor.SetValue<string>( "ClientValidationFunction", value ); }
		}

		[ DefaultValue(false)]
		public bool ValidateEmptyText
		{
			get{ return ViewStateAccessor.GetValue<bool>( "ValidateEmptyText", false ); }
			set{ ViewStateAccessor.SetValue<bool>( "ValidateEmptyText", value ); }
		}

		#endregion

		#region Overrides of BaseValidator properties

		protected override string ClientScriptValidationFunction
		{
			get
			{
				// Fixed client entry point, the same whatever ClientValidationFunction holds; that
				// name travels separately as an init parameter.
				return "Daldalio.Adaxes.CustomValidator._validate";
			}
		}

		#endregion

		#region Events

		public event ServerValidateEventHandler ServerValidate
		{
			add{ Events.AddHandler( eventKeyServerValidate, value ); }
			remove{ Events.RemoveHandler(eventKeyServerValidate, value); }
		}

		#endregion

		#region Overriden methods
		protected
		override void	AddClientScriptParameters( IDictionary<string, object> initParameters )
		{
			if( initParameters == null )
				throw new ArgumentNullException( "initParameters" );
			base.AddClientScriptParameters( initParameters );

			// validateemptytext is sent only when a client function is named, so with an empty
			// name neither parameter is added.
			if( !string.IsNullOrEmpty( ClientValidationFunction ) )
			{
				initParameters.Add( "clientvalidationfunction", ClientValidationFunction );
				if( ValidateEmptyText )
					initParameters.Add( "validateemptytext", true );
			}
		}

		protected
		override bool EvaluateIsValid()
		{
			string controlToValidate = this.ControlToValidate;
			string value = string.Empty;
			if( controlToValidate.Length > 0 )
				value = GetControlValidationValue( controlToValidate );

			// Whitespace-only text counts as empty: "  " trims to length 0, so the result is true
			// without raising the event unless ValidateEmptyText is true.
			if( ( value == null || value.Trim().Length == 0 ) && ! this.ValidateEmptyText )
			{
				return true;
			}

			// Starts as invalid, so a handler must set IsValid to true for the value to pass.
			ServerValidateEventArgs args = new ServerValidateEventArgs( value, false );
			OnServerValidate( args );
			return args.IsValid;
		}

		#endregion

		protected
		virtual
		void	OnServerValidate( ServerValidateEventArgs args )
		{
			if( args == null )
				throw new ArgumentNullException( "args" );

			// Without any handler the value is treated as valid rather than left failing.
			ServerValidateEventHandler handler = Events[eventKeyServerValidate] as ServerValidateEventHandler;
			if( handler != null )
				handler( this, args );
			else
				args.IsValid = true;
		}
	}
}
