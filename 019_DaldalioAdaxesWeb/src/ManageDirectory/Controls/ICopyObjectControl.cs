using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using System;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a dialog box that allows to copy a directory object.
	/// </summary>
	public interface ICopyObjectControl : IView2 
	{
		/// <summary>
		/// Occurs when a directory object was created or the operation was cancelled.
		/// </summary>
		event EventHandler<DirectoryObjectOperationPerformedEventArgs> OperationPerformed;

		/// <summary>
		/// Occurs when the logic says that the copying is cancelled.
		/// </summary>
		event EventHandler Cancelled;

		/// <summary>
		/// Gets or sets the text that is shown to a user before the
		/// object is actually copied.
		/// </summary>
		string Confirmation { get; set; }

		/// <summary>
		/// Gets an internal state of the control.
		/// </summary>
		CopyObjectControlState CurrentState { get; }

		/// <summary>
		/// Gets or sets options of displaying the select target container view.
		/// </summary>
		ContainerSelectionInfo TargetContainerSelectionInfo { get; set; }

		/// <summary>
		/// Gets or sets a custom form view element to be used
		///  instead of a global one for the current operation.
		/// </summary>
		DirectoryObjectFormViewElement CustomFormViewElement { get; set; }

		/// <summary>
		/// Gets a dictionary that maps schema attributes names to the default values
		/// to be used when creating an object.
		/// </summary>
		IDictionary<string, object> DefaultValues { get; }

		/// <summary>
		/// Gets or sets the source object which is used to copy DirectoryObject
		/// properties.
		/// </summary>
		BoundDirectoryObjectInfo SourceObjectInfo { get; set; }
	}
}
