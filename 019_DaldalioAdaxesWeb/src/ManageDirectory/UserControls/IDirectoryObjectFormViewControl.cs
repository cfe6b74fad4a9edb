using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Represents directory object control that has its modifications saved.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectFormViewControl : IDirectoryObjectControl
	{
		/// <summary>
		/// Occurs when the form is submitted.
		/// </summary>
		event EventHandler<DirectoryObjectOperationPerformedEventArgs> OperationPerformed;

		/// <summary>
		/// Occurs when the form is cancelled. No other events are raised after this one.
		/// </summary>
		event EventHandler Cancelled;

		/// <summary>
		/// Gets or sets the URL where users are redirected when the form is cancelled. Empty URL
		/// means that the control does nothing when the form is cancelled and users stay at it.
		/// </summary>
		string CancelUrl { get; set; }

		/// <summary>
		/// Gets or sets the message that should be displayed after successful modifications
		/// confirmation. If null or empty string, confirmation message is not displayed.
		/// </summary>
		string Confirmation { get; set; }

		/// <summary>
		/// Gets a collection of key-value pairs where keys are scheme property names and values
		/// correspond to initial property values before modifications.
		/// </summary>
		IDictionary<string, object> InitialModifications { get; }


		/// <summary>
		/// Gets or sets the text of the Save button.
		/// </summary>
		string SaveButtonText { get; set; }

		/// <summary>
		/// Sets which parts of the control are displayed.
		/// </summary>
		/// <param name="mode">The display mode.</param>
		void SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode);
	}
}
