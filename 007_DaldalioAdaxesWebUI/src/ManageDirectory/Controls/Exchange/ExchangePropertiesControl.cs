/*
 * An ASP.NET script control that builds an Exchange properties form: a tab control with one viewer
 * tab per property page, an editor per page, a message panel with Exchange task links, and
 * Save/Cancel buttons, all inside a conditional update panel. A presenter made in CreatePresenter
 * drives the form through the explicit interface members. Those getters call EnsureChildControls,
 * so the child controls exist before the presenter touches them. Most children start hidden and
 * the presenter decides what to show. During an async postback, the warnings passed to SetWarnings
 * and the MailboxCreated flag are serialized into a data item for the client-side component.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	using System;
	using System.Text;
	using System.Web.UI;

	using global::Resources;
	using Daldalio.Adaxes.Web;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Configuration.Exchange;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
	using Daldalio.Adaxes.Web.Script;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Utils;


	/// <summary>
	/// These attributes bind the control to its client script file and client component type, and
	/// they pull in the balloon extender's script as a dependency.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ExchangePropertiesControl.js")]
	[RequiredScript(typeof(BalloonExtender))]
	[ClientScriptComponentType("Daldalio.Adaxes.ExchangePropertiesControl")]
	public class ExchangePropertiesControl : ViewScriptControlBase, ExchangePropertiesControlPresenter._IExchangePropertiesControl
	{
		/// <summary>
		/// The Save button and every editor share this group, so Save validates only the editor
		/// fields. Cancel turns validation off entirely.
		/// </summary>
		private const string ExchangeValidationGroup = "ExchangeFormView";

		/// <summary>
		/// The base CSS class. The other class constants add a suffix to it, so
		/// ContentPanelCssClass becomes "exPropertyControl-contentPnl".
		/// </summary>
		private const string DefaultCssClass = "exPropertyControl";
		private const string ContentPanelCssClass = DefaultCssClass + "-contentPnl";
		/// <summary>
		/// This class is set on the hidden "RLoadField" field inside the update panel.
		/// </summary>
		private const string PostponedLoadingStateFieldCssClass = DefaultCssClass + "-ppLoadStateFld";
		private const string TabControlCssClass = DefaultCssClass + "-mainTabCtrl";
		private const string MessageLabelCssClass = DefaultCssClass + "-messageLabel";
		private const string MessagePanelCssClass = DefaultCssClass + "-messagePanel";
		private const string SubmitButtonCssClass = DefaultCssClass + "-submitButton";
		private const string ButtonsPanelCssClass = DefaultCssClass + "-buttonPanel";
		private const string PrintViewCssClass = DefaultCssClass + "-printView";
		private const string LoadingPanelCssClass = DefaultCssClass + "-loadingPnl";

		private Panel contentPanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel contentUpdatePanel;
		private Panel loadingPanel;
		private TabControl tabControl;
		/// <summary>
		/// Holds an entry only for pages whose viewer could be created; pages without a viewer get
		/// no tab.
		/// </summary>
		private System.Collections.Generic.Dictionary<ExchangePropertyPage, ITabPage> tabPages;
		/// <summary>
		/// Holds an entry only for pages whose editor could be created. Editors go straight into
		/// the update panel, not into a tab.
		/// </summary>
		private System.Collections.Generic.Dictionary<ExchangePropertyPage, IExchangeParametersEditor> exchangeEditors;
		private System.Collections.Generic.Dictionary<ExchangePropertyPage, IExchangeParametersViewer> exchangeViewers;

		private Panel buttonPanel;
		private Button submitButton,
			cancelButton;

		private Panel exchangeMessagePanel;

		private Label exchangeMessageLabel;
		/// <summary>
		/// All four links are children of exchangeMessagePanel, so hiding that panel hides them
		/// too.
		/// </summary>
		private ExchangeTaskLink
			removeExchangeAttributesLink,
			establishEmailAddrLink,
			establishEmailAddrOnGroupLink,
			createMailBoxLink;

		private Daldalio.Adaxes.Web.Common.BoundDirectoryObjectInfo targetObject;
		private DirectoryObjectExchangeSectionElement configurationElement;
		/// <summary>
		/// Set by the presenter through SetWarnings and read only in OnPreRender during an async
		/// postback. It may be null.
		/// </summary>
		private string[] exchangeWarnings;

		#region IExchangePropertiesControl Members

		/// <summary>
		/// Forwards to the public TargetObject, so the null check in its setter also applies when
		/// the presenter sets the value.
		/// </summary>
		BoundDirectoryObjectInfo ExchangePropertiesControlPresenter._IExchangePropertiesControl.TargetObject
		{
			get { return this.TargetObject; }
			set { this.TargetObject = value; }
		}

		DirectoryObjectExchangeSectionElement ExchangePropertiesControlPresenter._IExchangePropertiesControl.ConfigurationElement
		{
			get { return this.ConfigurationElement; }
			set { this.ConfigurationElement = value; }
		}

		[ClientPropertyName("objectName")]
		[ClientProperty]
		public string ObjectName
		{
			// Kept in view state so it survives postbacks; it is empty when never set. The client
			// component also receives it as "objectName".
			get { return ViewStateAccessor.GetValue<string>("objectName", String.Empty); }
			set { ViewStateAccessor.SetValue("objectName", value); }
		}

		Daldalio.Adaxes.Web.Common.Controls.IUpdatePanel ExchangePropertiesControlPresenter._IExchangePropertiesControl.ContentUpdatePanel
		{
			// EnsureChildControls runs CreateChildControls on first use; without it this getter
			// could return null before the control tree is built.
			get { this.EnsureChildControls(); return this.contentUpdatePanel; }
		}

		Daldalio.Adaxes.Web.Common.Controls.ITabControl ExchangePropertiesControlPresenter._IExchangePropertiesControl.TabControl
		{
			get { this.EnsureChildControls(); return this.tabControl; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IPanel ExchangePropertiesControlPresenter._IExchangePropertiesControl.ButtonPanel
		{
			get { this.EnsureChildControls(); return this.buttonPanel; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IButton ExchangePropertiesControlPresenter._IExchangePropertiesControl.SubmitButton
		{
			get { this.EnsureChildControls(); return this.submitButton; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IButton ExchangePropertiesControlPresenter._IExchangePropertiesControl.CancelButton
		{
			get { this.EnsureChildControls(); return this.cancelButton; }
		}

		System.Collections.Generic.IDictionary<ExchangePropertyPage, ITabPage> ExchangePropertiesControlPresenter._IExchangePropertiesControl.TabPages
		{
			get { this.EnsureChildControls(); return this.tabPages; }
		}

		System.Collections.Generic.IDictionary<ExchangePropertyPage, IExchangeParametersEditor>
			ExchangePropertiesControlPresenter._IExchangePropertiesControl.ExchangeParametersEditors
		{
			get { this.EnsureChildControls(); return this.exchangeEditors; }
		}

		System.Collections.Generic.IDictionary<ExchangePropertyPage, IExchangeParametersViewer>
			ExchangePropertiesControlPresenter._IExchangePropertiesControl.ExchangeParametersViewers
		{
			get { this.EnsureChildControls(); return this.exchangeViewers; }
		}

		Daldalio.Adaxes.Web.Common.Controls.IPanel ExchangePropertiesControlPresenter._IExchangePropertiesControl.ExchangeMessagePanel
		{
			get { this.EnsureChildControls(); return this.exchangeMessagePanel; }
		}

		Daldalio.Adaxes.Web.Common.Controls.ILabel ExchangePropertiesControlPresenter._IExchangePropertiesControl.ExchangeMessageLabel
		{
			get { this.EnsureChildControls(); return this.exchangeMessageLabel; }
		}

		IExchangeTaskLink ExchangePropertiesControlPresenter._IExchangePropertiesControl.RemoveExchangeAttributesLink
		{
			get { this.EnsureChildControls(); return this.removeExchangeAttributesLink; }
		}

		IExchangeTaskLink ExchangePropertiesControlPresenter._IExchangePropertiesControl.EstablishEmailAddressLink
		{
			get { this.EnsureChildControls(); return this.establishEmailAddrLink; }
		}

		IExchangeTaskLink ExchangePropertiesControlPresenter._IExchangePropertiesControl.EstablishEmailAddressOnGroupLink
		{
			get { this.EnsureChildControls(); return this.establishEmailAddrOnGroupLink; }
		}

		IExchangeTaskLink ExchangePropertiesControlPresenter._IExchangePropertiesControl.CreateMailBoxLink
		{
			get { this.EnsureChildControls(); return this.createMailBoxLink; }
		}

		/// <summary>
		/// Stores the array reference as given and does not render anything here; the value is only
		/// serialized later in OnPreRender.
		/// </summary>
		void ExchangePropertiesControlPresenter._IExchangePropertiesControl.SetWarnings(string[] warnings)
		{
			this.exchangeWarnings = warnings;
		}

		#endregion IExchangePropertiesControl Members

		/// <summary>
		/// Maps each property page to its tab title and to its viewer and editor types. The lookups
		/// swallow every exception, so a page missing from the map yields a null viewer or editor,
		/// or an empty title, instead of throwing.
		/// </summary>
		private static class TabPageHelper
		{
			#region tabPageInfo
			/// <summary>
			/// Titles are lambdas, so the resource string is read each time Title is accessed
			/// rather than once at static initialization. That lets it follow the culture of the
			/// current request.
			/// </summary>
			private static System.Collections.Generic.Dictionary<ExchangePropertyPage, TabPageInfo> tabPageInfo =
				new System.Collections.Generic.Dictionary<ExchangePropertyPage, TabPageInfo>()
				{
					{ExchangePropertyPage.General, new TabPageInfo(() => ManageDirectoryStrings.General, typeof(GeneralExchangeParametersViewer),
						typeof(GeneralExchangeParametersEditor))},
					{ExchangePropertyPage.EmailAddresses, new TabPageInfo(() => ManageDirectoryStrings.EmailAddressTitle,
						typeof(EmailAddressesExchangeParametersViewer), typeof(EmailAddressesExchangeParametersEditor))},
					{ExchangePropertyPage.Delegation, new TabPageInfo(() => ManageDirectoryStrings.Delegation, typeof(DelegationExchangeParametersViewer),
						typeof(DelegationExchangeParametersEditor))},
					{ExchangePropertyPage.MailboxUsage, new TabPageInfo(() => ManageDirectoryStrings.MailboxUsage, typeof(MailboxUsageExchangeParametersViewer),
						typeof(MailboxUsageExchangeParametersEditor))},
					{ExchangePropertyPage.MailTip, new TabPageInfo(() => ManageDirectoryStrings.MailTip, typeof(MailTipExchangeParametersViewer),
						typeof(MailTipExchangeParametersEditor))},
					{ExchangePropertyPage.DeliveryManagement, new TabPageInfo(() => ManageDirectoryStrings.DeliveryManagement,
						typeof(DeliveryManagementExchangeParametersViewer), typeof(DeliveryManagementExchangeParametersEditor))},
					{ExchangePropertyPage.MessageApproval, new TabPageInfo(() => ManageDirectoryStrings.MessageApproval,
						typeof(MessageApprovalExchangeParametersViewer), typeof(MessageApprovalExchangeParametersEditor))},
					{ExchangePropertyPage.MailFlowSettings, new TabPageInfo(() => ManageDirectoryStrings.MailFlowSettings,
						typeof(MailFlowSettingsExchangeParametersViewer), typeof(MailFlowSettingsExchangeParametersEditor))},
					{ExchangePropertyPage.CalendarSettings, new TabPageInfo(() => ManageDirectoryStrings.CalendarSettings,
						typeof(CalendarSettingsExchangeParametersViewer), typeof(CalendarSettingsExchangeParametersEditor))},
					{ExchangePropertyPage.AutomaticReplies, new TabPageInfo(() => ManageDirectoryStrings.AutomaticReplies,
						typeof(AutomaticRepliesExchangeParametersViewer), typeof(AutomaticRepliesExchangeParametersEditor))},
					{ExchangePropertyPage.MailboxFeatures, new TabPageInfo(() => ManageDirectoryStrings.MailboxFeatures,
						typeof(MailboxFeaturesExchangeParametersViewer), typeof(MailboxFeaturesExchangeParametersEditor))}
				};
			#endregion

			#region TabPageInfo

			private class TabPageInfo
			{
				private Func<string> titleGetter;
				private Type viewerType, editorType;

				public TabPageInfo(Func<string> titleGetter, Type viewerType, Type editorType)
				{
					this.titleGetter = titleGetter;
					this.viewerType = viewerType;
					this.editorType = editorType;
				}

				public string Title
				{
					get { return this.titleGetter(); }
				}

				public Type ViewerType
				{
					get { return this.viewerType; }
				}

				public Type EditorType
				{
					get { return this.editorType; }
				}
			}

			#endregion  TabPageInfo

			#region Static Members

			public static ExchangeParametersViewer CreateViewer(ExchangePropertyPage propertyPage)
			{
				try
				{
					// Calls the type's parameterless constructor. A missing key
					// (KeyNotFoundException), a failing constructor or a failed cast all end in
					// the catch and return null, and AddTabPage then skips the tab.
					return (ExchangeParametersViewer)Activator.CreateInstance(tabPageInfo[propertyPage].ViewerType);
				}
				catch (Exception)
				{
					return null;
				}
			}

			public static ExchangeParametersEditor CreateEditor(ExchangePropertyPage propertyPage)
			{
				try
				{
					return (ExchangeParametersEditor)Activator.CreateInstance(tabPageInfo[propertyPage].EditorType);
				}
				catch (Exception)
				{
					return null;
				}
			}

			public static string GetTitle(ExchangePropertyPage propertyPage)
			{
				try
				{
					// A page missing from the map gives an empty title rather than an exception.
					return tabPageInfo[propertyPage].Title;
				}
				catch (Exception)
				{
					return String.Empty;
				}
			}

			#endregion  Static Members
		}

		#region ExchangeAsyncDataItem

		/// <summary>
		/// The payload that OnPreRender serializes with JavaScriptUtils and sends to the client as
		/// this control's data item.
		/// </summary>
		private class ExchangeAsyncDataItem
		{
			private string[] warnings;
			private bool mailboxCreated;

			public string[] Warnings
			{
				get { return this.warnings; }
				set { this.warnings = value; }
			}

			public bool MailboxCreated
			{
				get { return this.mailboxCreated; }
				set { this.mailboxCreated = value; }
			}
		}

		#endregion ExchangeAsyncDataItem

		#region Properties

		public bool MailboxCreated
		{
			// Defaults to true until something stores a value in view state.
			get { return ViewStateAccessor.GetValue<bool>("mailboxCreated", true); }
			set { this.ViewStateAccessor.SetValue("mailboxCreated", value); }
		}

		[ClientPropertyName("requireLoadParameters")]
		[ClientProperty]
		public bool RequireLoadParameters
		{
			// Defaults to true and is sent to the client component as "requireLoadParameters".
			get { return ViewStateAccessor.GetValue<bool>("requireLoadParameters", true); }
			set { this.ViewStateAccessor.SetValue("requireLoadParameters", value); }
		}

		public bool PrintView
		{
			get { return ViewStateAccessor.GetValue<bool>("printView", false); }

			// The getter reads only view state, but the setter also pushes the flag into child
			// controls.
			set
			{
				ViewStateAccessor.SetValue("printView", value);
				// The viewers dictionary and the tab control are created in CreateChildControls,
				// so they must exist before the loop. Editors do not receive the flag, only the
				// tab control and the viewers.
				this.EnsureChildControls();
				tabControl.PrintView = value;

				foreach (var parametersViewer in exchangeViewers)
				{
					parametersViewer.Value.PrintView = value;
				}
			}
		}

		#endregion  Properties

		#region Overrides

		/// <summary>
		/// Adds the CSS classes of the control to the specified builder.
		/// </summary>
		/// <param name="cssClassBuilder">A <see cref="T:System.Text.StringBuilder" /> that collects the CSS classes of the control.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// The base call and HtmlUtils both write into the builder, so a null builder is
			// rejected before either runs.
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);

			// When PrintView is true the class list gains "exPropertyControl-printView" after the
			// default class. A stylesheet can then target print mode through the same root
			// element.
			if (this.PrintView) { HtmlUtils.AddCssClass(cssClassBuilder, PrintViewCssClass); }
		}

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			// The presenter gets this control as its view and works with it only through the
			// _IExchangePropertiesControl members.
			return new ExchangePropertiesControlPresenter(this);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			this.contentPanel = new Panel();
			this.Controls.Add(this.contentPanel);
			this.contentPanel.CssClass = ContentPanelCssClass;

			this.contentUpdatePanel = new Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel();
			this.contentPanel.Controls.Add(this.contentUpdatePanel);
			// In Conditional mode the panel refreshes only when a postback comes from its own
			// children or triggers, or when its Update method is called. Other async postbacks on
			// the page leave it unchanged.
			this.contentUpdatePanel.UpdateMode = System.Web.UI.UpdatePanelUpdateMode.Conditional;

			// The fixed ID "RLoadField" keeps the field's client name stable, so its posted value
			// binds back on the next postback.
			HiddenField postponedLoadingStateField = new HiddenField();
			this.contentUpdatePanel.ContentTemplateContainer.Controls.Add(postponedLoadingStateField);
			postponedLoadingStateField.ID = "RLoadField";
			postponedLoadingStateField.CssClass = PostponedLoadingStateFieldCssClass;

			// The loading panel sits outside the update panel, so a partial refresh of the content
			// does not replace it.
			this.loadingPanel = new Panel();
			this.Controls.Add(this.loadingPanel);
			this.loadingPanel.CssClass = LoadingPanelCssClass;
			this.loadingPanel.Controls.Add(new LoadingPanel());

			// These dictionaries must exist before AddTabControl, because AddTabPage fills them.
			this.exchangeViewers = new System.Collections.Generic.Dictionary<ExchangePropertyPage, IExchangeParametersViewer>();
			this.tabPages = new System.Collections.Generic.Dictionary<ExchangePropertyPage, ITabPage>();
			this.exchangeEditors = new System.Collections.Generic.Dictionary<ExchangePropertyPage, IExchangeParametersEditor>();

			// All three helpers append to the update panel's template in this order, which is also
			// the render order: tabs, then message panel, then buttons.
			this.AddTabControl();
			this.AddExchangeMessagePanel();
			this.AddButtons();

			// hide initial controls
			this.tabControl.Visible = false;
			this.exchangeMessagePanel.Visible = false;
			this.createMailBoxLink.Visible = false;
			this.establishEmailAddrLink.Visible = false;
			this.establishEmailAddrOnGroupLink.Visible = false;
			this.removeExchangeAttributesLink.Visible = false;
			this.buttonPanel.Visible = false;

			// Each tab page and editor is hidden on its own as well. To show one page, the
			// presenter must make both the tab control and that page visible.
			foreach (var tabPage in this.tabPages)
			{
				tabPage.Value.Visible = false;
			}

			foreach (var exchangeEditor in this.exchangeEditors)
			{
				exchangeEditor.Value.Visible = false;
			}
		}

		/// <summary>
		/// Gets the <see cref="T:System.Web.UI.HtmlTextWriterTag" /> value that corresponds to this control.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag" /> enumeration values.</returns>
		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// A full postback or a page without a ScriptManager skips this. The data item is only
			// meaningful to the client during a partial update.
			ScriptManager sm = ScriptManager.GetCurrent(this.Page);
			if (sm != null && sm.IsInAsyncPostBack)
			{
				ExchangeAsyncDataItem asyncDataItem = new ExchangeAsyncDataItem();
				asyncDataItem.Warnings = this.exchangeWarnings;
				asyncDataItem.MailboxCreated = this.MailboxCreated;

				// The data item is keyed by this control, so the client component receives its
				// warnings and MailboxCreated flag as a JSON string after each partial update.
				sm.RegisterDataItem(this, JavaScriptUtils.Serialize(asyncDataItem));
			}
		}

		#endregion  Overrides

		#region properties

		/// <summary>
		/// Gets or sets the target directory object that is edited.
		/// </summary>
		/// <value>The target directory object that is edited.</value>
		public Daldalio.Adaxes.Web.Common.BoundDirectoryObjectInfo TargetObject
		{
			get { return this.targetObject; }
			set
			{
				// Null is rejected here. ConfigurationElement below has no such check.
				if (value == null) { throw new ArgumentNullException("value"); }

				this.targetObject = value;
			}
		}

		public DirectoryObjectExchangeSectionElement ConfigurationElement
		{
			get { return this.configurationElement; }
			set { this.configurationElement = value; }
		}

		#endregion properties

		#region private helpers

		private void AddTabControl()
		{
			this.tabControl = new TabControl();
			this.contentUpdatePanel.ContentTemplateContainer.Controls.Add(this.tabControl);
			this.tabControl.CssClass = TabControlCssClass;

			// This walks every name in the enum and parses it back to its value. For example,
			// "General" gives ExchangePropertyPage.General, and AddTabPage adds a tab with
			// GeneralExchangeParametersViewer and the General title.
			string[] propertyPageNames = Enum.GetNames(typeof(ExchangePropertyPage));
			foreach (string propertyPageName in propertyPageNames)
			{
				ExchangePropertyPage propertyPage =
					(ExchangePropertyPage)Enum.Parse(typeof(ExchangePropertyPage), propertyPageName);

				this.AddTabPage(propertyPage);
			}
		}

		private void AddTabPage(ExchangePropertyPage propertyPage)
		{
			// The title is read once and shared by the tab page and the editor, so both show the
			// same text.
			string title = TabPageHelper.GetTitle(propertyPage);

			ExchangeParametersViewer parametersViewer = TabPageHelper.CreateViewer(propertyPage);
			// With no viewer, no tab is created for this page, but the editor below can still be
			// added on its own.
			if (parametersViewer != null)
			{
				TabPage tabPage = new TabPage();
				this.tabControl.TabPages.Add(tabPage);
				this.tabPages.Add(propertyPage, tabPage);

				tabPage.Title = title;
				tabPage.Controls.Add(parametersViewer);
				this.exchangeViewers.Add(propertyPage, parametersViewer);
			}

			ExchangeParametersEditor parametersEditor = TabPageHelper.CreateEditor(propertyPage);
			if (parametersEditor != null)
			{
				// The editor goes directly into the update panel template, next to the tab control
				// rather than inside it.
				this.contentUpdatePanel.ContentTemplateContainer.Controls.Add(parametersEditor);
				parametersEditor.Title = title;
				parametersEditor.ExchangeValidationGroup = ExchangeValidationGroup;
				this.exchangeEditors.Add(propertyPage, parametersEditor);
			}
		}

		private void AddExchangeMessagePanel()
		{
			this.exchangeMessagePanel = new Panel();
			this.contentUpdatePanel.ContentTemplateContainer.Controls.Add(this.exchangeMessagePanel);
			this.exchangeMessagePanel.CssClass = MessagePanelCssClass;
			
			this.exchangeMessageLabel = new Label();
			this.exchangeMessagePanel.Controls.Add(this.exchangeMessageLabel);
			this.exchangeMessageLabel.CssClass = MessageLabelCssClass;

			// This can be null when the page has no ScriptManager; the links are then created but
			// not registered.
			ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);

			this.removeExchangeAttributesLink = new ExchangeTaskLink();
			this.removeExchangeAttributesLink.ID = "RemoveExAttrLnk";
			this.exchangeMessagePanel.Controls.Add(this.removeExchangeAttributesLink);
			this.removeExchangeAttributesLink.ExchangeTask = ExchangeTask.RemoveExchangeAttributes;
			// This link is not registered with RegisterPostBackControl, so inside the update panel
			// it posts back asynchronously. The three links below are registered and cause full
			// page postbacks.
			this.removeExchangeAttributesLink.CssClass = "inline-block";

			this.establishEmailAddrOnGroupLink = new ExchangeTaskLink();
			this.establishEmailAddrOnGroupLink.ID = "MailEnableGrLnk";
			this.exchangeMessagePanel.Controls.Add(this.establishEmailAddrOnGroupLink);
			this.establishEmailAddrOnGroupLink.ExchangeTask = ExchangeTask.GroupMailEnable;
			this.establishEmailAddrOnGroupLink.CssClass = "inline-block";
			if (scriptManager != null) { scriptManager.RegisterPostBackControl(this.establishEmailAddrOnGroupLink); }

			this.createMailBoxLink = new ExchangeTaskLink();
			this.createMailBoxLink.ID = "CreateMBoxLnk";
			this.exchangeMessagePanel.Controls.Add(this.createMailBoxLink);
			this.createMailBoxLink.ExchangeTask = ExchangeTask.CreateMailbox;
			this.createMailBoxLink.CssClass = "inline-block";
			if (scriptManager != null) { scriptManager.RegisterPostBackControl(this.createMailBoxLink); }

			this.establishEmailAddrLink = new ExchangeTaskLink();
			this.establishEmailAddrLink.ID = "MailEnableLnk";
			this.exchangeMessagePanel.Controls.Add(this.establishEmailAddrLink);
			this.establishEmailAddrLink.ExchangeTask = ExchangeTask.MailEnable;
			this.establishEmailAddrLink.CssClass = "inline-block";
			if (scriptManager != null) { scriptManager.RegisterPostBackControl(this.establishEmailAddrLink); }
		}

		private void AddButtons()
		{
			this.buttonPanel = new Panel();
			this.contentUpdatePanel.ContentTemplateContainer.Controls.Add(this.buttonPanel);
			// "form-buttons" comes from the shared styles, and the second class scopes the panel
			// to this control.
			this.buttonPanel.CssClass = "form-buttons " + ButtonsPanelCssClass;

			this.submitButton = new Button();
			this.submitButton.ID = "save";
			this.buttonPanel.Controls.Add(this.submitButton);
			this.submitButton.CssClass = "button " + SubmitButtonCssClass;
			this.submitButton.ValidationGroup = ExchangeValidationGroup;
			this.submitButton.Text = Strings.Save;

			this.cancelButton = new Button();
			this.cancelButton.ID = "cancel";
			// Cancel skips validation, so invalid editor fields cannot block it. With
			// UseSubmitBehavior false it posts back through script instead of acting as a form
			// submit button.
			this.cancelButton.CausesValidation = false;
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.cancelButton.CssClass = "button";
			this.cancelButton.Text = Strings.Cancel;
			this.cancelButton.UseSubmitBehavior = false;

			// Links the Save and Cancel buttons to this control as the form parent, with the
			// loading panel off. It is added to contentPanel outside the update panel, so partial
			// refreshes do not recreate it.
			FormSubmitComponent formSubmit = new FormSubmitComponent();
			formSubmit.ShowLoadingPanel = false;
			formSubmit.SubmitButton = this.submitButton;
			formSubmit.CancelButton = this.cancelButton;
			formSubmit.FormParentElement = this;

			this.contentPanel.Controls.Add(formSubmit);
		}

		#endregion private helpers

		#region Explicit interface members for partial compatibility with designer control

		/// <summary>
		/// These explicit IControl events forward to the real Control lifecycle events. A handler
		/// added through the interface therefore runs at the normal Init, Load and PreRender
		/// stages.
		/// </summary>
		event System.EventHandler IControl.Init { add { this.Init += value; } remove { this.Init -= value; } }
		event System.EventHandler IControl.Load { add { this.Load += value; } remove { this.Load -= value; } }
		event System.EventHandler IControl.PreRender { add { this.PreRender += value; } remove { this.PreRender -= value; } }

		#endregion
	}
}
