/*
 * A rollup button whose content panel lets the user pick an export format for a set of directory
 * objects, and which raises Export on the server. SetExportObjects serializes the objects into a
 * hidden field and rebuilds the format radio buttons from the providers that fit the objects'
 * types. OnLoad builds the buttons from all configured providers if nothing has built them yet. On
 * a click of the export button, the handler reads the checked provider name, finds that provider
 * in the configuration, deserializes the hidden field and passes the object paths to Export
 * handlers. The client script gets the element IDs and each provider's supported types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ExportRollupButtonControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ExportRollupButtonControl")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ExportRollupButton : RollupButton
	{
		#region Events

		/// <summary>
		/// Handlers are stored in the control's Events list under the shared static key, which
		/// OnExport reads back.
		/// </summary>
		public event EventHandler<ExportEventArgs> Export
		{
			add
			{
				Events.AddHandler(exportEventKey, value);
			}
			remove
			{
				Events.RemoveHandler(exportEventKey, value);
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// An empty title hides the whole title panel in OnPreRender.
		/// </summary>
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


		public string TitlePanelCssClass
		{
			get
			{
				EnsureChildControls();
				return titlePanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				titlePanel.CssClass = value;
			}
		}


		public string RadioButtonsPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return radioButtonsPanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				radioButtonsPanel.CssClass = value;
			}
		}


		/// <summary>
		/// Unlike the other CSS properties, this one lives in view state and is only read when
		/// EnsureRadioButtons creates each button panel. Setting it after the buttons exist does
		/// not restyle them.
		/// </summary>
		public string RadioButtonPanelCssClass
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("RadioButtonPanelCssClass", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("RadioButtonPanelCssClass", value);
			}
		}


		public string FooterPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return footerPanel.CssClass;
			}
			set
			{
				EnsureChildControls();
				footerPanel.CssClass = value;
			}
		}


		public string ExportButtonCssClass
		{
			get
			{
				EnsureChildControls();
				return exportButton.CssClass;
			}
			set
			{
				EnsureChildControls();
				exportButton.CssClass = value;
			}
		}


		public string CancelButtonCssClass
		{
			get
			{
				EnsureChildControls();
				return cancelButton.CssClass;
			}
			set
			{
				EnsureChildControls();
				cancelButton.CssClass = value;
			}
		}
		#endregion


		#region Public methods

		/// <summary>
		/// With an empty collection, exportObjectTypes ends up empty, so only providers with no
		/// SupportedObjectTypes are offered.
		/// </summary>
		public void SetExportObjects(ICollection<DirectoryObjectInfo> exportObjects)
		{
			if (exportObjects == null)
			{
				throw new ArgumentNullException("exportObjects");
			}

			EnsureChildControls();
			JavaScriptSerializer serializer = CreateSerializer();
			exportObjectsHidden.Value = serializer.Serialize(exportObjects);
			// Objects with a null or empty Type add nothing, so they can never match a
			// type-restricted provider.
			exportObjectTypes = new List<string>();
			foreach (DirectoryObjectInfo info in exportObjects)
			{
				if (!String.IsNullOrEmpty(info.Type))
				{
					exportObjectTypes.Add(info.Type);
				}
			}

			// Forced, so that buttons already built in OnLoad from all providers are replaced by
			// the filtered set.
			EnsureRadioButtons(true);
		}
		#endregion


		#region Overrides of ScriptControl

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EnsureChildControls();
			// exportObjectTypes is a plain field, so on a postback it is null here and all
			// providers are offered, unless SetExportObjects ran earlier in the request.
			EnsureRadioButtons(false);

			ScriptManager manager = ScriptManager.GetCurrent(Page);
			if (manager != null)
			{
				// Registering the button makes a click inside an UpdatePanel cause a full postback
				// instead of an asynchronous one.
				manager.RegisterPostBackControl(exportButton);
			}
		}

		#endregion


		#region Overrides of ChildControlCreator

		protected override void PopulateContentPanel()
		{
			// Hidden
			exportObjectsHidden = new HiddenField();
			// Fixed IDs keep the client IDs and posted values matching across requests.
			exportObjectsHidden.ID = "exportObjectHidden";
			ContentPanel.Controls.Add(exportObjectsHidden);

			// Title
			titlePanel = new Panel();
			titleLabel = new Label();
			titlePanel.Controls.Add(titleLabel);
			ContentPanel.Controls.Add(titlePanel);

			// RadioButtons
			radioButtonsPanel = new Panel();
			ContentPanel.Controls.Add(radioButtonsPanel);

			// Footer
			footerPanel = new Panel();

			exportButton = new Button();
			exportButton.Text = Strings.Export;
			// The width comes from a resource string and is parsed with the invariant culture,
			// e.g. "100px".
			exportButton.Width = new Unit(Strings.ExportButtonWidth, CultureInfo.InvariantCulture);
			exportButton.Click += new EventHandler(ExportButton_Click);
			exportButton.ID = "EBtn";
			footerPanel.Controls.Add(exportButton);

			cancelButton = new Button();
			cancelButton.ID = "CBtn";
			cancelButton.Text = Strings.Cancel;
			footerPanel.Controls.Add(cancelButton);

			ContentPanel.Controls.Add(footerPanel);
		}

		#endregion


		#region Overrides of Control

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			titlePanel.Visible = !String.IsNullOrEmpty(titleLabel.Text);
		}

		#endregion


		#region Overrides of ScriptControlBase

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			base.BuildScriptDescriptor(descriptor);

			descriptor.AddElementProperty("exportButton", exportButton.ClientID);
			descriptor.AddElementProperty("cancelButton", cancelButton.ClientID);
			descriptor.AddElementProperty("exportObjectsHiddenField", exportObjectsHidden.ClientID);

			// Add info about providers supporting specific object types
			Dictionary<string, string[]> providersInfo = new Dictionary<string, string[]>();
			// Providers with an empty type list are left out. Provider names must be unique, since
			// Dictionary.Add throws on a duplicate key.
			foreach (IExportProvider provider in WebConfig.Current.ExportProviders)
			{
				if (provider.SupportedObjectTypes.Count != 0)
				{
					string[] supportedTypes = new string[provider.SupportedObjectTypes.Count];
					provider.SupportedObjectTypes.CopyTo(supportedTypes, 0);
					providersInfo.Add(provider.Name, supportedTypes);
				}
			}
			descriptor.AddProperty("providerSupportedTypes", providersInfo);

			// Add RadioButton IDs
			string[] radioButtonIds = new string[radioButtons.Count];
			// The IDs follow creation order, which matches the order of availableProviders.
			for (int i = 0; i < radioButtons.Count; i++)
			{
				radioButtonIds[i] = radioButtons[i].ClientID;
			}
			descriptor.AddProperty("radioButtonIDs", radioButtonIds);
		}

		#endregion


		protected virtual void OnExport(ExportEventArgs args)
		{
			EventHandler<ExportEventArgs> handler = Events[exportEventKey] as EventHandler<ExportEventArgs>;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		
		#region Child controls Event handlers
		/// <summary>
		/// If several buttons were checked, the last one wins, but the shared GroupName normally
		/// allows only one.
		/// </summary>
		private void ExportButton_Click(object sender, EventArgs e)
		{
			string providerName = null;
			for (int i = 0; i < radioButtons.Count; i++)
			{
				if (radioButtons[i].Checked)
				{
					providerName = radioButtons[i].Attributes["value"];
				}
			}

			// Nothing was checked, for example when no format was available, so no event is
			// raised.
			if (providerName == null)
			{
				return;
			}

			IExportProvider provider = null;
			// The provider is matched by exact, case-sensitive Name, and the last match wins.
			for (int i = 0; i < WebConfig.Current.ExportProviders.Count; i++)
			{
				if (WebConfig.Current.ExportProviders[i].Name == providerName)
				{
					provider = WebConfig.Current.ExportProviders[i];
				}
			}

			if (provider == null)
			{
				return;
			}

			// Get data
			if (String.IsNullOrEmpty(exportObjectsHidden.Value))
			{
				// SetExportObjects was never called, so there is nothing to export.
				return;
			}

			JavaScriptSerializer serializer = CreateSerializer();
			var objects = serializer.Deserialize<DirectoryObjectInfo[]>(exportObjectsHidden.Value);

			List<string> exportObjectPaths = new List<string>(objects.Length);
			for (int i = 0; i < objects.Length; i++)
			{
				// Only each object's Path reaches the event; the other deserialized fields are
				// dropped.
				exportObjectPaths.Add(objects[i].Path.ToString());
			}

			OnExport(new ExportEventArgs(provider, exportObjectPaths));
		}
		#endregion


		#region Private methods

		/// <summary>
		/// Without forcing, an existing list is kept as is. With forcing, both the list and the
		/// panel's controls are cleared before rebuilding.
		/// </summary>
		private void EnsureRadioButtons(bool forseRecreate)
		{
			if (radioButtons != null)
			{
				if (!forseRecreate)
				{
					return;
				}

				radioButtons.Clear();
				radioButtonsPanel.Controls.Clear();
			}
			else
			{
				radioButtons = new List<RadioButton>();
			}

			List<IExportProvider> availableProviders;
			if (exportObjectTypes != null)
			{
				availableProviders = new List<IExportProvider>();
				// BinarySearch needs the list sorted with the same comparer. For example, ["user",
				// "Group"] sorts to ["Group", "user"], and a provider supporting "group" still
				// matches.
				exportObjectTypes.Sort(StringComparer.OrdinalIgnoreCase);
				foreach (IExportProvider provider in WebConfig.Current.ExportProviders)
				{
					if (provider.SupportedObjectTypes.Count == 0)
					{
						// A provider with no listed types accepts any object type.
						availableProviders.Add(provider);
					}
					else
					{
						foreach (string objectType in provider.SupportedObjectTypes)
						{
							if (exportObjectTypes.BinarySearch(objectType, StringComparer.OrdinalIgnoreCase) >= 0)
							{
								availableProviders.Add(provider);
								// The break adds a provider once, even if several of its types
								// match.
								break;
							}
						}
					}
				}
			}
			else
			{
				availableProviders = new List<IExportProvider>(WebConfig.Current.ExportProviders);
			}

			// With no available provider, only a message is shown and radioButtons stays empty.
			if (availableProviders.Count == 0)
			{
				Label label = new Label();
				label.Text = Strings.NoFormatAvailable;
				radioButtonsPanel.Controls.Add(label);
				return;
			}

			Label l = new Label();
			l.Text = Strings.ChooseFormat;
			radioButtonsPanel.Controls.Add(l);
			foreach (IExportProvider provider in availableProviders)
			{
				Panel buttonPanel = new Panel();
				buttonPanel.CssClass = RadioButtonPanelCssClass;

				RadioButton button = new RadioButton();
				button.GroupName = "ChooseFormat";
				// The first button created is checked by default.
				button.Checked = (radioButtons.Count == 0);
				// The provider name travels in the "value" attribute, which ExportButton_Click
				// reads back.
				button.Attributes["value"] = provider.Name;
				button.Text = provider.Title;

				buttonPanel.Controls.Add(button);
				radioButtonsPanel.Controls.Add(buttonPanel);

				radioButtons.Add(button);
			}
		}


		/// <summary>
		/// The same converter is used for serializing and deserializing, so the hidden field's JSON
		/// round-trips.
		/// </summary>
		private static JavaScriptSerializer CreateSerializer()
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			serializer.RegisterConverters(new JavaScriptConverter[] { new DirectoryObjectInfoConverter() });
			return serializer;
		}
		#endregion


		#region Fields
		private static readonly object exportEventKey = new object();

		private Panel titlePanel;
		private Label titleLabel;
		private Panel radioButtonsPanel;
		private List<RadioButton> radioButtons;

		private HiddenField exportObjectsHidden;
		private Panel footerPanel;
		private Button exportButton;
		private Button cancelButton;
		/// <summary>
		/// This is null until SetExportObjects runs in the current request; null means no type
		/// filtering.
		/// </summary>
		private List<string> exportObjectTypes;
		#endregion
	}
}
