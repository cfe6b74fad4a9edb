/*
 * Edits how a boolean field is displayed: either as a drop-down with custom true/false texts or as
 * a simple checkbox that may be tristate, with a live preview of the choice. SetData turns the
 * field's string dictionary into a ViewModel, wraps it in a new Presenter and passes that to Init,
 * which connects the BindingSource and a PropertyChanged handler; GetData turns the model back
 * into a dictionary. Bindings are declared once in the constructor against the ViewModel type and
 * only start carrying values when Init sets the model as the DataSource. Validation asks the
 * presenter for an error and shows it as a balloon next to the mapped control.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters
{
	internal sealed class BoolParametersEditorView : AbstractSectionFieldParamsEditor, IWinView<Presenter, ViewModel>
	{
		#region Private

		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
		private static readonly System.Globalization.CultureInfo ic = System.Globalization.CultureInfo.InvariantCulture;

		private Presenter presenter;
		/// <summary>
		/// Maps a model property name to the control where its error balloon appears; only the
		/// false-text property has an entry.
		/// </summary>
		private Dictionary<string, Control> scopeControlMap;
		/// <summary>
		/// Property names are taken from expressions so model_PropertyChanged and
		/// UpdatePreviewCombo can compare them with PropertyChangedEventArgs.PropertyName.
		/// </summary>
		private static readonly string dropDownRbScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.IsDropDownSelected);
		private static readonly string customTrueScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.CustomTrueText);
		private static readonly string customFalseScope = ViewModelBase.GetPropertyName<ViewModel>(m => m.CustomFalseText);

		private IContainer components;
		private CheckBox tristateCheckboxChk;
		private Panel triStatePanel;
		private Label displayLabel;
		private Panel containerPanel;
		private Panel leftPanel;
		private Panel dropDownPanel;
		private RadioButton dropDownRb;
		private Label trueLabel;
		private TextBox falseTBox;
		private TextBox trueTBox;
		private Label falseLabel;
		private RadioButton simpleCheckboxRb;
		private Panel previewPanel;
		private GroupBox previewGBox;
		private Panel dropDownPreviewPanel;
		private ComboBox dropDownPreviewCmb;
		private Panel checkBoxPreviewPanel;
		private CheckBox checkBoxPreviewChk;
		private Label promptLabel;
		private BindingSource bs;
		private ToolTip toolTip;

		#endregion

		#region .ctor

		public BoolParametersEditorView()
		{
			this.InitializeComponent();
			this.InitViewBindings();
		}

		#endregion

		#region IWinView<Presenter,ViewModel> Members

		/// <summary>
		/// Subscribes to the model's PropertyChanged before assigning it to the BindingSource, so
		/// changes pushed while the bindings attach already reach the preview.
		/// </summary>
		public void Init(Presenter presenterInit)
		{
			if (null == presenterInit)
				throw new ArgumentNullException("presenterInit");

			using (new WaitCursor())
			{
				this.presenter = presenterInit;
				// The cue shows the default text in an empty box, which is the text
				// UpdatePreviewCombo falls back to.
				this.trueTBox.SetCue(ViewModel.DefaultTrueText);
				this.falseTBox.SetCue(ViewModel.DefaultFalseText);

				this.scopeControlMap = new Dictionary<string, Control>
				{
					{ customFalseScope, falseTBox }
				};

				this.presenter.Model.PropertyChanged += this.model_PropertyChanged;
				this.bs.DataSource = this.presenter.Model;
			}
		}

		#endregion

		#region AbstractParamsEditor Members

		internal override void SetData(
			Control host,
			string configurationType,
			string propertyName,
			string objectType,
			string propertyDispalyName,
			Dictionary<string, string> fieldData,
			IList<WebInterfaceSectionSettings> sections,
			WebInterfaceObjectControlType objectControlType)
		{
			base.SetData(host, configurationType, propertyName, objectType, propertyDispalyName, fieldData, sections, objectControlType);
			// The designer text of promptLabel serves as the format pattern, and its placeholder
			// receives the display name.
			this.promptLabel.Text = string.Format(ic, this.promptLabel.Text, propertyDispalyName);
			this.checkBoxPreviewChk.Text = propertyDispalyName;

			ViewModel vm = Translator.Translate(fieldData);
			presenter = new Presenter(vm);
			this.Init(presenter);
			// The preview combo is filled only after UpdateModel; passing the true-text name
			// selects the first item.
			presenter.UpdateModel();
			this.UpdatePreviewCombo(customTrueScope);
		}

		internal override Dictionary<string, string> GetData()
		{
			Dictionary<string, string> outs = Translator.Translate(presenter.Model);
			return outs;
		}

		/// <summary>
		/// Returns true only when the presenter reports an error, which it shows as a balloon;
		/// without a presenter nothing is shown.
		/// </summary>
		internal override bool ShowSpecificError()
		{
			if (null == presenter)
				return false;

			IErrorInfo errorInfo = presenter.GetError();
			if (null == errorInfo)
				return false;

			this.ShowError();
			return true;
		}

		/// <summary>
		/// With no presenter yet, the editor counts as valid.
		/// </summary>
		public override bool IsValid()
		{
			if (null == this.presenter)
				return true;

			if (null == this.presenter.GetError())
				return true;

			return false;
		}

		public void ShowError()
		{
			if (null == this.presenter)
				return;

			IErrorInfo errorInfo = this.presenter.GetError();
			if (null == errorInfo)
				return;

			BalloonHelper.Show(this.toolTip, errorInfo, this.scopeControlMap);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Clears every control's bindings and points the BindingSource back at the ViewModel type
		/// before disposing it, so the source lets go of the model first.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (null != this.components))
			{
				Control[] controls = this.FilterControls<Control>();
				foreach (Control control in controls)
				{
					if (null != control.DataBindings)
						control.DataBindings.Clear();
				}

				this.bs.SuspendBinding();
				this.bs.DataSource = typeof(ViewModel);
				this.bs.DataMember = String.Empty;
				this.bs.ResumeBinding();
				this.bs.Clear();
				this.bs.Dispose();

				this.toolTip.Active = false;
				this.toolTip.RemoveAll();

				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Utility

		/// <summary>
		/// BeginInit and EndInit enclose the setup so the source holds the type and not an instance
		/// while the bindings are created.
		/// </summary>
		private void InitViewBindings()
		{
			((System.ComponentModel.ISupportInitialize)this.bs).BeginInit();
			this.bs.AllowNew = false;
			this.bs.DataSource = typeof(ViewModel);

			// Bind goes through ViewModelBase.Bind and BindROM through
			// ViewModelBase.BindReadOnlyModel; each panel's Enabled and Visible follow the same
			// flag, so they change together.
			Bind(this.dropDownRb, c => c.Checked, vm => vm.IsDropDownSelected, this.bs);
			BindROM(this.dropDownPanel, c => c.Enabled, vm => vm.IsDropDownPreviewPanelVisible, this.bs);
			BindROM(this.dropDownPanel, c => c.Visible, vm => vm.IsDropDownPreviewPanelVisible, this.bs);
			Bind(this.trueTBox, c => c.Text, vm => vm.CustomTrueText, this.bs);
			Bind(this.falseTBox, c => c.Text, vm => vm.CustomFalseText, this.bs);
			Bind(this.simpleCheckboxRb, c => c.Checked, vm => vm.IsSimpleCheckSelected, this.bs);
			BindROM(this.triStatePanel, c => c.Enabled, vm => vm.IsTristateCheckPanelVisible, this.bs);
			BindROM(this.triStatePanel, c => c.Visible, vm => vm.IsTristateCheckPanelVisible, this.bs);
			Bind(this.tristateCheckboxChk, c => c.Checked, vm => vm.IsTristateCheckSelected, this.bs);

			// preview controls
			BindROM(this.dropDownPreviewPanel, c => c.Enabled, vm => vm.IsDropDownPreviewPanelVisible, this.bs);
			BindROM(this.dropDownPreviewPanel, c => c.Visible, vm => vm.IsDropDownPreviewPanelVisible, this.bs);
			BindROM(this.checkBoxPreviewPanel, c => c.Enabled, vm => vm.IsCheckPreviewPanelVisible, this.bs);
			BindROM(this.checkBoxPreviewPanel, c => c.Visible, vm => vm.IsCheckPreviewPanelVisible, this.bs);
			Bind(this.checkBoxPreviewChk, c => c.CheckState, vm => vm.PreviewCheckState, this.bs);

			((System.ComponentModel.ISupportInitialize)this.bs).EndInit();
		}

		// ReSharper disable RedundantNameQualifier
		private static void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}

		private static void BindROM<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
		}
		// ReSharper restore RedundantNameQualifier

		private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// In checkbox mode the combo is hidden, so it is refreshed only while drop-down mode
			// is selected.
			if (false == presenter.Model.IsDropDownSelected)
				return;

			string fieldName = e.PropertyName;

			if (false == dropDownRbScope.Equals(fieldName, oic) &&
				false == customTrueScope.Equals(fieldName, oic) &&
				false == customFalseScope.Equals(fieldName, oic))
			{
				return;
			}

			// Refreshing on the IsDropDownSelected change fills the combo at the moment drop-down
			// mode is switched on.
			this.UpdatePreviewCombo(fieldName);
		}

		/// <summary>
		/// Blank or whitespace custom texts fall back to the defaults, e.g. a true text of "  Yes "
		/// becomes "Yes" and a null false text becomes DefaultFalseText. When the false-text
		/// property changed, the second item is selected so the edit is visible; any other name
		/// selects the first.
		/// </summary>
		private void UpdatePreviewCombo(string name)
		{
			var cmb = this.dropDownPreviewCmb;
			cmb.SuspendLayout();
			// BeginUpdate and EndUpdate stop the combo from repainting after each item is added.
			cmb.BeginUpdate();
			cmb.Items.Clear();

			var trueText = (presenter.Model.CustomTrueText ?? String.Empty).Trim();
			if (trueText.IsEmpty())
				trueText = ViewModel.DefaultTrueText;

			var falseText = (presenter.Model.CustomFalseText ?? String.Empty).Trim();
			if (falseText.IsEmpty())
				falseText = ViewModel.DefaultFalseText;

			cmb.Items.AddRange(new object[] { trueText, falseText });

			if (BoolParametersEditorView.customFalseScope.Equals(name, StringComparison.OrdinalIgnoreCase))
				cmb.SelectedIndex = 1;
			else
				cmb.SelectedIndex = 0;

			cmb.EndUpdate();
			cmb.ResumeLayout(false);
		}

		#endregion

		private void dropDownRb_CheckedChanged(object sender, EventArgs e)
		{
			SetRbFont(this.dropDownRb);
		}

		private void simpleCheckboxRb_CheckedChanged(object sender, EventArgs e)
		{
			SetRbFont(this.simpleCheckboxRb);
		}

		/// <summary>
		/// Bolds the checked radio button and sets the other back to regular; both handlers call
		/// this because each button raises CheckedChanged when it is checked or unchecked.
		/// </summary>
		private static void SetRbFont(RadioButton rb)
		{
			if (rb.Checked)
				rb.Font = new Font(rb.Font, FontStyle.Bold);
			else
				rb.Font = new Font(rb.Font, FontStyle.Regular);
		}

		private void BoolParametersEditorView_SizeChanged(object sender, EventArgs e)
		{
			// A height of 0 leaves the height open, so the prompt wraps at the container's width.
			this.promptLabel.MaximumSize = new Size(this.containerPanel.Width, 0);
		}

		#region Component Designer generated code

		/// <summary>
		/// Layout, texts and tooltips come from the resource file, so wording and sizes live there,
		/// not in code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BoolParametersEditorView));
			this.bs = new BindingSource(this.components);
			this.toolTip = new ToolTip(this.components);
			this.containerPanel = new Panel();
			this.previewPanel = new Panel();
			this.previewGBox = new GroupBox();
			this.checkBoxPreviewPanel = new Panel();
			this.checkBoxPreviewChk = new CheckBox();
			this.dropDownPreviewPanel = new Panel();
			this.dropDownPreviewCmb = new ComboBox();
			this.leftPanel = new Panel();
			this.triStatePanel = new Panel();
			this.displayLabel = new Label();
			this.tristateCheckboxChk = new CheckBox();
			this.simpleCheckboxRb = new RadioButton();
			this.dropDownPanel = new Panel();
			this.falseTBox = new TextBox();
			this.trueTBox = new TextBox();
			this.falseLabel = new Label();
			this.trueLabel = new Label();
			this.dropDownRb = new RadioButton();
			this.promptLabel = new Label();
			((ISupportInitialize)(this.bs)).BeginInit();
			this.containerPanel.SuspendLayout();
			this.previewPanel.SuspendLayout();
			this.previewGBox.SuspendLayout();
			this.checkBoxPreviewPanel.SuspendLayout();
			this.dropDownPreviewPanel.SuspendLayout();
			this.leftPanel.SuspendLayout();
			this.triStatePanel.SuspendLayout();
			this.dropDownPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// bs
			// 
			this.bs.AllowNew = false;
			// 
			// containerPanel
			// 
			resources.ApplyResources(this.containerPanel, "containerPanel");
			this.containerPanel.Controls.Add(this.previewPanel);
			this.containerPanel.Controls.Add(this.leftPanel);
			this.containerPanel.Name = "containerPanel";
			this.toolTip.SetToolTip(this.containerPanel, resources.GetString("containerPanel.ToolTip"));
			// 
			// previewPanel
			// 
			resources.ApplyResources(this.previewPanel, "previewPanel");
			this.previewPanel.Controls.Add(this.previewGBox);
			this.previewPanel.Name = "previewPanel";
			this.toolTip.SetToolTip(this.previewPanel, resources.GetString("previewPanel.ToolTip"));
			// 
			// previewGBox
			// 
			resources.ApplyResources(this.previewGBox, "previewGBox");
			this.previewGBox.Controls.Add(this.checkBoxPreviewPanel);
			this.previewGBox.Controls.Add(this.dropDownPreviewPanel);
			this.previewGBox.Name = "previewGBox";
			this.previewGBox.TabStop = false;
			this.toolTip.SetToolTip(this.previewGBox, resources.GetString("previewGBox.ToolTip"));
			// 
			// checkBoxPreviewPanel
			// 
			resources.ApplyResources(this.checkBoxPreviewPanel, "checkBoxPreviewPanel");
			this.checkBoxPreviewPanel.Controls.Add(this.checkBoxPreviewChk);
			this.checkBoxPreviewPanel.Name = "checkBoxPreviewPanel";
			this.toolTip.SetToolTip(this.checkBoxPreviewPanel, resources.GetString("checkBoxPreviewPanel.ToolTip"));
			// 
			// checkBoxPreviewChk
			// 
			resources.ApplyResources(this.checkBoxPreviewChk, "checkBoxPreviewChk");
			this.checkBoxPreviewChk.AutoEllipsis = true;
			this.checkBoxPreviewChk.Name = "checkBoxPreviewChk";
			this.toolTip.SetToolTip(this.checkBoxPreviewChk, resources.GetString("checkBoxPreviewChk.ToolTip"));
			this.checkBoxPreviewChk.UseMnemonic = false;
			this.checkBoxPreviewChk.UseVisualStyleBackColor = true;
			// 
			// dropDownPreviewPanel
			// 
			resources.ApplyResources(this.dropDownPreviewPanel, "dropDownPreviewPanel");
			this.dropDownPreviewPanel.Controls.Add(this.dropDownPreviewCmb);
			this.dropDownPreviewPanel.Name = "dropDownPreviewPanel";
			this.toolTip.SetToolTip(this.dropDownPreviewPanel, resources.GetString("dropDownPreviewPanel.ToolTip"));
			// 
			// dropDownPreviewCmb
			// 
			resources.ApplyResources(this.dropDownPreviewCmb, "dropDownPreviewCmb");
			this.dropDownPreviewCmb.DropDownStyle = ComboBoxStyle.DropDownList;
			this.dropDownPreviewCmb.FormattingEnabled = true;
			this.dropDownPreviewCmb.Name = "dropDownPreviewCmb";
			this.toolTip.SetToolTip(this.dropDownPreviewCmb, resources.GetString("dropDownPreviewCmb.ToolTip"));
			// 
			// leftPanel
			// 
			resources.ApplyResources(this.leftPanel, "leftPanel");
			this.leftPanel.Controls.Add(this.triStatePanel);
			this.leftPanel.Controls.Add(this.simpleCheckboxRb);
			this.leftPanel.Controls.Add(this.dropDownPanel);
			this.leftPanel.Controls.Add(this.dropDownRb);
			this.leftPanel.Name = "leftPanel";
			this.toolTip.SetToolTip(this.leftPanel, resources.GetString("leftPanel.ToolTip"));
			// 
			// triStatePanel
			// 
			resources.ApplyResources(this.triStatePanel, "triStatePanel");
			this.triStatePanel.Controls.Add(this.displayLabel);
			this.triStatePanel.Controls.Add(this.tristateCheckboxChk);
			this.triStatePanel.Name = "triStatePanel";
			this.toolTip.SetToolTip(this.triStatePanel, resources.GetString("triStatePanel.ToolTip"));
			// 
			// displayLabel
			// 
			resources.ApplyResources(this.displayLabel, "displayLabel");
			this.displayLabel.ForeColor = SystemColors.GrayText;
			this.displayLabel.Name = "displayLabel";
			this.toolTip.SetToolTip(this.displayLabel, resources.GetString("displayLabel.ToolTip"));
			// 
			// tristateCheckboxChk
			// 
			resources.ApplyResources(this.tristateCheckboxChk, "tristateCheckboxChk");
			this.tristateCheckboxChk.Name = "tristateCheckboxChk";
			this.toolTip.SetToolTip(this.tristateCheckboxChk, resources.GetString("tristateCheckboxChk.ToolTip"));
			this.tristateCheckboxChk.UseVisualStyleBackColor = true;
			// 
			// simpleCheckboxRb
			// 
			resources.ApplyResources(this.simpleCheckboxRb, "simpleCheckboxRb");
			this.simpleCheckboxRb.Name = "simpleCheckboxRb";
			this.simpleCheckboxRb.TabStop = true;
			this.toolTip.SetToolTip(this.simpleCheckboxRb, resources.GetString("simpleCheckboxRb.ToolTip"));
			this.simpleCheckboxRb.UseVisualStyleBackColor = true;
			this.simpleCheckboxRb.CheckedChanged += new EventHandler(this.simpleCheckboxRb_CheckedChanged);
			// 
			// dropDownPanel
			// 
			resources.ApplyResources(this.dropDownPanel, "dropDownPanel");
			this.dropDownPanel.Controls.Add(this.falseTBox);
			this.dropDownPanel.Controls.Add(this.trueTBox);
			this.dropDownPanel.Controls.Add(this.falseLabel);
			this.dropDownPanel.Controls.Add(this.trueLabel);
			this.dropDownPanel.Name = "dropDownPanel";
			this.toolTip.SetToolTip(this.dropDownPanel, resources.GetString("dropDownPanel.ToolTip"));
			// 
			// falseTBox
			// 
			resources.ApplyResources(this.falseTBox, "falseTBox");
			this.falseTBox.Name = "falseTBox";
			this.toolTip.SetToolTip(this.falseTBox, resources.GetString("falseTBox.ToolTip"));
			// 
			// trueTBox
			// 
			resources.ApplyResources(this.trueTBox, "trueTBox");
			this.trueTBox.Name = "trueTBox";
			this.toolTip.SetToolTip(this.trueTBox, resources.GetString("trueTBox.ToolTip"));
			// 
			// falseLabel
			// 
			resources.ApplyResources(this.falseLabel, "falseLabel");
			this.falseLabel.Name = "falseLabel";
			this.toolTip.SetToolTip(this.falseLabel, resources.GetString("falseLabel.ToolTip"));
			// 
			// trueLabel
			// 
			resources.ApplyResources(this.trueLabel, "trueLabel");
			this.trueLabel.Name = "trueLabel";
			this.toolTip.SetToolTip(this.trueLabel, resources.GetString("trueLabel.ToolTip"));
			// 
			// dropDownRb
			// 
			resources.ApplyResources(this.dropDownRb, "dropDownRb");
			this.dropDownRb.Name = "dropDownRb";
			this.dropDownRb.TabStop = true;
			this.toolTip.SetToolTip(this.dropDownRb, resources.GetString("dropDownRb.ToolTip"));
			this.dropDownRb.UseVisualStyleBackColor = true;
			this.dropDownRb.CheckedChanged += new EventHandler(this.dropDownRb_CheckedChanged);
			// 
			// promptLabel
			// 
			resources.ApplyResources(this.promptLabel, "promptLabel");
			this.promptLabel.Name = "promptLabel";
			this.toolTip.SetToolTip(this.promptLabel, resources.GetString("promptLabel.ToolTip"));
			// 
			// BoolParametersEditorView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.containerPanel);
			this.Controls.Add(this.promptLabel);
			this.Name = "BoolParametersEditorView";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.SizeChanged += new EventHandler(this.BoolParametersEditorView_SizeChanged);
			((ISupportInitialize)(this.bs)).EndInit();
			this.containerPanel.ResumeLayout(false);
			this.previewPanel.ResumeLayout(false);
			this.previewPanel.PerformLayout();
			this.previewGBox.ResumeLayout(false);
			this.checkBoxPreviewPanel.ResumeLayout(false);
			this.dropDownPreviewPanel.ResumeLayout(false);
			this.leftPanel.ResumeLayout(false);
			this.leftPanel.PerformLayout();
			this.triStatePanel.ResumeLayout(false);
			this.triStatePanel.PerformLayout();
			this.dropDownPanel.ResumeLayout(false);
			this.dropDownPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
