using System;
using Daldalio.Adaxes.Utils;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Core
{
	/// <summary>
	/// Defines the event arguments of the <see cref="ControlResolver.ResolveControl"/> event. 
	/// </summary>
	public class ResolveControlEventArgs : EventArgs
	{
		/// <summary>
		/// The ID is stored as given. Null or empty is not rejected here.
		/// </summary>
		private string controlID;
		private Control control;

		/// <summary>
		/// Initializes a new instance of ResolveControlEventArgs class.
		/// </summary>
		/// <param name="controlId">The ID of the resolved control.</param>
		public ResolveControlEventArgs(string controlId)
		{
			controlID = controlId;
		}

		/// <summary>
		/// Gets the target control's ID.
		/// </summary>
		/// <value>The target control's ID.</value>
		public string ControlID
		{
			get
			{
				return controlID;
			}
		}

		/// <summary>
		/// Gets or sets the resolved control.
		/// </summary>
		/// <value>The resolved control.</value>
		public Control Control
		{
			get
			{
				return control;
			}
			// This starts as null. A handler assigns the control that matches ControlID. If it
			// stays null, nothing was resolved.
			set
			{
				control = value;
			}
		}
	}
}
