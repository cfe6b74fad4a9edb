/*
 * Presenter for the mailbox-creation form. On load it applies configured defaults for alias and
 * target database, which can also hide the matching editors. CreateOperation passes the form's
 * alias, allowed database GUIDs, selection type and property pattern to
 * CreateExchangeMailboxPendingOperation. If the form is visible but both editors are hidden,
 * PreRender starts the operation without waiting for Save.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using System;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.Configuration.Exchange;
	using Daldalio.Adaxes.Web.Resources;

	internal class ExchangeMailboxCreatorPresenter: ExchangeTaskFormViewBaseControlPresenter
	{
		#region Private interface _IExchangeMailboxCreator

		internal interface _IExchangeMailboxCreator: _IExchangeTaskFormViewBaseControl, IExchangeMailboxCreator
		{
			ISmartPropertyEditor AliasPropertyEditor { get; }
			string Alias { get; }
			IPropertyEditor MailboxDatabasePropertyEditor { get; }
			System.Collections.Generic.IList<Guid> AllowedMailboxStorageGuids { get; }
			Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM SelectMailboxStorageType { get; }
			MailboxStoragePropertyPatternItemInfo MailboxStoragePropertyPatternItem { get; }
		}

		#endregion

		public ExchangeMailboxCreatorPresenter(_IExchangeMailboxCreator view)
			:base(view)
		{
			// PreRender runs after Load, so the editor visibility set in
			// ApplyConfigurationParameters is already in place when it is checked.
			View.PreRender += View_PreRender;
		}

		protected override void LoadView()
		{
			base.LoadView();
			// Configuration is applied after the base LoadView, so base loading finishes before
			// the initial modifications are added.
			ApplyConfigurationParameters();
		}

		protected override MultipleObjectsPendingOperation CreateOperation()
		{
			_IExchangeMailboxCreator view = (_IExchangeMailboxCreator) View;
			MailboxStoragePropertyPatternItemInfo propertyPatternItemInfo = view.MailboxStoragePropertyPatternItem;

			string statusMessage = View.TargetObjects.Count == 1 ?
				Strings.CreatingMailbox :
				Strings.CreatingMailboxes;

			CreateExchangeMailboxPendingOperation operation = new CreateExchangeMailboxPendingOperation(
				new PendingOperationStatus(false, statusMessage), view.TargetObjects, view.Context, view.Alias, view.AllowedMailboxStorageGuids,
				propertyPatternItemInfo, view.SelectMailboxStorageType);

			return operation;
		}


		private void ApplyConfigurationParameters()
		{
			_IExchangeMailboxCreator view = (_IExchangeMailboxCreator) View;
			
			CreateMailboxParametersElement configParameters = view.ConfigurationParameters;
			if (configParameters == null)
				return;

			if (configParameters.Alias.UseValue)
			{
				string aliasValue = configParameters.Alias.Value;
				// Value references are resolved only for a single target. With several targets the
				// raw configured value is stored as it is.
				if (!String.IsNullOrEmpty(aliasValue) && (View.FormView.TargetObjects.Count == 1))
				{
					aliasValue = Daldalio.Adaxes.Web.Utils.ValueReferenceUtils.Resolve(aliasValue,
						View.FormView.TargetObject.AdmObject, View.Context, true);
				}

				// The mailNickname entry is added even when the resolved alias is empty.
				View.FormView.InitialModifications.Add("mailNickname", aliasValue);
			}

			if (configParameters.Alias.HideFromUI)
			{
				view.AliasPropertyEditor.Visible = false;
			}

			if (configParameters.TargetDB.UseValue)
			{
				// The configured database Id is added as the homeMDB initial value.
				View.FormView.InitialModifications.Add("homeMDB", configParameters.TargetDB.Id);
			}

			if (configParameters.TargetDB.HideFromUI)
			{
				view.MailboxDatabasePropertyEditor.Visible = false;
			}
		}

		private void View_PreRender(object sender, EventArgs eventArgs)
		{
			_IExchangeMailboxCreator view = (_IExchangeMailboxCreator) View;

			// Just proceed if all the PropertyEditors are hidden
			if (view.FormView.Visible
				&& !view.AliasPropertyEditor.Visible
				&& !view.MailboxDatabasePropertyEditor.Visible)
			{
				// Each render of a visible form with no editable fields starts the operation right
				// away.
				PerformOperation();
			}
		}
	}
}
