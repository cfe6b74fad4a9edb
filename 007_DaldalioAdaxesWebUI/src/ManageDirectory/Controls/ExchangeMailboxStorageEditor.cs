/*
 * Renders a web control that lists Exchange mailbox stores grouped by server. It shows them as
 * radio buttons in single-selection mode or as check boxes in multiple-selection mode, and it
 * carries the chosen store GUIDs across postbacks. The presenter interface exposes BindDataSource
 * and DisplayMessage, which either build that list or show a message in its place.
 * SetAllowedMailboxStorages, SelectedStorages and Mode must be set before BindDataSource runs,
 * because each of them throws once the input controls exist. The selection comes from posted
 * fields, from control state, or from defaults chosen during binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Permissions;

using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	///  <summary>
	///  Represents a generic editor that allows to select values of the
	///  "homeMDB" property.
	///  </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[Common.ClientScriptReference(
		ScriptFilePath = "~/ClientSide/ManageDirectory/ExchangeMailboxStorageEditor.js")]
	[Common.ClientScriptComponentType("Daldalio.Adaxes.ExchangeMailboxStorageEditor")]
	[ValidationProperty("SelectedStorages")]
	public sealed class ExchangeMailboxStorageEditor
		: Common.Controls.ViewScriptControlBase
		, ExchangeMailboxStorageEditorPresenter._IExchangeMailboxStorageEditor
		, IPostBackDataHandler
	{
		// CSS classes
		private const string cssClass = "mboxStorageEditor";
		private const string storagesPanelCssClass = "mboxStorageEditor-storagesPnl";
		private const string storagesMessageLabelCssClass = "mboxStorageEditor-msgLbl";
		private const string storagesServerPanelCssClass = "mboxStorageEditor-serverPnl";
		private const string storageSelectionTypePanelCssClass =
			"mboxStorageEditor-sTypePnl";
		private const string storageSelectionTypeTitleCellCssClass =
			"mboxStorageEditor-titleCell";
		private const string storageSelectionTypeCtrlCellCssClass =
			"mboxStorageEditor-ctrlCell";
		private const string storageSelectionTypeDescriptionLabelCssClass =
			"mboxStorageEditor-descriptionLbl";
		private const string mailboxCountLabelCssClass = "mboxStorageEditor-mboxCountLbl";

		// Client IDs and control IDs
		private const string storageControlIdPrefix = "MStore";

		// Child controls

		// Panel that contains radio buttons listing the available storages.
		private Panel storagesPanel;
		// Panel visible only in mode ExchangeMailboxStorageEditorMode.Multiple that allows to
		// select a DropDownList option.
		private Panel storageSelectionTypePanel;
		// Visible in ExchangeMailboxStorageEditorMode.Multiple mode
		private DropDownList storageSelectionTypeDropDownList;
		private Common.Controls.Label storageSelectionTypeDescriptionLabel;
		// Visible in ExchangeMailboxStorageEditorMode.Single mode
		private Common.Controls.Label mailboxCountLabel;

		// Fields

		// List of HTML controls (INPUT type="radio" or "checkbox") that represent
		// the available storages. Initialized in BindDataSource.
		private List<HtmlInputControl> storagesInputControls;
		// The storages allowed for selection, used in BindDataSource
		private HashSet<Guid> allowedStorages;
		// The selected storages, initialized in LoadPostData,
		// from control state or in BindDataSource.
		// This set is copied to the output array in SelectedStorages.
		private HashSet<Guid> selectedStorages;


		/// <summary>
		/// Gets or sets name of the domain (used for addressing COM objects)
		/// that this editor works with.
		/// </summary>
		[DefaultValue("")]
		public string DomainName
		{
			get { return this.ViewStateAccessor.GetValue<string>("DomainName", string.Empty); }
			set { this.ViewStateAccessor.SetValue<string>("DomainName", value); }
		}

		/// <summary>
		/// Gets or sets the view mode of the Control.
		/// </summary>
		[DefaultValue(ExchangeMailboxStorageEditorMode.SingleSelection)]
		public ExchangeMailboxStorageEditorMode Mode
		{
			get { return this.ViewStateAccessor.GetValue<ExchangeMailboxStorageEditorMode>("Mode",
				ExchangeMailboxStorageEditorMode.SingleSelection); }
			set
			{
				// Assigning the current value again is always accepted. A real change is refused
				// after BindDataSource, since the input type, the naming and the filtering already
				// built depend on Mode.
				if (this.Mode != value)
				{
					if (storagesInputControls != null)
					{
						throw new InvalidOperationException();
					}
					this.ViewStateAccessor.SetValue<ExchangeMailboxStorageEditorMode>("Mode", value);
				}
			}
		}


		#region ExchangeMailboxStorageEditorPresenter._IExchangeMailboxStorageEditor members

		/// <summary>
		/// The explicit interface members only forward to the private methods, so outside code
		/// reaches them only through the presenter contract.
		/// </summary>
		void ExchangeMailboxStorageEditorPresenter._IExchangeMailboxStorageEditor.DisplayMessage(
			string message)
		{
			this.DisplayMessage(message);
		}

		void ExchangeMailboxStorageEditorPresenter._IExchangeMailboxStorageEditor.BindDataSource(
			ICollection<ExchangeServer> dataSource)
		{
			this.BindDataSource(dataSource);
		}

		#endregion


		#region IPostBackDataHandler Members

		/// <summary>
		/// Rebuilds the selection from scratch on every postback from each posted key that starts
		/// with UniqueID + IdSeparator + "MStore". This covers both the shared radio name and the
		/// per-checkbox names. Always returns true.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			if (postCollection == null)
			{
				throw new ArgumentNullException("postCollection");
			}

			// Replacing the set means a post with nothing checked leaves an empty selection rather
			// than the previous one.
			selectedStorages = new HashSet<Guid>();

			string prefix = (this.UniqueID + this.IdSeparator + storageControlIdPrefix);
			foreach (string key in postCollection.AllKeys)
			{
				if (key.StartsWith(prefix, StringComparison.Ordinal))
				{
					string postValue = postCollection[key];

					try
					{
						// A value that is not a well-formed GUID throws FormatException and is
						// skipped. Duplicate GUIDs collapse in the set.
						Guid guid = new Guid(postValue);
						selectedStorages.Add(guid);
					}
					catch (FormatException)
					{
						// Unrecognized format, ignore this value.
					}
				}
			}

			return true;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Without this registration, SaveControlState and LoadControlState below would never
			// be called.
			this.Page.RegisterRequiresControlState(this);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// storagesInputControls is filled by BindDataSource. Each input gets the HTML disabled
			// attribute because HtmlInputControl has no Enabled property of its own.
			if (!this.Enabled)
			{
				foreach (HtmlControl control in storagesInputControls)
				{
					control.Attributes.Add("disabled", "disabled");
				}

				storageSelectionTypeDropDownList.Enabled = false;
			}

			// The selection-type drop-down is only meaningful in multiple mode, and the mailbox
			// count label only in single mode.
			storageSelectionTypePanel.Visible = (this.Mode == ExchangeMailboxStorageEditorMode.MultipleSelection);
			mailboxCountLabel.Visible = (this.Mode == ExchangeMailboxStorageEditorMode.SingleSelection);
		}

		/// <summary>
		/// Builds the fixed skeleton in this order: the storages panel that BindDataSource fills,
		/// the hidden selection-type panel with its title, drop-down and description label, the
		/// mailbox count label, and a hidden field.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.CssClass = HtmlUtils.AddCssClass(this.CssClass, cssClass);

			storagesPanel = new Panel();
			this.Controls.Add(storagesPanel);
			storagesPanel.CssClass = storagesPanelCssClass;

			storageSelectionTypePanel = new Panel();
			this.Controls.Add(storageSelectionTypePanel);
			storageSelectionTypePanel.Visible = false;
			storageSelectionTypePanel.CssClass = storageSelectionTypePanelCssClass;
			{
				Table table = new Table();
				storageSelectionTypePanel.Controls.Add(table);
				table.HorizontalAlign = HorizontalAlign.Right;

				TableRow row = new TableRow();
				table.Rows.Add(row);

				TableCell cell = new TableCell();
				row.Cells.Add(cell);
				cell.CssClass = storageSelectionTypeTitleCellCssClass;
				{
					Daldalio.Adaxes.Web.UI.Common.Controls.Label label =
						new Daldalio.Adaxes.Web.UI.Common.Controls.Label();
					cell.Controls.Add(label);
					label.Text = ManageDirectoryStrings.HowToSelectMBoxStore;
				}

				cell = new TableCell();
				row.Cells.Add(cell);
				cell.CssClass = storageSelectionTypeCtrlCellCssClass;

				storageSelectionTypeDropDownList = new DropDownList();
				cell.Controls.Add(storageSelectionTypeDropDownList);
				{
					// Option values are enum names produced by ConvertToString.
					// MailboxSelectionType parses these same strings back, and
					// BuildScriptDescriptor uses them as dictionary keys.
					ListItem newItem = new ListItem(ManageDirectoryStrings.MBoxSelectionRotationOrder,
						ConvertToString(
						ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN));
					storageSelectionTypeDropDownList.Items.Add(newItem);
				}
				{
					ListItem newItem = new ListItem(ManageDirectoryStrings.MBoxSelectionLeastMailboxes,
						ConvertToString(
						ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER));
					storageSelectionTypeDropDownList.Items.Add(newItem);
				}

				// Its text is not set anywhere in this class. The per-option descriptions reach
				// the client component through BuildScriptDescriptor.
				storageSelectionTypeDescriptionLabel = new Common.Controls.Label();
				cell.Controls.Add(storageSelectionTypeDescriptionLabel);
				storageSelectionTypeDescriptionLabel.CssClass =
					storageSelectionTypeDescriptionLabelCssClass;
			}


			mailboxCountLabel = new Common.Controls.Label();
			this.Controls.Add(mailboxCountLabel);
			mailboxCountLabel.CssClass = mailboxCountLabelCssClass;

			// Browsers do not post unchecked radio buttons or check boxes. This field, named with
			// UniqueID, is always posted, so the page calls LoadPostData even when nothing is
			// selected.
			this.Controls.Add(new LiteralControl(
				"<input type=\"hidden\" name=\"" + this.UniqueID + "\" value=\"1\"/>"));
		}

		/// <summary>
		/// State is a Pair of the base state and either a Guid array or null. A non-null array
		/// replaces selectedStorages.
		/// </summary>
		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				Pair pair = (Pair)savedState;
				base.LoadControlState(pair.First);
				if (pair.Second != null)
				{
					selectedStorages = new HashSet<Guid>((Guid[])pair.Second);
				}
			}
		}

		protected override object SaveControlState()
		{
			object baseState = base.SaveControlState();
			Guid[] savedStorages = null;
			// The selection is kept here only while the control is hidden or disabled, because in
			// those cases no input values come back from the browser. An empty selection is stored
			// as null.
			if (!this.Visible || !this.Enabled)
			{
				// Ensure that the saved value remains even if the control is disabled
				savedStorages = this.SelectedStorages;
				if (savedStorages.Length == 0)
				{
					savedStorages = null;
				}
			}
			// Returning null when there is nothing to keep avoids writing an empty Pair into
			// control state.
			if (baseState == null && savedStorages == null)
			{
				return null;
			}
			else
			{
				return new Pair(baseState, savedStorages);
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			// The base descriptor is filled first, and the description map is then added for the
			// client component. Its keys are the same strings as the drop-down option values.
			base.BuildScriptDescriptor(descriptor);

			Dictionary<string, string> descriptions = new Dictionary<string, string>(2);
			descriptions.Add(
				ConvertToString(
				ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN),
				ManageDirectoryStrings.RoundRobinSelectTypeDescription);
			descriptions.Add(
				ConvertToString(
				ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER),
				ManageDirectoryStrings.LeastMailboxSelectTypeDescription);
			descriptor.AddProperty("storageSelectionTypeDescriptions", descriptions);
		}

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new ExchangeMailboxStorageEditorPresenter(this);
		}


		// Indicates whether the dataSource bound to the control
		// (through BindDataSource) contained at least one allowed mailbox store
		public bool ContainsMailboxStorages
		{
			// Is false before binding, after an empty data source, and when every store was
			// filtered out. Those paths leave no inputs even though the list exists.
			get { return storagesInputControls != null && storagesInputControls.Count > 0; }
		}


		/// <summary>
		/// Gets or sets the collection of currently selected mailbox storages
		/// from among the list specified in BindDataSource.
		/// </summary>
		/// <returns>An array of GUIDs of the selected mailbox storages. Never null.</returns>
		public Guid[] SelectedStorages
		{
			get
			{
				// Never returns null. The copy stops callers from changing the internal set, and
				// the element order follows HashSet enumeration.
				if (selectedStorages == null)
				{
					return new Guid[0];
				}
				Guid[] ret = new Guid[selectedStorages.Count];
				selectedStorages.CopyTo(ret, 0);
				return ret;
			}
			set
			{
				// Null is treated as an empty selection.
				if (value == null)
				{
					value = new Guid[0];
				}

				if (storagesInputControls != null)
				{
					throw new InvalidOperationException();
				}

				// The length is checked before duplicates collapse. For example, { g, g } in
				// single mode has length 2 and throws, even though it holds one distinct GUID.
				if (this.Mode == ExchangeMailboxStorageEditorMode.SingleSelection && value.Length > 1)
				{
					throw new ArgumentException(null, "value");
				}

				selectedStorages = new HashSet<Guid>(value);
			}
		}

		/// <summary>
		/// Gets or sets the method of selecting mailbox storage from the list
		/// of available ones.
		/// </summary>
		public ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxSelectionType
		{
			get
			{
				// EnsureChildControls makes sure the drop-down exists even if this property is
				// read before the control tree is built.
				EnsureChildControls();

				ListItem item = storageSelectionTypeDropDownList.Items[
					storageSelectionTypeDropDownList.SelectedIndex];

				ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM ret = (ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)
					UrlBuilder.ConvertStringToEnum(item.Value, typeof(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM));

				return ret;
			}
			// Selects the option whose parsed value equals the given value. A value with no
			// option, such as ADM_MAILBOXSTORAGESELECTIONTYPE_NONE, falls back to index 0, the
			// round-robin option.
			set
			{
				EnsureChildControls();

				for (int i = 0; i < storageSelectionTypeDropDownList.Items.Count; i++)
				{
					ListItem item = storageSelectionTypeDropDownList.Items[i];
					ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM type = (ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)
						UrlBuilder.ConvertStringToEnum(item.Value, typeof(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM));
					if (type == value)
					{
						storageSelectionTypeDropDownList.SelectedIndex = i;
						return;
					}
				}

				// If not found, select first option
				storageSelectionTypeDropDownList.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Gets or sets the message displayed when all available mailbox
		/// storages are disallowed by a property pattern.
		/// </summary>
		[Localizable(true)]
		public string AllMailboxStoragesAreNotAllowedMessage
		{
			// BindDataSource shows this text when stores exist but none of them passed the allowed
			// filter.
			get { return this.ViewStateAccessor.GetValue<string>("AllMailboxStoragesAreNotAllowedMessage", string.Empty); }
			set { this.ViewStateAccessor.SetValue<string>("AllMailboxStoragesAreNotAllowedMessage", value); }
		}


		/// <summary>
		/// Must be called before BindDataSource. In single mode, only GUIDs in this set are shown,
		/// so an empty collection hides every store. In multiple mode, every store is still shown,
		/// and the set limits only which stores are preselected.
		/// </summary>
		public void SetAllowedMailboxStorages(ICollection<Guid> storageGuids)
		{
			if (storageGuids == null)
			{
				throw new ArgumentNullException("storageGuids");
			}

			if (storagesInputControls != null)
			{
				// Can't do after BindDataSource() has already been performed.
				throw new InvalidOperationException();
			}
			allowedStorages = new HashSet<Guid>(storageGuids);
		}


		/// <summary>
		/// Clears any earlier content and starts a new input list. An empty data source shows the
		/// "no servers" message and returns with zero inputs, so ContainsMailboxStorages becomes
		/// false.
		/// </summary>
		private void BindDataSource(ICollection<ExchangeServer> dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}

			EnsureChildControls();
			storagesPanel.Controls.Clear();
			storagesInputControls = new List<HtmlInputControl>();

			if (dataSource.Count == 0)
			{
				DisplayMessage(ManageDirectoryStrings.NoExchangeServersFound);
				return;
			}

			// Populate from datasource
			if (selectedStorages == null)
			{
				// Defaults apply only when postback data, control state or SelectedStorages
				// supplied no selection. Multiple mode preselects every allowed store, or every
				// store when no allowed set was given. Single mode starts with nothing selected.
				selectedStorages = new HashSet<Guid>();
				if (this.Mode == ExchangeMailboxStorageEditorMode.MultipleSelection)
				{
					foreach (ExchangeServer server in dataSource)
					{
						foreach (ExchangeStorageDatabase mStore in server.MailboxStorageDatabases)
						{
							if (this.allowedStorages == null ||
								allowedStorages.Contains(mStore.ObjectGuid))
							{
								selectedStorages.Add(mStore.ObjectGuid);
							}
						}
					}
				}
			}

			// Build and Add controls

			int serverIndex = 0;
			// serverIndex advances for every server, including servers whose panel ends up hidden.
			// This keeps input IDs tied to positions in the data source.
			foreach (ExchangeServer server in dataSource)
			{
				Panel serverPanel = new Panel();
				storagesPanel.Controls.Add(serverPanel);
				serverPanel.CssClass = storagesServerPanelCssClass;

				HtmlGenericControl header = new HtmlGenericControl("h3");
				serverPanel.Controls.Add(header);
				header.InnerText = server.FullDisplayName;

				bool anyAllowed = false;
				for (int mStoreIndex = 0; mStoreIndex < server.MailboxStorageDatabases.Count; mStoreIndex++)
				{
					ExchangeStorageDatabase mStore = server.MailboxStorageDatabases[mStoreIndex];

					// Filter out disallowed storages
					if (this.Mode == ExchangeMailboxStorageEditorMode.MultipleSelection ||
						this.allowedStorages == null ||
						allowedStorages.Contains(mStore.ObjectGuid))
					{
						// Multiple mode lists every store regardless of the allowed set. Single
						// mode lists only allowed stores whenever a set was given.
						anyAllowed = true;

						Panel radioPanel = new Panel();
						serverPanel.Controls.Add(radioPanel);

						radioPanel.Controls.Add(new LiteralControl(
							"<span class=\"checkbox\">"));

						// Builds the input ID from the two positions. For example, the second
						// store of the first server gets "MStore_0_1". mStoreIndex counts all
						// stores of the server, not just the visible ones.
						string inputId = storageControlIdPrefix + "_" +
							serverIndex.ToString(CultureInfo.InvariantCulture) + "_" +
							mStoreIndex.ToString(CultureInfo.InvariantCulture);

						HtmlInputControl input;
						string hiddenContent;

						if (this.Mode == ExchangeMailboxStorageEditorMode.MultipleSelection)
						{
							// Each check box is its own form field named by its ID. Several can
							// therefore be posted at once, and each one matches the prefix in
							// LoadPostData.
							input = new HtmlInputCheckBox
							{
								Checked = selectedStorages.Contains(mStore.ObjectGuid)
							};
							input.ID = inputId;
							input.Name = inputId;

							hiddenContent = mStore.DatabaseName;
						}
						else
						{
							// All radio buttons share the name "MStore", so they form one group
							// and the browser posts at most one of them.
							HtmlInputRadioButton radioButton = new HtmlInputRadioButton();
							radioButton.Checked = selectedStorages.Contains(mStore.ObjectGuid);
							input = radioButton;
							input.ID = inputId;
							input.Name = storageControlIdPrefix;

							if (radioButton.Checked)
							{
								// The count label shows the mailbox count of the checked store.
								// The SelectedStorages setter allows at most one GUID in this
								// mode.
								mailboxCountLabel.Text = String.Format(CultureInfo.CurrentCulture,
									Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NumberOfMailboxes,
									mStore.MailboxCount);
							}

							hiddenContent = mStore.MailboxCount.ToString(
								CultureInfo.InvariantCulture);
						}

						// The span is written before the input and hidden from view. It holds the
						// database name in multiple mode and the mailbox count in single mode.
						radioPanel.Controls.Add(new LiteralControl(
								"<span style=\"display:none\">" + hiddenContent + "</span>"));
						radioPanel.Controls.Add(input);

						// An empty format string gives the standard hyphenated GUID form, which
						// LoadPostData parses back with new Guid.
						input.Value = mStore.ObjectGuid.ToString(string.Empty, CultureInfo.InvariantCulture);

						storagesInputControls.Add(input);

						HtmlGenericControl label = new HtmlGenericControl("label");
						// ClientID is read only after the input has joined the control tree, so
						// the label points at the rendered ID.
						label.Attributes.Add("for", input.ClientID);
						label.InnerText = mStore.FullDisplayName;
						radioPanel.Controls.Add(label);

						radioPanel.Controls.Add(new LiteralControl(
							"</span>"));
					}
				}

				// Servers with no listed store keep their panel but are not rendered.
				if (!anyAllowed)
				{
					serverPanel.Visible = false;
				}

				serverIndex++;
			}

			// If every store was filtered out, the server headers are removed and only the
			// not-allowed message remains.
			if (storagesInputControls.Count == 0)
			{
				storagesPanel.Controls.Clear();
				DisplayMessage(AllMailboxStoragesAreNotAllowedMessage);
			}
		}

		/// <summary>
		/// Displays a message instead of mailbox storages.
		/// </summary>
		/// <param name="message">The message to display.</param>
		private void DisplayMessage(string message)
		{
			// Appends the message to whatever the storages panel already holds. Only
			// BindDataSource clears the panel first.
			this.EnsureChildControls();

			Daldalio.Adaxes.Web.UI.Common.Controls.Label label =
				new Daldalio.Adaxes.Web.UI.Common.Controls.Label();
			this.storagesPanel.Controls.Add(label);
			label.CssClass = storagesMessageLabelCssClass;
			label.Text = message;
		}

		/// <summary>
		/// Converts an enumerator value (ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM)
		/// to string.
		/// </summary>
		private static string ConvertToString(
			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM storageSelectionType)
		{
			// One shared conversion keeps the drop-down values, the script descriptor keys and the
			// parsing in MailboxSelectionType consistent.
			return UrlBuilder.ConvertEnumToString(storageSelectionType);
		}
	}
}
