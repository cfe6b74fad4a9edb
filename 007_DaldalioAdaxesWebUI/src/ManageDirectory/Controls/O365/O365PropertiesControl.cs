/*
 * Shows and edits the Office 365 properties of one directory object and hands its logic to an
 * O365PropertiesControlPresenter. The presenter reaches the child controls and state through the
 * explicit _IO365PropertiesControl members. CreateChildControls builds an error panel, a
 * no-account message, a create-account button, a viewer, an editor and a loading panel. All of
 * these except the loading panel start hidden on the client side. BuildScriptDescriptor gives the
 * client script the target's path, the edit-only flag, any error text, and the names of a callback
 * handler with its load and save operations. The loaded O365Properties travel between requests
 * through client state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.O365;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.O365
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/O365PropertiesControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.O365PropertiesControl")]
	public class O365PropertiesControl : ViewScriptControlBase, O365PropertiesControlPresenter._IO365PropertiesControl
	{
		private const string DefaultCssClass = "o365PropCtrl";
		private const string MessagePanelCssClass = "o365PropCtrl-msgPnl";
		private const string CreateAccountPnlCssClass = "o365PropCtrl-createAccountPnl";
		private const string CreateAccountButtonCssClass = "o365PropCtrl-createAccountBtn";
		private const string LoadingPanelCssClass = "o365PropCtrl-loadingPnl";

		private BoundDirectoryObjectInfo targetObject;

		private O365PropertiesViewer viewer;
		private O365PropertiesEditor editor;
		private ErrorMessagePanel errorPanel;
		private Panel createAccountPanel;
		private Label noAccountMsgLabel;

		private PropertyPatternItemInfo locationPropertyPattern;
		private O365Properties o365Properties;

		public O365PropertiesControl()
			: base()
		{
			// Turns on the client state that LoadClientState and SaveClientState use to carry
			// o365Properties.
			EnabledClientState = true;
		}

		BoundDirectoryObjectInfo O365PropertiesControlPresenter._IO365PropertiesControl.TargetObject 
		{
			// Goes through the public TargetObject, so its null check also applies to the
			// presenter.
			get { return TargetObject; }
			set { TargetObject = value; }
		}

		string O365PropertiesControlPresenter._IO365PropertiesControl.ErrorMessage
		{
			get { return ErrorMessage; }
			set { errorPanel.ErrorMessage = value; }
		}

		string O365PropertiesControlPresenter._IO365PropertiesControl.NoAccountMessage
		{
			get
			{
				EnsureChildControls();
				return noAccountMsgLabel.Text;
			}
			set
			{
				EnsureChildControls();
				noAccountMsgLabel.Text = value;
			}
		}

		bool O365PropertiesControlPresenter._IO365PropertiesControl.CreateAccountEnabled
		{
			// Create-account availability is the server-side Visible flag of its panel. When it is
			// false, the panel is left out of the output entirely.
			get { return CreateAccountEnabled; }
			set { CreateAccountEnabled = value; }
		}

		IO365PropertiesViewer O365PropertiesControlPresenter._IO365PropertiesControl.Viewer
		{
			get 
			{ 
				EnsureChildControls();
				return viewer;
			}
		}

		IO365PropertiesEditor O365PropertiesControlPresenter._IO365PropertiesControl.Editor
		{
			get
			{
				EnsureChildControls();
				return editor;
			}
		}

		O365Properties O365PropertiesControlPresenter._IO365PropertiesControl.O365Properties
		{
			get { return o365Properties; }
			set { o365Properties = value; }
		}


		protected override IPresenter CreatePresenter()
		{
			return new O365PropertiesControlPresenter(this);
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			descriptor.AddProperty("callbackRequestHandlerKey", "O365CallbackRequestHandler");
			descriptor.AddProperty("callbackLoadOperationName", "LoadO365Properties");
			descriptor.AddProperty("callbackSaveOperationName", "SaveO365Properties");

			// TargetObject must be set before rendering. If it is still null, this line throws.
			descriptor.AddProperty("targetObjectPath", TargetObject.AdmObject.ADsPath);
			descriptor.AddProperty("editOnly", EditOnly);
			// The error text is sent only when it is non-empty. ErrorMessage defaults to an empty
			// string in view state.
			if (!String.IsNullOrEmpty(ErrorMessage))
				descriptor.AddProperty("errorMessage", ErrorMessage);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			// The default class goes in before the base adds its own classes.
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);

			base.BuildCssClass(cssClassBuilder);
		}

		protected override void LoadClientState(string source)
		{
			// On postback, restores o365Properties from the client-state string and replaces any
			// earlier value.
			o365Properties = JavaScriptUtils.Deserialize<O365Properties>(source);
		}

		protected override string SaveClientState()
		{
			// If nothing was loaded, this falls back to the base client state rather than
			// serializing null.
			if (o365Properties != null)
				return JavaScriptUtils.Serialize(o365Properties);

			return base.SaveClientState();
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			errorPanel = new Common.Controls.ErrorMessagePanel();
			Controls.Add(errorPanel);
			// Hidden on the client at first, like the message panel, the create-account panel, the
			// viewer and the editor. Only the loading panel is left showing.
			errorPanel.ClientVisible = false;

			Panel msgPanel = new Panel();
			Controls.Add(msgPanel);
			msgPanel.CssClass = MessagePanelCssClass;
			msgPanel.ClientVisible = false;

			noAccountMsgLabel = new Common.Controls.Label();
			msgPanel.Controls.Add(noAccountMsgLabel);

			createAccountPanel = new Common.Controls.Panel();
			Controls.Add(createAccountPanel);
			createAccountPanel.CssClass = CreateAccountPnlCssClass;
			createAccountPanel.ClientVisible = false;

			ClientButton createAccountButton = new ClientButton();
			createAccountPanel.Controls.Add(createAccountButton);
			createAccountButton.Text = global::Resources.Strings.Create;
			createAccountButton.CssClass = "button " + CreateAccountButtonCssClass;

			viewer = new O365PropertiesViewer();
			Controls.Add(viewer);
			viewer.ClientVisible = false;

			editor = new O365PropertiesEditor();
			Controls.Add(editor);
			editor.ClientVisible = false;

			Panel loadingPanel = new Common.Controls.Panel();
			Controls.Add(loadingPanel);
			loadingPanel.CssClass = LoadingPanelCssClass;

			LoadingPanel lp = new LoadingPanel();
			loadingPanel.Controls.Add(lp);
		}

		public BoundDirectoryObjectInfo TargetObject
		{
			get
			{
				return targetObject;
			}
			set
			{
				// Null is rejected here, but until the setter is first called the field is still
				// null.
				if (value == null)
					throw new ArgumentNullException("value");
				targetObject = value;
			}
		}

		public string ErrorMessage
		{
			// Held in view state so it survives postbacks. It defaults to an empty string when
			// nothing is stored.
			get { return ViewStateAccessor.GetValue("errorMessage", String.Empty) ; }
			set { ViewStateAccessor.SetValue("errorMessage", value); }
		}

		public bool EditOnly
		{
			// Held in view state and defaults to false. DirectoryObjectO365PropertySection sets it
			// from its constructor flag and clears it for print view.
			get { return ViewStateAccessor.GetValue("editOnly", false); }
			set { ViewStateAccessor.SetValue("editOnly", value); }
		}

		
		public bool ShowEditButton
		{
			get
			{
				EnsureChildControls();
				// Only the viewer's edit button is affected, not the editor.
				return viewer.ShowEditButton;
			}
			set
			{
				EnsureChildControls();
				viewer.ShowEditButton = value;
			}
		}

		public bool CreateAccountEnabled 
		{
			get
			{
				EnsureChildControls();
				return createAccountPanel.Visible;				
			}
			set
			{
				EnsureChildControls();
				createAccountPanel.Visible = value;
			}
		}

		public PropertyPatternItemInfo LocationPropertyPattern
		{
			get { return locationPropertyPattern; }
			set { locationPropertyPattern = value; }
		}

		public bool ContainsEditableControls
		{
			get
			{
				// Relies on Presenter being the O365PropertiesControlPresenter made in
				// CreatePresenter. The answer comes entirely from the presenter.
				return ((O365PropertiesControlPresenter)Presenter).ContainsEditableControls;
			}
		}

		public void Configure(O365PropertiesElement configElement)
		{
			((O365PropertiesControlPresenter)Presenter).Configure(configElement);
		}


		public void DataBind(IDictionary<string, PropertyInfo> propertiesInfo)
		{
			((O365PropertiesControlPresenter)Presenter).DataBind(propertiesInfo);
		} 

		public void AddModifications(IDictionary<string, PropertyModification> modificationMap)
		{
			((O365PropertiesControlPresenter)Presenter).AddModifications(modificationMap);
		}

		/// <summary>
		/// The explicit IControl events forward to the Control events of the same name.
		/// </summary>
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
	}
}
