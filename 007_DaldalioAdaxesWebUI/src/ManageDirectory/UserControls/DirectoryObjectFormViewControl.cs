/*
 * Base for controls wrapping a DirectoryObjectFormView. It forwards the target object,
 * configuration, cancel URL, confirmation, save button text and initial modifications to that form
 * view. Its two events are stored in the inherited Events list. The presenter reaches the form
 * view and the display-mode and operation-result hooks through the explicit
 * _IDirectoryObjectFormViewControl members. When the form view raises Cancelled, this control
 * raises its own Cancelled with itself as sender.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public abstract class DirectoryObjectFormViewControl : DirectoryObjectControl, DirectoryObjectFormViewControlPresenter._IDirectoryObjectFormViewControl
	{
		/// <summary>
		/// These object identities serve as keys into Events; each key maps to one combined handler
		/// delegate.
		/// </summary>
		private static readonly object operationPerformedKey = new object();
		private static readonly object cancelledKey = new object();

		public event EventHandler<DirectoryObjectOperationPerformedEventArgs> OperationPerformed
		{
			add { Events.AddHandler(operationPerformedKey, value); }
			remove { Events.RemoveHandler(operationPerformedKey, value); }
		}

		public event EventHandler Cancelled
		{
			add { Events.AddHandler(cancelledKey, value); }
			remove { Events.RemoveHandler(cancelledKey, value); }
		}

		protected abstract DirectoryObjectFormView FormView { get; }


		Daldalio.Adaxes.Web.ManageDirectory.Controls.IDirectoryObjectFormView DirectoryObjectFormViewControlPresenter._IDirectoryObjectFormViewControl.FormView
		{
			get { return FormView; }
		}

		public string CancelUrl
		{
			get { return FormView.CancelUrl; }
			set { FormView.CancelUrl = value; }
		}
		
		
		public string Confirmation
		{
			get { return FormView.Confirmation; }
			set { FormView.Confirmation = value; }
		}		
		
		
		/// <summary>
		/// Returns the form view's own dictionary, so callers add entries to it rather than replace
		/// it.
		/// </summary>
		public IDictionary<string, object> InitialModifications
		{
			get { return FormView.InitialModifications; }
		}


		public string SaveButtonText
		{
			get { return FormView.SaveButtonText; }
			set { FormView.SaveButtonText = value; }
		}


		void DirectoryObjectFormViewControlPresenter._IDirectoryObjectFormViewControl.OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
		{
			OnOperationPerformed(args);
		}


		void IDirectoryObjectFormViewControl.SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode)
		{
			SetDisplayMode(mode);
		}

		
		/// <summary>
		/// Subscribing in OnInit hooks the form view's cancellation on every request, postbacks
		/// included.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			FormView.Cancelled += FormView_Cancelled;
		}


		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			base.AddRequiredProperties(requiredProperties);

			FormView.AddRequiredProperties(requiredProperties);
		}


		/// <summary>
		/// controlElement must be a DirectoryObjectFormViewControlElement or the cast throws;
		/// objectTypeElementFacade is not used here.
		/// </summary>
		public override void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			if (controlElement == null)
			{
				throw new ArgumentNullException("controlElement");
			}

			var formViewControlElement = (DirectoryObjectFormViewControlElement)controlElement;

			FormView.Configure(formViewControlElement.FormView);
		}


		protected override void OnTargetObjectSet()
		{
			base.OnTargetObjectSet();

			FormView.TargetObject = TargetObject;
		}


		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
		{
			var handlers = Events[operationPerformedKey] as EventHandler<DirectoryObjectOperationPerformedEventArgs>;
			if (handlers != null)
			{
				handlers(this, args);
			}
		}

		
		protected virtual void OnCancelled(EventArgs args)
		{
			var handlers = Events[cancelledKey] as EventHandler;
			if (handlers != null)
			{
				handlers(this, args);
			}
		}

		protected abstract void SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode);


		/// <summary>
		/// The form view's EventArgs are replaced by EventArgs.Empty.
		/// </summary>
		private void FormView_Cancelled(object sender, EventArgs eventArgs)
		{
			OnCancelled(EventArgs.Empty);
		}
	}
}
