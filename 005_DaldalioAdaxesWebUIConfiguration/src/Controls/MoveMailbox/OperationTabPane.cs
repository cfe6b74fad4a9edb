/*
 * Edits the move-mailbox parameters of the "exchangeTasks" operation. SetData copies the stored
 * settings into a ViewModel, builds a Presenter and binds the View to it; GetDataFromControl
 * copies the model back. SetData must run before GetDataFromControl, which reads the presenter
 * without a null check. Validation asks the presenter for an error.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.MoveMailbox;

using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
	internal partial class OperationTabPane : BaseOperationTabPane
	{
		private const StringComparison cmp = StringComparison.OrdinalIgnoreCase;

		private Presenter presenter;

		#region Constructors.

		public OperationTabPane()
		{
			this.InitializeComponent();
		}

		#endregion Constructors.

		#region Public mehods.

		/// <summary>
		/// Writes every mode, target database, archive database and item-limit field, including
		/// each HideFromUI flag, back into the operation's MoveMailboxProperties.
		/// </summary>
		public override void GetDataFromControl(WebInterfaceOperationSettings operation)
		{
			var model = this.presenter.Model;
			// Throws InvalidCastException if the operation's parameters are not Exchange task
			// parameter settings.
			var opParamsSettings = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;
			ParametersSettings settings = opParamsSettings.MoveMailboxProperties;

			settings.Mode = model.Mode;
			settings.ModeHideFromUI = model.ModeHideFromUI;

			settings.TargetDbSelectOption = model.TargetDbSelectOption;
			settings.TargetDbId = model.TargetDbId;
			settings.TargetDbHideFromUI = model.TargetDbHideFromUI;

			settings.ArchiveDbSelectOption = model.ArchiveDbSelectOption;
			settings.ArchiveDbId = model.ArchiveDbId;
			settings.ArchiveDbHideFromUI = model.ArchiveDbHideFromUI;

			settings.BadItemLimit = model.BadItemLimit;
			settings.BadItemLimitHideFromUI = model.BadItemLimitHideFromUI;

			settings.LargeItemLimit = model.LargeItemLimit;
			settings.LargeItemLimitHideFromUI = model.LargeItemLimitHideFromUI;
		}

		/// <summary>
		/// Reports valid when no data has been loaded yet, or when the presenter returns no error.
		/// </summary>
		public override bool IsValid()
		{
			if (this.presenter == null)
				return true;

			if (this.presenter.GetError() == null)
				return true;

			return false;
		}

		public override void ShowError()
		{
			this.view.ShowError();
		}

		/// <summary>
		/// Accepts only operations named "exchangeTasks", ignoring case; null gives false.
		/// </summary>
		public override bool CanEdit(WebInterfaceOperationSettings operation)
		{
			if (operation == null) return false;
			if ("exchangeTasks".Equals(operation.Name, cmp)) return true;

			return false;
		}

		public override void SetData(WebInterfaceOperationSettings operation)
		{
			if (operation == null) return;
			if (operation.Parameters == null) return;

			// Notice: Fix wrong configuration element. !!!
			if (operation.Parameters.ConfigurationObject == null)
			{
				var opParametersAsConfigElement = (DirectoryGridViewOperationElement)operation.ConfigurationObject;
				opParametersAsConfigElement.Parameters = new ExchangeTaskOperationParametersElement();

				operation.Parameters = new WebInterfaceExchangeTaskOperationParametersSettings(operation.ConfigurationType);
				operation.Parameters.ConfigurationObject = opParametersAsConfigElement.Parameters;
				operation.Parameters.Load();
			}

			var model = Translate(operation);

			// Model changes are passed to OnChanged; each SetData call creates a new model and
			// presenter.
			model.PropertyChanged += this.OnChanged;

			this.presenter = new Presenter(model, operation.ConfigurationType);
			this.view.Init(this.presenter);
		}

		#endregion Public mehods.

		#region Utils.

		private static ViewModel Translate(WebInterfaceOperationSettings operation)
		{
			var model = new ViewModel();

			var opParams = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;
			var moveMailboxParams = opParams.MoveMailboxProperties;

			model.Mode = moveMailboxParams.Mode;
			model.ModeHideFromUI = moveMailboxParams.ModeHideFromUI;

			model.TargetDbSelectOption = moveMailboxParams.TargetDbSelectOption;
			model.TargetDbId = moveMailboxParams.TargetDbId;
			model.TargetDbHideFromUI = moveMailboxParams.TargetDbHideFromUI;

			model.ArchiveDbSelectOption = moveMailboxParams.ArchiveDbSelectOption;
			model.ArchiveDbId = moveMailboxParams.ArchiveDbId;
			model.ArchiveDbHideFromUI = moveMailboxParams.ArchiveDbHideFromUI;

			// The limits are held in the model as invariant-culture strings, e.g. 10 becomes "10"
			// regardless of the user's locale.
			model.BadItemLimit = moveMailboxParams.BadItemLimit.ToString(CultureInfo.InvariantCulture);
			model.BadItemLimitHideFromUI = moveMailboxParams.BadItemLimitHideFromUI;

			model.LargeItemLimit = moveMailboxParams.LargeItemLimit.ToString(CultureInfo.InvariantCulture);
			model.LargeItemLimitHideFromUI = moveMailboxParams.LargeItemLimitHideFromUI;

			return model;
		}

		#endregion Utils.
	}
}
