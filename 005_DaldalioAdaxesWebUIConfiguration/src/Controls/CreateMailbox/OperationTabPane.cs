// The create mailbox parameters pane of the operations customization dialog, written after the move mailbox
// one (Controls/MoveMailbox/OperationTabPane.cs) over the mailbox creation view.
using System;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox;

using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
	/// <summary>
	/// Edits the mailbox creation parameters of the "exchangeTasks" operation. SetData copies the
	/// operation's parameters into a new ViewModel and hands it to a Presenter and the view.
	/// GetDataFromControl copies the model's values back to the operation.
	/// </summary>
	internal class OperationTabPane : BaseOperationTabPane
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
		/// SetData must have run first, because it creates the presenter. Only the alias and target
		/// database values are written back; the display name and clear-button state are derived
		/// values and are not saved.
		/// </summary>
		public override void GetDataFromControl(WebInterfaceOperationSettings operation)
		{
			var model = this.presenter.Model;
			var opParamsSettings = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;
			ParametersSettings settings = opParamsSettings.CreateMailboxProperties;

			settings.Alias = model.Alias;
			settings.AliasHideFromUI = model.AliasHideFromUI;
			settings.AliasUseValue = model.AliasUseValue;

			settings.TargetDbSelectOption = model.TargetDbSelectOption;
			settings.TargetDbId = model.TargetDbId;
			settings.TargetDbHideFromUI = model.TargetDbHideFromUI;
			settings.TargetDbUseValue = model.TargetDbUseValue;
		}

		public override bool IsValid()
		{
			// Before SetData there is no presenter, so the pane counts as valid.
			if (this.presenter == null)
				return true;

			// The values are valid only while the presenter reports no error, such as the
			// empty-alias warning.
			if (this.presenter.GetError() == null)
				return true;

			return false;
		}

		public override void ShowError()
		{
			this.view.ShowError();
		}

		public override bool CanEdit(WebInterfaceOperationSettings operation)
		{
			if (operation == null) return false;
			// The name is compared case-insensitively, so "ExchangeTasks" also matches.
			if ("exchangeTasks".Equals(operation.Name, cmp)) return true;

			return false;
		}

		public override void SetData(WebInterfaceOperationSettings operation)
		{
			if (operation == null) return;
			if (operation.Parameters == null) return;

			// When the operation has no parameters element yet, a new Exchange task element is
			// attached to its configuration element. It is then wrapped in fresh parameter
			// settings and loaded, so the casts to
			// WebInterfaceExchangeTaskOperationParametersSettings later on succeed.
			if (operation.Parameters.ConfigurationObject == null)
			{
				var opParametersAsConfigElement = (DirectoryGridViewOperationElement)operation.ConfigurationObject;
				opParametersAsConfigElement.Parameters = new ExchangeTaskOperationParametersElement();

				operation.Parameters = new WebInterfaceExchangeTaskOperationParametersSettings(operation.ConfigurationType);
				operation.Parameters.ConfigurationObject = opParametersAsConfigElement.Parameters;
				operation.Parameters.Load();
			}

			var model = Translate(operation);

			// Any change to the model raises Changed for the dialog.
			model.PropertyChanged += this.OnChanged;

			// Each call builds a new model and presenter and reinitializes the view with them.
			this.presenter = new Presenter(model, operation.ConfigurationType);
			this.view.Init(this.presenter);
		}

		#endregion Public mehods.

		#region Utils.

		private static ViewModel Translate(WebInterfaceOperationSettings operation)
		{
			var model = new ViewModel();

			var opParams = (WebInterfaceExchangeTaskOperationParametersSettings)operation.Parameters;
			var createMailboxParams = opParams.CreateMailboxProperties;

			model.Alias = createMailboxParams.Alias;
			model.AliasHideFromUI = createMailboxParams.AliasHideFromUI;
			model.AliasUseValue = createMailboxParams.AliasUseValue;

			model.TargetDbSelectOption = createMailboxParams.TargetDbSelectOption;
			model.TargetDbId = createMailboxParams.TargetDbId;
			model.TargetDbHideFromUI = createMailboxParams.TargetDbHideFromUI;
			model.TargetDbUseValue = createMailboxParams.TargetDbUseValue;

			return model;
		}

		#endregion Utils.

		private System.ComponentModel.IContainer components = null;
		private View view;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.view = new View();
			this.SuspendLayout();
			this.view.Dock = DockStyle.Fill;
			this.view.Name = "view";
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.view);
			this.Name = "OperationTabPane";
			this.ResumeLayout(false);
		}
	}
}
