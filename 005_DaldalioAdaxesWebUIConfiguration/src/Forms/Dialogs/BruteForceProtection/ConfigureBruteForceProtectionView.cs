/*
 * A WinForms user control that edits the web interface's brute-force protection settings through a
 * presenter and a view model. SetData copies a settings object into a new ViewModel, wraps it in a
 * Presenter and calls Init, which wires text handlers, builds the error-to-control map and finally
 * points the BindingSource at the model. The bindings themselves are declared once in the
 * constructor against the ViewModel type, so they only start carrying values when Init swaps the
 * instance in. IsValid and ShowError ask the presenter for its current error, and
 * GetDataFromControls writes the model back into the settings object.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection
{
	internal class ConfigureBruteForceProtectionView : UserControl, IWinView<Presenter, ViewModel>
	{
		/// <summary>
		/// Stays null until Init runs; IsValid and ShowError treat that state as having no error.
		/// </summary>
		private Presenter presenter;
		/// <summary>
		/// Keys are ViewModel property names and values are the controls a validation balloon is
		/// anchored to; it is built in Init.
		/// </summary>
		private Dictionary<string, Control> scopeControlMap;
		/// <summary>
		/// Set by SetData before Init, which passes it to answerTBox.ConfigureAsSingleLine; calling
		/// Init without SetData uses whatever value is already here.
		/// </summary>
		private IAdmServiceSchema schema;

		private IContainer components;
		private Panel containerPanel;
		internal Button OkButton;
		internal Button CancelButton;
		private CheckBox enableChk;
		private CheckBox delayEnableChk;
		private Panel optionsPanel;
		private Label delayLabel;
		private NumericUpDown delayAttemptsTBox;
		private Label captchaLabel;
		private NumericUpDown captchaAttemptsTBox;
		private CheckBox captchaEnableChk;
		private Label questionLabel;
		private NumericUpDown questionAttemptsTBox;
		private CheckBox questionEnableChk;
		private TextBoxWithValueRef answerTBox;
		private TextBox questionTBox;
		private Label answerTextLabel;
		private Label questionTextLabel;
		private BindingSource bs;
		private ToolTip toolTip;
		private ViewExamplesLinkButton answerExamplesLink;
		private CheckBox showGenericErrorChk;

		public ConfigureBruteForceProtectionView()
		{
			InitializeComponent();

			InitControls();
			InitViewBindings();
		}

		/// <summary>
		/// Every control's bindings are cleared and the BindingSource is reset to the bare
		/// ViewModel type before the component container is disposed, so no binding still points at
		/// the model instance while the controls are torn down.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				var controls = ControlExtensions.FilterControls<Control>(this);
				foreach (var control in controls)
				{
					if (control.DataBindings != null)
						control.DataBindings.Clear();
				}

				bs.SuspendBinding();
				bs.DataSource = typeof(ViewModel);
				bs.DataMember = "";
				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				// Deactivating and emptying the tooltip also drops any balloon that ShowError left
				// attached to a control.
				toolTip.Active = false;
				toolTip.RemoveAll();

				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitControls()
		{
			OkButton.Text = Strings.Ok;
			CancelButton.Text = Strings.Cancel;

			// NumericUpDown clamps Value to Minimum..Maximum whenever it is set, so the bounds are
			// widened here. Otherwise a model value outside the design-time range (1 to 255 for
			// delay and question) would be clamped before the Min/Max bindings below apply the
			// real limits.
			captchaAttemptsTBox.Minimum = decimal.MinValue;
			captchaAttemptsTBox.Maximum = decimal.MaxValue;

			delayAttemptsTBox.Minimum = decimal.MinValue;
			delayAttemptsTBox.Maximum = decimal.MaxValue;

			questionAttemptsTBox.Minimum = decimal.MinValue;
			questionAttemptsTBox.Maximum = decimal.MaxValue;
		}

		private void InitViewBindings()
		{
			bs = new BindingSource(components);
			((ISupportInitialize) bs).BeginInit();

			bs.AllowNew = false;
			// Binding to the type lets every binding be declared before a model exists; Init later
			// replaces this with the actual ViewModel instance.
			bs.DataSource = typeof(ViewModel);

			// Bind entries go through ViewModelBase.Bind, while BindROM entries use
			// BindReadOnlyModel for values the control only reflects, such as Enabled states,
			// label texts and limits.
			Bind(enableChk,        c => c.Checked,                          vm => vm.IsEnabled,       bs);
			// A disabled parent panel disables all its children, so clearing IsEnabled greys out
			// every option regardless of the per-option flags bound below.
			BindROM(optionsPanel,  c => c.Enabled,                          vm => vm.IsEnabled,       bs);

			Bind(delayEnableChk,    c => c.Checked,                         vm => vm.IsDelayEnabled,  bs);
			BindROM(delayLabel,     c => c.Enabled,                         vm => vm.IsDelayEnabled,  bs);
			BindROM(delayLabel,     c => c.Text,                            vm => vm.DelayAttemptsLabelText, bs);
			BindROM(delayAttemptsTBox, c => c.Enabled,                      vm => vm.IsDelayEnabled,  bs);
			Bind(delayAttemptsTBox, c => c.Value,                           vm => vm.AttemptsBeforeDelay, bs);

			Bind(captchaEnableChk,    c => c.Checked,                       vm => vm.IsCaptchaEnabled, bs);
			BindROM(captchaLabel,    c => c.Enabled,                        vm => vm.IsCaptchaEnabled, bs);
			BindROM(captchaLabel,    c => c.Text,                           vm => vm.CaptchaAttemptsLabelText, bs);
			BindROM(captchaAttemptsTBox, c => c.Enabled,                    vm => vm.IsCaptchaEnabled, bs);
			Bind(captchaAttemptsTBox, c => c.Value,                         vm => vm.AttemptsBeforeCaptcha, bs);

			Bind(showGenericErrorChk, c => c.Checked,                       vm => vm.IsGenericErrorEnabled, bs);

			Bind(questionEnableChk, c => c.Checked,                         vm => vm.IsQuestionEnabled, bs);
			BindROM(questionLabel, c => c.Enabled,                          vm => vm.IsQuestionEnabled, bs);
			BindROM(questionLabel, c => c.Text,                             vm => vm.QuestionAttemptsLabelText, bs);
			BindROM(questionAttemptsTBox, c => c.Enabled,                   vm => vm.IsQuestionEnabled, bs);
			Bind(questionAttemptsTBox, c => c.Value,                        vm => vm.AttemptsBeforeQuestion, bs);
			BindROM(questionTextLabel, c => c.Enabled,                      vm => vm.IsQuestionEnabled, bs);
			BindROM(questionTBox, c => c.Enabled,                           vm => vm.IsQuestionEnabled, bs);
			Bind(questionTBox, c => c.Text,                                 vm => vm.QuestionText, bs);
			BindROM(answerTextLabel, c => c.Enabled,                        vm => vm.IsQuestionEnabled, bs);
			BindROM(answerTBox, c => c.Enabled,						        vm => vm.IsQuestionEnabled, bs);
			Bind(answerTBox.EditBox, c => c.Text,					        vm => vm.AnswerText, bs);
			BindROM(answerExamplesLink, c => c.Enabled,					    vm => vm.IsQuestionEnabled, bs);
			// needed for correct boundaries for captcha\delay\question attempts when binding to textboxes
			BindROM(captchaAttemptsTBox, c => c.Maximum,					vm => vm.CaptchaAttemptsMax, bs);
			BindROM(captchaAttemptsTBox, c => c.Minimum,					vm => vm.CaptchaAttemptsMin, bs);
			BindROM(delayAttemptsTBox, c => c.Maximum,						vm => vm.DelayAttemptsMax, bs);
			BindROM(delayAttemptsTBox, c => c.Minimum,						vm => vm.DelayAttemptsMin, bs);
			BindROM(questionAttemptsTBox, c => c.Maximum,					vm => vm.QuestionAttemptsMax, bs);
			BindROM(questionAttemptsTBox, c => c.Minimum,					vm => vm.QuestionAttemptsMin, bs);

			((ISupportInitialize) bs).EndInit();
		}

		/// <summary>
		/// Fixes the model side to ViewModel so the property lambdas are typed; BindROM below does
		/// the same for read-only bindings.
		/// </summary>
		private static void Bind<T>(T control,
			Expression<Func<T, object>> propA,
			Expression<Func<ViewModel, object>> propB,
			BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}

		private static void BindROM<T>(T control,
			Expression<Func<T, object>> propA,
			Expression<Func<ViewModel, object>> propB,
			BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
		}

		public void Init(Presenter presenterInit)
		{
			// A null presenter is rejected with ArgumentNullException before any state is changed.
			if (presenterInit == null)
				throw new ArgumentNullException("presenterInit");

			using (new WaitCursor())
			{
				presenter = presenterInit;
				answerTBox.ConfigureAsSingleLine(schema, new[] { "user" });

				var model = presenter.Model;
				// These handlers push the raw typed text into the model on every keystroke,
				// whereas the Value binding only moves a number once the control commits it. Each
				// Init call adds another set of handlers.
				delayAttemptsTBox.TextChanged += (s, e) => model.AttemptsBeforeDelayText = delayAttemptsTBox.Text;
				questionAttemptsTBox.TextChanged += (s, e) => model.AttemptsBeforeQuestionText = questionAttemptsTBox.Text;
				captchaAttemptsTBox.TextChanged += (s, e) => model.AttemptsBeforeCaptchaText = captchaAttemptsTBox.Text;

				// Deriving names from lambdas keeps the map keys in step with the ViewModel
				// property names rather than with hand-written strings.
				Func<Expression<Func<ViewModel, object>>, string> pn = ViewModelBase.GetPropertyName;
				scopeControlMap = new Dictionary<string, Control> {
					{ pn(m => m.IsEnabled), enableChk },

					{ pn(m => m.AttemptsBeforeCaptcha), captchaAttemptsTBox },
					{ pn(m => m.AttemptsBeforeDelay), delayAttemptsTBox },
					{ pn(m => m.AttemptsBeforeQuestion), questionAttemptsTBox },

					{ pn(m => m.QuestionText), questionTBox },
					{ pn(m => m.AnswerText), answerTBox.EditBox },
				};
				// The presenter updates the model before it becomes the data source, so the first
				// values the controls read are already the updated ones.
				presenter.UpdateModel();
				bs.DataSource = model;
			}
		}

		public bool IsValid()
		{
			if (presenter == null)
				return true;
			// Valid means the presenter currently reports no error; the same call drives
			// ShowError.
			return (presenter.GetError() == null);
		}

		public void ShowError()
		{
			if (presenter == null)
				return;

			var error = presenter.GetError();
			if (error == null)
				return;

			// The error and the map are passed to BalloonHelper, which chooses the control to
			// attach the balloon to.
			BalloonHelper.Show(toolTip, error, scopeControlMap);
		}

		/// <summary>
		/// Every call builds a fresh model and presenter from the settings, discarding any edits
		/// not yet read back.
		/// </summary>
		internal void SetData(WebInterfaceBruteForceProtectionSettings data, IAdmServiceSchema schemaInit)
		{
			schema = schemaInit;

			var model = new ViewModel {
				IsEnabled = data.Enabled,
				IsDelayEnabled = data.DelayEnabled,
				AttemptsBeforeDelay = data.AttemptsBeforeDelay,
				IsCaptchaEnabled = data.CaptchaEnabled,
				AttemptsBeforeCaptcha = data.AttemptsBeforeCaptcha,
				IsGenericErrorEnabled = data.GenericErrorEnabled,
				IsQuestionEnabled = data.QuestionEnabled,
				AttemptsBeforeQuestion = data.AttemptsBeforeQuestion,
				QuestionText = data.QuestionText,
				AnswerText = data.QuestionAnswer
			};

			// This local shadows the field; Init is what stores it in the field.
			var presenter = new Presenter(model);
			Init(presenter);
		}

		internal void GetDataFromControls(WebInterfaceBruteForceProtectionSettings data)
		{
			// Requires SetData or Init to have run first, because presenter is dereferenced
			// without a check.
			var model = presenter.Model;
			data.Enabled = model.IsEnabled;

			data.DelayEnabled = model.IsDelayEnabled;
			// Decimal.ToInt32 truncates toward zero, so 3.7 becomes 3, and it throws
			// OverflowException for values outside the Int32 range.
			data.AttemptsBeforeDelay = Decimal.ToInt32(model.AttemptsBeforeDelay);

			data.CaptchaEnabled = model.IsCaptchaEnabled;
			data.AttemptsBeforeCaptcha = Decimal.ToInt32(model.AttemptsBeforeCaptcha);

			data.GenericErrorEnabled = model.IsGenericErrorEnabled;

			data.QuestionEnabled = model.IsQuestionEnabled;
			data.AttemptsBeforeQuestion = Decimal.ToInt32(model.AttemptsBeforeQuestion);
			data.QuestionText = model.QuestionText;
			data.QuestionAnswer = model.AnswerText;
		}

		/// <summary>
		/// Creates the controls, applies the localized layout and tooltip resources, and sets
		/// initial numeric ranges and values. InitControls and the limit bindings replace those
		/// ranges afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(ConfigureBruteForceProtectionView));
			containerPanel = new Panel();
			optionsPanel = new Panel();
			showGenericErrorChk = new CheckBox();
			questionTBox = new TextBox();
			answerTextLabel = new Label();
			questionTextLabel = new Label();
			questionLabel = new Label();
			questionAttemptsTBox = new NumericUpDown();
			questionEnableChk = new CheckBox();
			captchaLabel = new Label();
			captchaAttemptsTBox = new NumericUpDown();
			captchaEnableChk = new CheckBox();
			delayLabel = new Label();
			delayAttemptsTBox = new NumericUpDown();
			delayEnableChk = new CheckBox();
			enableChk = new CheckBox();
			CancelButton = new Button();
			OkButton = new Button();
			bs = new BindingSource(components);
			toolTip = new ToolTip(components);
			answerExamplesLink = new ViewExamplesLinkButton();
			answerTBox = new TextBoxWithValueRef(components);
			containerPanel.SuspendLayout();
			optionsPanel.SuspendLayout();
			((ISupportInitialize) questionAttemptsTBox).BeginInit();
			((ISupportInitialize) captchaAttemptsTBox).BeginInit();
			((ISupportInitialize) delayAttemptsTBox).BeginInit();
			((ISupportInitialize) bs).BeginInit();
			SuspendLayout();
			//
			// containerPanel
			//
			resources.ApplyResources(containerPanel, "containerPanel");
			containerPanel.Controls.Add(optionsPanel);
			containerPanel.Controls.Add(enableChk);
			containerPanel.Controls.Add(CancelButton);
			containerPanel.Controls.Add(OkButton);
			containerPanel.Name = "containerPanel";
			toolTip.SetToolTip(containerPanel, resources.GetString("containerPanel.ToolTip"));
			//
			// optionsPanel
			//
			resources.ApplyResources(optionsPanel, "optionsPanel");
			optionsPanel.Controls.Add(showGenericErrorChk);
			optionsPanel.Controls.Add(answerExamplesLink);
			optionsPanel.Controls.Add(answerTBox);
			optionsPanel.Controls.Add(questionTBox);
			optionsPanel.Controls.Add(answerTextLabel);
			optionsPanel.Controls.Add(questionTextLabel);
			optionsPanel.Controls.Add(questionLabel);
			optionsPanel.Controls.Add(questionAttemptsTBox);
			optionsPanel.Controls.Add(questionEnableChk);
			optionsPanel.Controls.Add(captchaLabel);
			optionsPanel.Controls.Add(captchaAttemptsTBox);
			optionsPanel.Controls.Add(captchaEnableChk);
			optionsPanel.Controls.Add(delayLabel);
			optionsPanel.Controls.Add(delayAttemptsTBox);
			optionsPanel.Controls.Add(delayEnableChk);
			optionsPanel.Name = "optionsPanel";
			toolTip.SetToolTip(optionsPanel, resources.GetString("optionsPanel.ToolTip"));
			//
			// showGenericErrorChk
			//
			resources.ApplyResources(showGenericErrorChk, "showGenericErrorChk");
			showGenericErrorChk.Name = "showGenericErrorChk";
			toolTip.SetToolTip(showGenericErrorChk, resources.GetString("showGenericErrorChk.ToolTip"));
			showGenericErrorChk.UseVisualStyleBackColor = true;
			//
			// questionTBox
			//
			resources.ApplyResources(questionTBox, "questionTBox");
			questionTBox.Name = "questionTBox";
			toolTip.SetToolTip(questionTBox, resources.GetString("questionTBox.ToolTip"));
			//
			// answerTextLabel
			//
			resources.ApplyResources(answerTextLabel, "answerTextLabel");
			answerTextLabel.Name = "answerTextLabel";
			toolTip.SetToolTip(answerTextLabel, resources.GetString("answerTextLabel.ToolTip"));
			//
			// questionTextLabel
			//
			resources.ApplyResources(questionTextLabel, "questionTextLabel");
			questionTextLabel.Name = "questionTextLabel";
			toolTip.SetToolTip(questionTextLabel, resources.GetString("questionTextLabel.ToolTip"));
			//
			// questionLabel
			//
			resources.ApplyResources(questionLabel, "questionLabel");
			questionLabel.Name = "questionLabel";
			toolTip.SetToolTip(questionLabel, resources.GetString("questionLabel.ToolTip"));
			//
			// questionAttemptsTBox
			//
			resources.ApplyResources(questionAttemptsTBox, "questionAttemptsTBox");
			questionAttemptsTBox.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			questionAttemptsTBox.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			questionAttemptsTBox.Name = "questionAttemptsTBox";
			toolTip.SetToolTip(questionAttemptsTBox, resources.GetString("questionAttemptsTBox.ToolTip"));
			questionAttemptsTBox.Value = new decimal(new int[] { 123, 0, 0, 0 });
			//
			// questionEnableChk
			//
			resources.ApplyResources(questionEnableChk, "questionEnableChk");
			questionEnableChk.Name = "questionEnableChk";
			toolTip.SetToolTip(questionEnableChk, resources.GetString("questionEnableChk.ToolTip"));
			questionEnableChk.UseVisualStyleBackColor = true;
			//
			// captchaLabel
			//
			resources.ApplyResources(captchaLabel, "captchaLabel");
			captchaLabel.Name = "captchaLabel";
			toolTip.SetToolTip(captchaLabel, resources.GetString("captchaLabel.ToolTip"));
			//
			// captchaAttemptsTBox
			//
			resources.ApplyResources(captchaAttemptsTBox, "captchaAttemptsTBox");
			captchaAttemptsTBox.Maximum = new decimal(new int[] { 1879048191, -1291644761, -500259693, 0 });
			captchaAttemptsTBox.Minimum = new decimal(new int[] { 1879048191, -1291644761, -500259693, int.MinValue });
			captchaAttemptsTBox.Name = "captchaAttemptsTBox";
			toolTip.SetToolTip(captchaAttemptsTBox, resources.GetString("captchaAttemptsTBox.ToolTip"));
			captchaAttemptsTBox.Value = new decimal(new int[] { 100, 0, 0, 0 });
			//
			// captchaEnableChk
			//
			resources.ApplyResources(captchaEnableChk, "captchaEnableChk");
			captchaEnableChk.Name = "captchaEnableChk";
			toolTip.SetToolTip(captchaEnableChk, resources.GetString("captchaEnableChk.ToolTip"));
			captchaEnableChk.UseVisualStyleBackColor = true;
			//
			// delayLabel
			//
			resources.ApplyResources(delayLabel, "delayLabel");
			delayLabel.Name = "delayLabel";
			toolTip.SetToolTip(delayLabel, resources.GetString("delayLabel.ToolTip"));
			//
			// delayAttemptsTBox
			//
			resources.ApplyResources(delayAttemptsTBox, "delayAttemptsTBox");
			delayAttemptsTBox.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			delayAttemptsTBox.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			delayAttemptsTBox.Name = "delayAttemptsTBox";
			toolTip.SetToolTip(delayAttemptsTBox, resources.GetString("delayAttemptsTBox.ToolTip"));
			delayAttemptsTBox.Value = new decimal(new int[] { 123, 0, 0, 0 });
			//
			// delayEnableChk
			//
			resources.ApplyResources(delayEnableChk, "delayEnableChk");
			delayEnableChk.Name = "delayEnableChk";
			toolTip.SetToolTip(delayEnableChk, resources.GetString("delayEnableChk.ToolTip"));
			delayEnableChk.UseVisualStyleBackColor = true;
			//
			// enableChk
			//
			resources.ApplyResources(enableChk, "enableChk");
			enableChk.Name = "enableChk";
			toolTip.SetToolTip(enableChk, resources.GetString("enableChk.ToolTip"));
			enableChk.UseVisualStyleBackColor = true;
			//
			// CancelButton
			//
			resources.ApplyResources(CancelButton, "CancelButton");
			CancelButton.DialogResult = DialogResult.Cancel;
			CancelButton.Name = "CancelButton";
			toolTip.SetToolTip(CancelButton, resources.GetString("CancelButton.ToolTip"));
			CancelButton.UseVisualStyleBackColor = true;
			//
			// OkButton
			//
			resources.ApplyResources(OkButton, "OkButton");
			OkButton.DialogResult = DialogResult.OK;
			OkButton.Name = "OkButton";
			toolTip.SetToolTip(OkButton, resources.GetString("OkButton.ToolTip"));
			OkButton.UseVisualStyleBackColor = true;
			//
			// bs
			//
			bs.AllowNew = false;
			//
			// answerExamplesLink
			//
			resources.ApplyResources(answerExamplesLink, "answerExamplesLink");
			answerExamplesLink.LinkColor = Color.FromArgb(100, 139, 203);
			answerExamplesLink.Name = "answerExamplesLink";
			((Label) answerExamplesLink).TabStop = true;
			toolTip.SetToolTip(answerExamplesLink, resources.GetString("answerExamplesLink.ToolTip"));
			//
			// answerTBox
			//
			resources.ApplyResources(answerTBox, "answerTBox");
			answerTBox.Name = "answerTBox";
			answerTBox.ServiceSchema = null;
			toolTip.SetToolTip(answerTBox, resources.GetString("answerTBox.ToolTip"));
			//
			// ConfigureBruteForceProtectionView
			//
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(containerPanel);
			Name = "ConfigureBruteForceProtectionView";
			toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			containerPanel.ResumeLayout(false);
			containerPanel.PerformLayout();
			optionsPanel.ResumeLayout(false);
			optionsPanel.PerformLayout();
			((ISupportInitialize) questionAttemptsTBox).EndInit();
			((ISupportInitialize) captchaAttemptsTBox).EndInit();
			((ISupportInitialize) delayAttemptsTBox).EndInit();
			((ISupportInitialize) bs).EndInit();
			ResumeLayout(false);
		}
	}
}
