using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Specifies interaction with the underlying user control that contains a
	/// <see cref="DirectoryObjectFormView"/>.
	/// </summary>
	public abstract class DirectoryObjectFormViewControlPresenter : DirectoryObjectControlPresenter
	{
		/// <summary>Interface that allows to work with complex property grids.</summary>
		internal interface _IDirectoryObjectFormViewControl : IDirectoryObjectFormViewControl
		{
			/// <summary>
			/// <see cref="IDirectoryObjectFormViewControl.FormView"/> interface.
			/// </summary>
			new IDirectoryObjectFormView FormView { get; }

			/// <summary>
			/// Notifies the associated <see cref="IDirectoryObjectControl"/> about
			/// the performed operation.
			/// </summary>
			/// <param name="args">The notification data.</param>
			/// <remarks>This method should be called each time an attempt to
			/// modify a target directory object occurs.</remarks>
			void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectFormViewControlPresenter"/> class.
		/// </summary>
		/// <param name="view">Associated user control.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is <see langword="null"/>.</exception>
		protected DirectoryObjectFormViewControlPresenter(IDirectoryObjectControl view) : base(view)
		{
			((_IDirectoryObjectFormViewControl)view).FormView.Save += FormView_Save;
		}

		/// <summary>
		/// Saves changes to the target directory object.
		/// </summary>
		/// <param name="modifications">A collection of property modifications.</param>
		/// <returns>Operation result.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="modifications"/> is <see langword="null"/>.</exception>
		protected abstract OperationResult Save(System.Collections.Generic.IDictionary<string, PropertyModification> modifications);

		/// <summary>
		/// Notifies the user control with a <see cref="DirectoryObjectFormView"/> that
		/// the operation was performed.
		/// </summary>
		/// <param name="args">The notification data.</param>
		/// <exception cref="ArgumentNullException"><paramref name="args"/> is <see langword="null"/>.</exception>
		protected virtual void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
		{
			((_IDirectoryObjectFormViewControl)View).OnOperationPerformed(args);
		}

		/// <summary>
		/// A null result from Save means nothing was attempted, so neither a message nor a
		/// notification is produced.
		/// </summary>
		private void FormView_Save(object sender, DirectoryObjectFormViewSaveEventArgs e)
		{
			OperationResult result = Save(e.Modifications);
			if (result == null)
			{
				return;
			}

			View.Page.DisplayResult(result);
			DirectoryObjectOperationPerformedEventArgs args = new DirectoryObjectOperationPerformedEventArgs(
				result, View.TargetObject);
			OnOperationPerformed(args);
		}
	}
}
