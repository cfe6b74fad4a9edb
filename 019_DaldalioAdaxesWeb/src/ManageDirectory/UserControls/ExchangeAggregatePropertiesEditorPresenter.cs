/*
 * Edits the Exchange mail parameters of exactly one directory object, split into sections keyed by
 * property page, and saves them straight back instead of through a pending operation. At Init the
 * presenter hooks up the Save and Cancel buttons. LoadView binds the recipient, reads its mail
 * parameters and hides sections that have nothing visible. It gives each remaining section's
 * editor the recipient and configuration, and enables Save only when some visible parameter is
 * editable. The recipient stored by LoadView is reused on Save, where every visible section writes
 * into a fresh parameter set before it is submitted.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	internal class ExchangeAggregatePropertiesEditorPresenter : MultipleObjectControlPresenter
	{
		/// <summary>
		/// Set in LoadView and read again by SaveButton_Click; it stays null when LoadView returns
		/// early.
		/// </summary>
		private ExchangeRecipient recipient;

		internal interface _IExchangeAggregatePropertiesEditor : IExchangeAggregatePropertiesEditor, IMultipleDirectoryObjectControl
		{
			IDictionary<ExchangePropertyPage, _IExchangeAggregatePropertiesEditorSection> Sections { get; }
			IButton SaveButton { get; }
			IButton CancelButton { get; }
		}

		internal interface _IExchangeAggregatePropertiesEditorSection : IDirectoryObjectSection
		{
			IExchangeParametersEditor ParametersEditor { get; }
		}

		/// <summary>
		/// The button handlers are attached during the view's Init rather than here, because they
		/// need the view's buttons.
		/// </summary>
		public ExchangeAggregatePropertiesEditorPresenter(_IExchangeAggregatePropertiesEditor view) : base(view)
		{
			View.Init += View_Init;
		}

		/// <summary>
		/// Saving is done directly in SaveButton_Click, so any base-class path that asks for a
		/// pending operation fails with NotSupportedException.
		/// </summary>
		protected override MultipleObjectsPendingOperation CreateOperation()
		{
			throw new NotSupportedException();
		}

		protected override void LoadView()
		{
			base.LoadView();

			// Avoid showing an empty form if all selected objects are links to linked mailboxes.
			if (View.TargetObjects.Count == 0)
			{
				View.Visible = false;
				return;
			}

			IAdmExchangeMailParameters mailParameters;
			try
			{
				// GetRecipient throws unless exactly one object is targeted; that exception is
				// turned into an error result, displayed, and the user is sent back to the
				// original page.
				recipient = GetRecipient();
				mailParameters = recipient.GetMailParameters();
			}
			catch (Exception ex)
			{
				OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
				View.Page.DisplayResult(result);
				RedirectToOriginalPage();
				return;
			}

			DisplayWarnings(mailParameters);

			_IExchangeAggregatePropertiesEditor view = (_IExchangeAggregatePropertiesEditor) View;
			// Without a configured element, a default ExchangePropertiesElement is used, so the
			// visibility checks below always have a configuration to test against.
			ExchangePropertiesElement config = view.ConfigurationParameters ?? new ExchangePropertiesElement();

			// Visible sections must contain at least one property.
			bool visibleParametersCanBeEdited = false;
			// sectionIsVisible records whether any section is shown. visibleParametersCanBeEdited
			// records whether any shown section has a parameter that the recipient's allowed
			// Exchange operations permit editing; once it is true, the check is skipped for later
			// sections.
			bool sectionIsVisible = false;
			HashSet<ADM_EXCHANGEOPS_ENUM> recipientExchangeOperations = recipient.DirectoryObject.AllowedOperationsInfo.ExchangeOperationsInfo.AllowedOperations;
			foreach (KeyValuePair<ExchangePropertyPage, _IExchangeAggregatePropertiesEditorSection> pair in view.Sections)
			{
				ExchangePropertyPageVisibilityManager visibilityManager =
					ExchangePropertyPageVisibilityManager.GetManager(mailParameters, pair.Key);
				if (!visibilityManager.ContainsVisibleParameters(config, true))
				{
					pair.Value.Visible = false;
					continue;
				}

				sectionIsVisible = true;
				if (!visibleParametersCanBeEdited && visibilityManager.ContainsEditableParameters(config, recipientExchangeOperations))
				{
					visibleParametersCanBeEdited = true;
				}

				pair.Value.ParametersEditor.Recipient = recipient; // needs to pass info about allowed operations
				pair.Value.ParametersEditor.ConfigurationElement = config;
				// Values are loaded only on the first request, so a postback keeps what the user
				// has typed into the editors.
				if (!view.Page.IsPostBack)
				{
					pair.Value.ParametersEditor.LoadFromParameters(mailParameters);
				}
			}

			if (!sectionIsVisible)
			{
				// No visible properties.
				OperationResult result = new OperationResult(Strings.ErrorNoExchangePropertiesAllowedModify,
				                                             OperationResultType.Error);
				// When every section is hidden, the form would be empty, so an error is shown and
				// the page redirects instead.
				View.Page.DisplayResult(result);
				RedirectToOriginalPage();
				return;
			}

			// For example, two visible sections with no editable parameter give a read-only form
			// with Save disabled.
			view.SaveButton.Enabled = visibleParametersCanBeEdited;
		}

		private ExchangeRecipient GetRecipient()
		{
			if (View.TargetObjects.Count != 1)
			{
				throw new InvalidOperationException(Strings.ErrorExchangePropCannotBeDisplayedForMultipleRecipients);
			}
			// An already bound object info is reused; otherwise the object is bound by its path
			// and wrapped.
			BoundDirectoryObjectInfo objectInfo = View.TargetObjects[0] as BoundDirectoryObjectInfo;
			if (objectInfo == null)
			{
				IAdmTop directoryObject = BindToDirectoryObject(View.TargetObjects[0].Path);
				objectInfo = new BoundDirectoryObjectInfo(directoryObject);
			}
			return new ExchangeRecipient(objectInfo, View.Context);
		}

		private void DisplayWarnings(IAdmExchangeMailParameters mailParameters)
		{
			if (View.Page.IsPostBack)
			{
				return;
			}

			// A null or empty warning array shows nothing; otherwise all warnings are grouped as
			// inner messages under one warning result. This only happens on the first request.
			string[] warnings = mailParameters.GetWarnings();
			if (warnings == null || warnings.Length == 0)
			{
				return;				
			}

			OperationResult result = new OperationResult(Strings.InvalidDataMessage, OperationResultType.Warning);
			foreach (string warning in warnings)
			{
				result.InnerMessages.Add(new Message(MessageType.Warning, warning));
			}
			View.Page.DisplayResult(result);
		}

		private void View_Init(object sender, EventArgs eventArgs)
		{
			var view = (_IExchangeAggregatePropertiesEditor) View;
			view.SaveButton.Click += SaveButton_Click;
			view.CancelButton.Click += CancelButton_Click;
		}

		private void SaveButton_Click(object sender, EventArgs eventArgs)
		{
			var view = (_IExchangeAggregatePropertiesEditor) View;
			// The parameters are read again from the recipient, and only visible sections write
			// into them, so hidden sections contribute nothing. All sections must save before
			// SetMailParameters submits the set.
			IAdmExchangeMailParameters mailParameters = recipient.GetMailParameters();
			foreach (KeyValuePair<ExchangePropertyPage, _IExchangeAggregatePropertiesEditorSection> pair in view.Sections)
			{
				if (pair.Value.Visible)
				{
					pair.Value.ParametersEditor.SaveToParameters(mailParameters);
				}
			}

			string newPath;
			OperationResult result = recipient.SetMailParameters(mailParameters, out newPath);
			// The result is displayed in every case, but the page redirects only when it is not an
			// error, so the user stays on the form to correct failures.
			view.Page.DisplayResult(result);
			if (result.ResultType != OperationResultType.Error)
			{
				// The object may have been renamed. If so, redirect to a new path, otherwise complete the operation.
				if (!StringComparer.OrdinalIgnoreCase.Equals(recipient.DirectoryObject.Path.ToString(), newPath))
				{
					// The paths are compared without regard to case; when they differ, the new
					// path is passed back under "path" so the original page opens the renamed
					// object.
					RedirectToOriginalPage("path", newPath);
				}
				else
				{
					RedirectToOriginalPage();
				}
			}
		}

		private void CancelButton_Click(object sender, EventArgs eventArgs)
		{
			RedirectToOriginalPage();
		}
	}
}
