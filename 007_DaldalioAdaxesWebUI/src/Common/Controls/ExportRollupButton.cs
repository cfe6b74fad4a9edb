using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represent export rollup button.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ExportRollupButton.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ExportRollupButton")]
	public class ExportRollupButton : RollupButton, IExportRollupButton
	{
		#region Class Private Section

		private const string cssClass = "exportRpBtn";
		private const string radioButtonPanelCssClass = "exportRpBtn-radioPanel";

		private Panel titlePanel;
		private Label titleLabel;
		private Panel radioButtonsPanel;
		private System.Collections.Generic.List<RadioButton> radioButtons;
		private Panel footerPanel;
		private Button exportButton;
		private ClientButton cancelButton;

		#endregion

		#region Events

		private static readonly object exportEventKey = new object();

		/// <summary>
		/// Occurs when the export button is clicked.
		/// </summary>
		public event EventHandler<ExportEventArgs> Export
		{
			add { Events.AddHandler(exportEventKey, value); }
			remove { Events.RemoveHandler(exportEventKey, value); }
		}

		#endregion

		#region Overrides and event handlers

		/// <summary>Raises the <see cref="E:System.Web.UI.Control.Load"></see> event.</summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EnsureChildControls();
			// The format list is built at load without forcing a rebuild, so radio buttons that
			// already exist keep their posted checked state.
			EnsureRadioButtons(false);
		}

		/// <summary>Is called after View state and changes to the state have been saved, and right before the <see cref="M:System.Web.UI.Control.Render(System.Web.UI.HtmlTextWriter)"></see> method. A control might override this method to perform final tasks before being rendered to the browser.</summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The header panel is hidden when no title has been set, so no empty header bar is
			// rendered.
			titlePanel.Visible = !string.IsNullOrEmpty(titleLabel.Text);
		}

		/// <summary>
		/// Sets properties specific to this control in component descriptor.
		/// </summary>
		/// <param name="descriptor">Component descriptor.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			// Element properties are added after the base descriptor so that both buttons are
			// always known to the client script.
			base.BuildScriptDescriptor(descriptor);

			descriptor.AddElementProperty("exportButton", exportButton.ClientID);
			descriptor.AddElementProperty("cancelButton", cancelButton.ClientID);
		}

		/// <summary>
		/// Default caption to be used if no caption is specified.
		/// </summary>
		protected override string DefaultCaption
		{
			get { return Strings.Export; }
		}

		/// <summary>
		/// Adds css class of control.
		/// </summary>
		/// <param name="cssClassBuilder">CSS classes that should be applied to the client control element.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		/// <summary>
		/// Populates the content panel.
		/// </summary>
		protected override void PopulateContentPanel()
		{
			titlePanel = new Panel();
			ContentPanel.Controls.Add(titlePanel);
			titlePanel.CssClass = ContentPanelHeaderCssClass;

			titleLabel = new Label();
			titlePanel.Controls.Add(titleLabel);

			radioButtonsPanel = new Panel();
			ContentPanel.Controls.Add(radioButtonsPanel);
			radioButtonsPanel.CssClass = ContentPanelContentCssClass;

			footerPanel = new Panel();
			ContentPanel.Controls.Add(footerPanel);
			footerPanel.CssClass = ContentPanelFooterCssClass;

			exportButton = new Button();
			// The fixed IDs keep the buttons' client IDs stable between requests, so the postback
			// from the export button finds its Click handler.
			exportButton.ID = "EBtn";
			footerPanel.Controls.Add(exportButton);
			exportButton.Text = Strings.Export;
			// The width comes from a resource string and is parsed with the invariant culture, so
			// a value such as "80px" reads the same under every UI culture.
			exportButton.Width = new Unit(Strings.ExportButtonWidth, CultureInfo.InvariantCulture);
			exportButton.Click += ExportButton_Click;
			// Without submit behaviour the button posts back through script rather than as a form
			// submit, so pressing Enter elsewhere on the page does not start an export.
			exportButton.UseSubmitBehavior = false;
			exportButton.CssClass = "button defaultButton";

			cancelButton = new ClientButton();
			cancelButton.ID = "CBtn";
			footerPanel.Controls.Add(cancelButton);
			cancelButton.Text = Strings.Cancel;
			cancelButton.CssClass = "button";
		}

		#endregion

		#region Class properties

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get
			{
				EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				EnsureChildControls();
				titleLabel.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the exported directory object.
		/// </summary>
		/// <value>The type of the directory object.</value>
		[DefaultValue("")]
		public string DirectoryObjectType
		{
			get { return ViewStateAccessor.GetValue<string>("DirectoryObjectType", string.Empty); }
			set
			{
				// The list is rebuilt only when the type really changes; setting the same value
				// again keeps the user's current selection.
				if (DirectoryObjectType != value)
				{
					ViewStateAccessor.SetValue<string>("DirectoryObjectType", value);
					EnsureRadioButtons(true);
				}
			}
		}

		#endregion

		#region Class Private Methods

		/// <summary>
		/// Raises the <see cref="Export"/> event.
		/// </summary>
		/// <param name="args">An <see cref="ExportEventArgs"/> that contains the event data.</param>
		protected virtual void OnExport(ExportEventArgs args)
		{
			var handler = Events[exportEventKey] as EventHandler<ExportEventArgs>;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Handles the Click event of ExportButton.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ExportButton_Click(object sender, EventArgs e)
		{
			string chosenProviderName = null;
			// The loop keeps the last checked button, though buttons in one group allow only one
			// checked button at a time.
			for (int i = 0; i < radioButtons.Count; i++)
			{
				if (radioButtons[i].Checked)
					chosenProviderName = radioButtons[i].Attributes["value"];
			}

			// A missing choice, or a provider name no longer registered, ends the click quietly
			// without raising Export.
			if (chosenProviderName == null)
				return;

			IExportProvider chosenProvider = ExportProviderManager.Instance.FindProvider(chosenProviderName);
			if (chosenProvider == null)
				return;

			OnExport(new ExportEventArgs(chosenProvider));
		}

		/// <summary>
		/// Builds one radio button for each registered provider. Unless forseRecreate is set, a
		/// list that already exists is left as it is.
		/// </summary>
		private void EnsureRadioButtons(bool forseRecreate)
		{
			EnsureChildControls();

			if (radioButtons != null)
			{
				if (!forseRecreate)
					return;

				// Both the list and the panel are cleared so that a rebuild does not leave old
				// buttons beside new ones.
				radioButtons.Clear();
				radioButtonsPanel.Controls.Clear();
			}
			else
			{
				radioButtons = new System.Collections.Generic.List<RadioButton>();
			}

			var providersTuples = new System.Collections.Generic.Dictionary<IExportProvider, bool>();
			foreach (IExportProvider provider in ExportProviderManager.Instance.Providers)
			{
				// With no object type set, or a provider that names no supported types, the
				// provider is offered for every object.
				if (string.IsNullOrEmpty(DirectoryObjectType) || provider.SupportedObjectTypes.Count == 0)
				{
					providersTuples.Add(provider, true);
				}
				else
				{
					bool supported = false;
					foreach (string objectType in provider.SupportedObjectTypes)
					{
						// Object type names are compared without regard to case.
						if (StringComparer.OrdinalIgnoreCase.Equals(objectType, DirectoryObjectType))
						{
							supported = true;
							break;
						}
					}

					providersTuples.Add(provider, supported);
				}
			}

			// Reached only when no providers are registered at all; unsupported providers still
			// count, as they are shown disabled.
			if (providersTuples.Count == 0)
			{
				Label radioButtonTitle = new Label();
				radioButtonTitle.Text = Strings.NoFormatAvailable;
				radioButtonsPanel.Controls.Add(radioButtonTitle);

				return;
			}

			Label label = new Label();
			label.Text = Strings.ChooseFormat;
			radioButtonsPanel.Controls.Add(label);

			bool checkedPostSet = false;
			foreach (var providerTuple in providersTuples)
			{
				Panel radioButtonPanel = new Panel();
				radioButtonPanel.CssClass = radioButtonPanelCssClass;

				RadioButton radioButton = new RadioButton();
				radioButton.GroupName = "ChooseFormat";
				// The provider name is read back from this attribute when the export button is
				// clicked.
				radioButton.Attributes["value"] = providerTuple.Key.Name;
				radioButton.Text = providerTuple.Key.Title;
				// An unsupported provider stays visible but disabled, and its tooltip names the
				// object class and the format.
				if (!providerTuple.Value)
				{
					radioButton.Enabled = providerTuple.Value;
					radioButton.ToolTip = string.Format(CultureInfo.CurrentCulture, CommonStrings.ErrorObjectsCanNotExportedTemplate,
						AdsiSchemaHelper.GetObjectClassDisplayName(DirectoryObjectType), providerTuple.Key.Title);
				}
				else if (!checkedPostSet)
				{
					radioButton.Checked = true;
					checkedPostSet = true;
				}

				radioButtonPanel.Controls.Add(radioButton);
				radioButtonsPanel.Controls.Add(radioButtonPanel);

				radioButtons.Add(radioButton);
			}
		}

		#endregion

		#region IControl Members

		event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}

		#endregion
	}
}
