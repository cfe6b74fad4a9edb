namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Security.Permissions;
	using System.Text;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.Exchange;
	using Daldalio.Adaxes.Adsi.Exceptions;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Search;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Configuration.Exchange;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
	using Daldalio.Adaxes.Web.Script;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Utils;

	using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
	using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;
	using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
	using Table = System.Web.UI.WebControls.Table;
	using TableCell = System.Web.UI.WebControls.TableCell;
	using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

	/// <summary>
	/// Represents a web control containing mailbox features editors
	/// </summary>
	[ClientScriptReference(
		ScriptFilePath = "~/ClientSide/ManageDirectory/MailboxFeaturesEditor.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.MailboxFeaturesEditor")]
	[RequiredScript(typeof(Dialog))]
	[RequiredScript(typeof(WizardDialog))]
	[RequiredScript(typeof(EnableUMFeatureWizard))]
	[RequiredScript(typeof(ConfigureUMFeatureDialog))]
	public class MailboxFeaturesEditor : ScriptControlBase, IMailboxFeaturesEditor
	{
		private const string DefaultCssClass = "mboxFeaturesEditor";

		/// <summary>
		/// A CSS class name for feature editor row
		/// </summary>
		private const string FeatureEditorRowCssClass = "mboxFeaturesEditor-editRow";

		/// <summary>
		/// A CSS class name for load error info cell
		/// </summary>
		private const string LoadErrorInfoCellCssClass = "mboxFeaturesEditor-errorInfoCell";

		/// <summary>
		/// A CSS class name for featule state check box
		/// </summary>
		private const string FeatureStateCheckBoxCssClass = "mboxFeaturesEditor-stCBox";

		/// <summary>
		/// A CSS class name for 'details' link
		/// </summary>
		private const string DetailsLinkCssClass = "mboxFeaturesEditor-detailsLnk";

		/// <summary>
		/// A CSS class name for hidden fields storing feature properties
		/// </summary>
		private const string FeaturePropertiesHiddenFieldCssClass = "mboxFeaturesEditor-propField";

		/// <summary>
		/// A CSS class name for feature properties dialogs
		/// </summary>
		private const string FeaturePropertiesDialogCssClass = "mboxFeaturesEditor-propDlg";

		/// <summary>
		/// A CSS class name for hidden fields holding enable features parameters
		/// </summary>
		private const string EnableParametersHiddenFieldCssClass = "mboxFeaturesEditor-eParamsField";

		/// <summary>
		/// A CSS class name for enable features parameters dialogs
		/// </summary>
		private const string EnableParametersDialogCssClass = "mboxFeaturesEditor-eParamsDlg";

		/// <summary>
		/// A CSS class name for features table
		/// </summary>
		private const string FeaturesTableCssClass = "mboxFeaturesEditor-featuresTable";

		/// <summary>
		/// A CSS class name for UM feature editor row
		/// </summary>
		private const string UMRowCssClass = "umRow";

		/// <summary>
		/// A CSS class name for ActiveSync feature editor row
		/// </summary>
		private const string ActiveSyncRowCssClass = "exActiveSyncRow";

		/// <summary>
		/// A CSS class name for OMA feature editor row
		/// </summary>
		private const string OmaRowCssClass = "omaRow";

		/// <summary>
		/// A CSS class name for OWA feature editor row
		/// </summary>
		private const string OwaRowCssClass = "owaRow";

		/// <summary>
		/// A CSS class name for IMAP feature editor row
		/// </summary>
		private const string ImapRowCssClass = "imapRow";

		/// <summary>
		/// A CSS class name for POP3 feature editor row
		/// </summary>
		private const string Pop3RowCssClass = "pop3Row";

		/// <summary>
		/// A CSS class name for MAPI feature editor row
		/// </summary>
		private const string MapiRowCssClass = "mapiRow";

		/// <summary>
		/// A CSS class name for UIS feature editor row
		/// </summary>
		private const string UisRowCssClass = "uisRow";

		/// <summary>
		/// A CSS class name for UDN feature editor row
		/// </summary>
		private const string UdnRowCssClass = "udnRow";

		/// <summary>
		/// A CSS class name for RetentionHold feature editor row
		/// </summary>
		private const string RetentionHoldRowCssClass = "retentionHoldRow";

		/// <summary>
		/// A CSS class name for LitigationHold feature editor row
		/// </summary>
		private const string LitigationHoldRowCssClass = "litigationHoldRow";

		/// <summary>
		/// A CSS class name for Archiving feature editor row
		/// </summary>
		private const string ArchivingRowCssClass = "archiveRow";

		/// <summary>
		/// A CSS class name for OwaForDevices feature editor row
		/// </summary>
		private const string OwaRowForDevicesCssClass = "owaForDevicesRow";

		/// <summary>
		/// Stores a reference to the table holding feature editors
		/// </summary>
		private Table featuresEditorTable;

		private UMFeatureEditorRow unifiedMessagingRow;
		private ActiveSyncFeatureEditorRow exchangeActiveSyncRow;
		private OutlookWebAppForDevicesEditorRow outlookWebAppForDevicesRow;
		private OmaFeatureEditorRow outlookMobileAccessRow;
		private UisFeatureEditorRow userInitiatedSynchronizationRow;
		private UdnFeatureEditorRow upToDateNotificationRow;
		private OwaFeatureEditorRow outlookWebAppRow;
		private ImapFeatureEditorRow imapRow;
		private Pop3FeatureEditorRow pop3Row;
		private MapiFeatureEditorRow mapiRow;
		private RetentionHoldFeatureEditorRow retentionHoldRow;
		private LitigationHoldFeatureEditorRow litigationHoldRow;
		private ArchiveFeatureEditorRow archivingRow;

		#region IMailboxFeaturesEditor implementation

		/// <summary>
		/// Configures the visibility options of the control to match the specified configuration
		/// </summary>
		/// <param name="exchangeVersion">Exchange version</param>
		/// <param name="configElement">Configuration element</param>
		public void ConfigVisibility(
			ADM_EXCHANGE_VERSION exchangeVersion,
			ExchangePropertyFeaturesSettingsElement configElement)
		{
			if (configElement == null)
			{
				throw new ArgumentNullException("configElement");
			}

			// Visible is set before EnsureChildControls so the rows exist to be configured. It is
			// recalculated at the end of the method from the rows that remain visible.
			Visible = true;
			EnsureChildControls();

			switch (exchangeVersion)
			{
				// 2003 shows only its mobile features; UM, ActiveSync, MAPI and the hold and
				// archive rows are all hidden.
				case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003:
					outlookMobileAccessRow.Visible = configElement.OutlookMobileAccessEnabled;
					userInitiatedSynchronizationRow.Visible = configElement.UserInitiatedSynchEnabled;
					upToDateNotificationRow.Visible = configElement.UpToDateNotificationsEnabled;
					outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
					imapRow.Visible = configElement.ImapEnabled;
					pop3Row.Visible = configElement.Pop3Enabled;
					unifiedMessagingRow.Visible = false;
					exchangeActiveSyncRow.Visible = false;
					outlookWebAppForDevicesRow.Visible = false;
					mapiRow.Visible = false;
					retentionHoldRow.Visible = false;
					litigationHoldRow.Visible = false;
					archivingRow.Visible = false;
					break;

				case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
					unifiedMessagingRow.Visible = configElement.UnifiedMessagingEnabled;
					exchangeActiveSyncRow.Visible = configElement.ExchangeActiveSyncEnabled;
					outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
					imapRow.Visible = configElement.ImapEnabled;
					pop3Row.Visible = configElement.Pop3Enabled;
					mapiRow.Visible = configElement.MapiEnabled;
					retentionHoldRow.Visible = configElement.RetentionHoldEnabled;
					outlookMobileAccessRow.Visible = false;
					userInitiatedSynchronizationRow.Visible = false;
					upToDateNotificationRow.Visible = false;
					litigationHoldRow.Visible = false;
					archivingRow.Visible = false;
					outlookWebAppForDevicesRow.Visible = false;
					break;

				case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
					unifiedMessagingRow.Visible = configElement.UnifiedMessagingEnabled;
					exchangeActiveSyncRow.Visible = configElement.ExchangeActiveSyncEnabled;
					outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
					imapRow.Visible = configElement.ImapEnabled;
					pop3Row.Visible = configElement.Pop3Enabled;
					mapiRow.Visible = configElement.MapiEnabled;
					retentionHoldRow.Visible = configElement.RetentionHoldEnabled;
					litigationHoldRow.Visible = configElement.LitigationHoldEnabled;
					archivingRow.Visible = configElement.ArchivingEnabled;
					outlookMobileAccessRow.Visible = false;
					userInitiatedSynchronizationRow.Visible = false;
					upToDateNotificationRow.Visible = false;
					outlookWebAppForDevicesRow.Visible = false;
					break;

				// 2013 and Online share one layout, and only these versions show the
				// OWA-for-devices row.
				case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
				case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE:
					unifiedMessagingRow.Visible = configElement.UnifiedMessagingEnabled;
					exchangeActiveSyncRow.Visible = configElement.ExchangeActiveSyncEnabled;
					outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
					imapRow.Visible = configElement.ImapEnabled;
					pop3Row.Visible = configElement.Pop3Enabled;
					mapiRow.Visible = configElement.MapiEnabled;
					retentionHoldRow.Visible = configElement.RetentionHoldEnabled;
					litigationHoldRow.Visible = configElement.LitigationHoldEnabled;
					archivingRow.Visible = configElement.ArchivingEnabled;
					outlookWebAppForDevicesRow.Visible = configElement.OwaForDevicesEnabled;

					// With both rows shown, the ActiveSync policy is edited only from the
					// OWA-for-devices row. That row loads and saves the EAS feature's parameters
					// itself. Hiding this details link makes ActiveSyncFeatureEditorRow.SaveData
					// skip its own parameter save, so only one row ever writes the policy.
					if (exchangeActiveSyncRow.Visible &&
						outlookWebAppForDevicesRow.Visible)
					{
						exchangeActiveSyncRow.FeatureDetailsLink.Visible = false;
						outlookWebAppForDevicesRow.ShiftDetails = true;
					}

					outlookMobileAccessRow.Visible = false;
					userInitiatedSynchronizationRow.Visible = false;
					upToDateNotificationRow.Visible = false;
					break;

				// For an unlisted version the rows keep their previous visibility, and only the
				// version restrictions below still apply.
				default:
					break;
			}

			IAdmService adaxesService = 
				AdaxesServiceFactory.Instance.GetNearestService(HttpContextImpl.GetCurrent(Context));

			// This throws if the service reports a version string that Version cannot parse.
			Version serviceVersion = new Version(adaxesService.Version);

			foreach (TableRow row in featuresEditorTable.Rows)
			{
				MailboxFeaturesEditorRow editor = row as MailboxFeaturesEditorRow;

				if (editor != null)
				{
					// Exchange-version restrictions run before service-version restrictions for
					// each row. Parameter rows store both values, and later loads and saves use
					// them.
					editor.ApplyExchangeVersionRestrictions(exchangeVersion);
					editor.ApplyServiceVersionRestrictions(serviceVersion);
				}
			}

			// The per-row restrictions above can hide further rows. The whole editor is hidden
			// when no row is left visible.
			bool makeVisible = false;
			foreach (TableRow row in featuresEditorTable.Rows)
			{
				if (row.Visible)
				{
					makeVisible = true;
					break;
				}
			}

			Visible = makeVisible;
		}

		/// <summary>
		/// Configures the control to take into account the allowed operations
		/// </summary>
		/// <param name="allowedOperations">Allowed operations</param>
		public void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			foreach (TableRow row in featuresEditorTable.Rows)
			{
				MailboxFeaturesEditorRow editor = row as MailboxFeaturesEditorRow;

				if (editor != null)
				{
					editor.ApplyAccessControlRestrictions(allowedOperations);
				}
			}
		}

		/// <summary>
		/// Displays the specified features collection
		/// </summary>
		/// <param name="mailboxFeatures">Feature collection</param>
		public void DisplayParameters(IAdmExchangeMailboxFeatureCollection mailboxFeatures)
		{
			EnsureChildControls();

			foreach (TableRow row in featuresEditorTable.Rows)
			{
				MailboxFeaturesEditorRow editor = row as MailboxFeaturesEditorRow;

				if (editor != null)
				{
					editor.LoadData(mailboxFeatures);
				}
			}
		}

		/// <summary>
		/// Saves the feature parameters into the specified features collection
		/// </summary>
		/// <param name="mailboxFeatures">Feature collection</param>
		public void SetParameters(IAdmExchangeMailboxFeatureCollection mailboxFeatures)
		{
			foreach (TableRow row in featuresEditorTable.Rows)
			{
				MailboxFeaturesEditorRow editor = row as MailboxFeaturesEditorRow;

				if (editor != null)
				{
					editor.SaveData(mailboxFeatures);
				}
			}
		}

		#endregion

		#region System.Web.UI.Control overrides

		/// <summary>
		/// Creates child controls used by the control
		/// </summary>
		protected override void CreateChildControls()
		{
			// The rows are added in display order. Every loop in this class walks them in this
			// order, so loads and saves follow it too.
			featuresEditorTable = new Table();
			Controls.Add(featuresEditorTable);
			featuresEditorTable.CssClass = FeaturesTableCssClass;

			unifiedMessagingRow = new UMFeatureEditorRow();
			featuresEditorTable.Rows.Add(unifiedMessagingRow);

			exchangeActiveSyncRow = new ActiveSyncFeatureEditorRow();
			featuresEditorTable.Rows.Add(exchangeActiveSyncRow);

			outlookWebAppForDevicesRow = new OutlookWebAppForDevicesEditorRow();
			featuresEditorTable.Rows.Add(outlookWebAppForDevicesRow);

			outlookMobileAccessRow = new OmaFeatureEditorRow();
			featuresEditorTable.Rows.Add(outlookMobileAccessRow);

			userInitiatedSynchronizationRow = new UisFeatureEditorRow();
			featuresEditorTable.Rows.Add(userInitiatedSynchronizationRow);

			upToDateNotificationRow = new UdnFeatureEditorRow();
			featuresEditorTable.Rows.Add(upToDateNotificationRow);

			outlookWebAppRow = new OwaFeatureEditorRow();
			featuresEditorTable.Rows.Add(outlookWebAppRow);

			imapRow = new ImapFeatureEditorRow();
			featuresEditorTable.Rows.Add(imapRow);

			pop3Row = new Pop3FeatureEditorRow();
			featuresEditorTable.Rows.Add(pop3Row);

			mapiRow = new MapiFeatureEditorRow();
			featuresEditorTable.Rows.Add(mapiRow);

			retentionHoldRow = new RetentionHoldFeatureEditorRow();
			featuresEditorTable.Rows.Add(retentionHoldRow);

			litigationHoldRow = new LitigationHoldFeatureEditorRow();
			featuresEditorTable.Rows.Add(litigationHoldRow);

			archivingRow = new ArchiveFeatureEditorRow();
			featuresEditorTable.Rows.Add(archivingRow);
		}

		/// <summary>
		/// When overridden in a derived class, gets the HTML element
		/// used for this control's main HTML element
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// Builds the HTML class attribute of the control's main HTML element
		/// </summary>
		/// <param name="cssClassBuilder">HTML class string builder</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		#endregion

		/// <summary>
		/// Sets the recipient for the features
		/// </summary>
		/// <param name="recipient">Recipient</param>
		public void SetRecipient(ExchangeRecipient recipient)
		{
			if (recipient == null)
			{
				throw new ArgumentNullException("recipient");
			}

			EnsureChildControls();

			foreach (TableRow row in featuresEditorTable.Rows)
			{
				MailboxFeaturesEditorRow editor = row as MailboxFeaturesEditorRow;

				if (editor != null)
				{
					editor.SetRecipentInfo(recipient.DirectoryObject);
				}
			}
		}

		/// <summary>
		/// Represents a table row which implements a feature editor base
		/// </summary>
		abstract private class MailboxFeaturesEditorRow : TableRow, INamingContainer
		{
			/// <summary>
			/// Stores a reference to the cell holding the load error info
			/// </summary>
			private TableCell loadErrorInfoCell;

			/// <summary>
			/// Stores a reference to the load error info viewer instance
			/// </summary>
			private MailboxFeatureLoadParametersErrorViewer loadErrorInfoViewer;

			/// <summary>
			/// Stores a reference to a table cell holding the feature state checkbox
			/// </summary>
			private TableCell featureStateCell;

			/// <summary>
			/// Stores a reference to a table call holding the details link
			/// </summary>
			private TableCell detailsCell;

			/// <summary>
			/// Stores the feature state checkbox onctrol
			/// </summary>
			private CheckBox featureStateCheckBox;

			/// <summary>
			/// Stores the original state of the operation's feature
			/// </summary>
			private bool originalFeatureState;

			/// <summary>
			/// Store the error message specific object whil feature loading parameters
			/// </summary>
			private string loadErrorMessage;

			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="MailboxFeaturesEditorRow"/> class
			/// </summary>
			protected MailboxFeaturesEditorRow()
			{
			}

			#endregion

			#region Protected abstract properties

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			abstract protected string FeatureDisplayName
			{
				get;
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			abstract protected string FeatureToolTip
			{
				get;
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			abstract protected string FeatureSpecificCssClass
			{
				get;
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			abstract protected ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get;
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			abstract protected ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get;
			}

			#endregion

			#region Protected overrides

			/// <summary>
			/// Initializes the control
			/// </summary>
			/// <param name="e">Arguments for the initialize event</param>
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);

				// The control keeps its original state in the control state
				Page.RegisterRequiresControlState(this);
			}

			/// <summary>
			/// Prepares the control just prior to rendering on the client
			/// </summary>
			/// <param name="e">Event parameters</param>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				// Force call CreateChildControls method here.
				// Othervase we will not able to access child controls: 
				// they are not created yet and stores in private fields that 
				// are null at this time.
				EnsureChildControls();

				// This is assigned at PreRender because LoadData sets loadErrorMessage after the
				// child controls were created.
				loadErrorInfoViewer.ErrorMessage = loadErrorMessage;
			}

			/// <summary>
			/// Creates child controls used by the control
			/// </summary>
			protected override void CreateChildControls()
			{
				loadErrorInfoCell = new TableCell();
				Cells.Add(loadErrorInfoCell);
				loadErrorInfoCell.CssClass = LoadErrorInfoCellCssClass;

				// The error message is assigned to the viewer before rendering
				loadErrorInfoViewer = new MailboxFeatureLoadParametersErrorViewer();
				loadErrorInfoCell.Controls.Add(loadErrorInfoViewer);

				featureStateCell = new TableCell();
				Cells.Add(featureStateCell);
				PopulateFeatureStateCell();

				detailsCell = new TableCell();
				Cells.Add(detailsCell);
				PopulateDetailsCell();
			}

			/// <summary>
			/// Adds the HTML attributes and styles that need to be rendered to
			/// the specified HtmlTextWriter instance
			/// </summary>
			/// <param name="writer">HTML attributes writer</param>
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}
				
				base.AddAttributesToRender(writer);
				
				if (originalFeatureState)
				{
					// The client script reads these data attributes to know the server-side
					// starting state and any load error.
					writer.AddAttribute("data-originalEnabled", "1");
				}
				
				if (!string.IsNullOrEmpty(loadErrorMessage))
				{
					writer.AddAttribute("data-loaderrormessage", loadErrorMessage);
				}
			}

			/// <summary>
			/// Loads server control state data that was saved by the 
			/// Control.SaveControlState method
			/// </summary>
			/// <param name="savedState">Saved control state</param>
			protected override void LoadControlState(object savedState)
			{
				if (savedState != null)
				{
					Pair pair = savedState as Pair;

					if (pair != null)
					{
						// Restore the original feature state and the load error message
						originalFeatureState = (bool)pair.First;
						loadErrorMessage = (string)pair.Second;
					}
					else
					{
						// A saved state that is not a Pair can only be the bare true written by
						// SaveControlState, so it means the feature was originally enabled. A null
						// state leaves originalFeatureState at its default of false.
						originalFeatureState = true;
					}
				}
			}

			/// <summary>
			/// Saves any server control view-state changes that have occured 
			/// since the time the page was posted back to the server
			/// </summary>
			/// <returns></returns>
			protected override object SaveControlState()
			{
				// The control state is encoded compactly. Null means the feature was originally
				// disabled and had no load error. A bare true means it was enabled and had no
				// error. A Pair is used only when there is an error message. LoadControlState
				// depends on this exact encoding.
				if (!string.IsNullOrEmpty(loadErrorMessage))
				{
					return new Pair(originalFeatureState, loadErrorMessage);
				}
				else
				{
					if (originalFeatureState)
					{
						return true;
					}
				}

				return null;
			}

			/// <summary>
			/// Builds the HTML class attribute of the control's main HTML element
			/// </summary>
			/// <param name="cssClassBuilder">HTML class string builder</param>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, FeatureEditorRowCssClass);
				HtmlUtils.AddCssClass(cssClassBuilder, FeatureSpecificCssClass);
			}

			#endregion

			#region Protected properties

			/// <summary>
			/// Gets the feature state cell
			/// </summary>
			protected TableCell FeatureStateCell
			{
				get
				{
					EnsureChildControls();
					return featureStateCell;
				}
			}

			/// <summary>
			/// Gets the feature state checkbox control
			/// </summary>
			protected CheckBox FeatureStateCheckBox
			{
				get
				{
					EnsureChildControls();
					return featureStateCheckBox;
				}
			}

			/// <summary>
			/// Gets the detils cell
			/// </summary>
			protected TableCell DetailsCell
			{
				get
				{
					EnsureChildControls();
					return detailsCell;
				}
			}

			/// <summary>
			/// Gets or sets the original feature state
			/// </summary>
			protected bool OriginalFeatureState
			{
				get { return originalFeatureState; }
				set { originalFeatureState = value; }
			}

			/// <summary>
			/// Sets the error load error parameters message
			/// </summary>
			protected string LoadErrorMessage
			{
				set { loadErrorMessage = value; }
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public virtual void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
			}

			/// <summary>
			/// Applies exchange version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Exchange version</param>
			public virtual void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
			}

			/// <summary>
			/// Applies service version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Service version</param>
			public virtual void ApplyServiceVersionRestrictions(Version version)
			{
			}

			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public virtual void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				// Without the enable permission the checkbox is disabled. Rows whose details link
				// depends on another permission also hide that link.
				if (!allowedOperations.Contains(EnableFeatureOperation))
				{
					FeatureStateCheckBox.Enabled = false;
				}
			}
			#endregion

			#region Data Loading and Saving

			/// <summary>
			/// Loads relevant data from the specified features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public virtual void LoadData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				// Hidden rows are skipped. ConfigVisibility must therefore run before
				// DisplayParameters, or rows that will later be hidden still try to load their
				// data.
				if (!Visible)
				{
					return;
				}

				IAdmExchangeMailboxFeature feature;

				try
				{
					// If the collection has no feature of this type, the row is hidden instead of
					// failing the whole editor. Because SaveData also checks Visible, the row is
					// then never saved.
					feature = features.GetItemByType(FeatureType);
				}
				catch (Exception)
				{
					this.Visible = false;

					return;
				}

				this.LoadData(feature);
			}

			/// <summary>
			/// Loads relevant data from the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected virtual void LoadData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				// The original state kept in control state is what the posted checkbox is compared
				// with on save. It must be the value read from the server, not the posted one.
				originalFeatureState = feature.Enabled;
				FeatureStateCheckBox.Checked = feature.Enabled;
				loadErrorMessage = feature.LoadParametersErrorMessage;
			}

			/// <summary>
			/// Saves relevant data into the specified mailbox features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public virtual void SaveData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				// Rows hidden by version, configuration or a failed load never write to the
				// collection.
				if (!Visible)
				{
					return;
				}

				IAdmExchangeMailboxFeature feature;

				try
				{
					feature = features.GetItemByType(FeatureType);
				}
				catch (Exception)
				{
					return;
				}

				this.SaveData(feature);
			}

			/// <summary>
			/// Saves relevant data into the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected virtual void SaveData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				// Only a change against the state captured at load time is written. An untouched
				// checkbox leaves the feature's Enabled value unassigned.
				if (FeatureStateCheckBox.Checked != originalFeatureState)
				{
					if (FeatureStateCheckBox.Checked)
					{
						EnableFeature(feature);
					}
					else
					{
						feature.Enabled = false;
					}
				}
			}

			/// <summary>
			/// Enables the specified feature
			/// </summary>
			/// <param name="feature">Feature to enable</param>
			protected virtual void EnableFeature(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				feature.Enabled = true;
			}

			#endregion

			#region Services

			/// <summary>
			/// Populates the cell containing the feature state checkbox
			/// </summary>
			protected virtual void PopulateFeatureStateCell()
			{
				featureStateCheckBox = new CheckBox();
				// The short fixed IDs do not collide because each row is an INamingContainer.
				featureStateCheckBox.ID = "CBox";
				FeatureStateCell.Controls.Add(featureStateCheckBox);

				featureStateCheckBox.Text = FeatureDisplayName;
				featureStateCheckBox.ToolTip = FeatureToolTip;
				featureStateCheckBox.CssClass = "checkbox " + FeatureStateCheckBoxCssClass;
			}

			/// <summary>
			/// Populates the cell containing the details link
			/// </summary>
			protected virtual void PopulateDetailsCell()
			{
			}

			#endregion
		}

		/// <summary>
		/// Represents a table row which implements an editor of a feature with parameters
		/// </summary>
		/// <typeparam name="TFeatureParams">Feature parameters type</typeparam>
		abstract private class ParametersMailboxFeatureEditorRow<TFeatureParams> : MailboxFeaturesEditorRow
			where TFeatureParams : IMailboxFeatureParameters, new()
		{
			#region Private fields
			/// <summary>
			/// Stores a reference to the hidden field holding parameters specific to the feature being configured
			/// </summary>
			private HiddenField featurePropertiesField;

			/// <summary>
			/// Stores a reference to properties link control
			/// </summary>
			private HyperLink featureDetailsLink;

			/// <summary>
			/// Stores a reference to a dialog for configuring the feature parameters
			/// </summary>
			private MailboxFeaturePropertiesDialog featurePropertiesDialog;

			/// <summary>
			/// Holds the Exchange version
			/// </summary>
			private ADM_EXCHANGE_VERSION exchangeVersion;

			/// <summary>
			/// Holds the service version
			/// </summary>
			private Version serviceVersion;

			#endregion

			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			abstract protected string FeaturePropertiesDialogTitleFirstPart
			{
				get;
			}

			#endregion
			#region Feature Options Editor

			#region Services

			/// <summary>
			/// Populates the cell containing the details link
			/// </summary>
			protected override void PopulateDetailsCell()
			{
				base.PopulateDetailsCell();

				featureDetailsLink = new HyperLink();
				DetailsCell.Controls.Add(featureDetailsLink);
				// The link navigates nowhere; client script opens the properties dialog.
				featureDetailsLink.NavigateUrl = "javascript:{}";
				featureDetailsLink.Text = global::Resources.ManageDirectoryStrings.Details;
				featureDetailsLink.CssClass = DetailsLinkCssClass;

				featurePropertiesField = new HiddenField();
				featurePropertiesField.ID = "FProps";
				DetailsCell.Controls.Add(featurePropertiesField);
				featurePropertiesField.CssClass = FeaturePropertiesHiddenFieldCssClass;

				featurePropertiesDialog = CreateFeaturePropertiesDialog(DetailsCell);
				featurePropertiesDialog.CssClass = FeaturePropertiesDialogCssClass;
			}

			/// <summary>
			/// Prepares the control just prior to rendering on the client
			/// </summary>
			/// <param name="e">Event parameters</param>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				// Hide the details link on the client while the feature is disabled
				if (!FeatureStateCheckBox.Checked)
				{
					// ClientVisible is used, not Visible, so the link is still rendered and client
					// script can show it once the box is checked.
					FeatureDetailsLink.ClientVisible = false;
				}
			}

			#endregion

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				if (recipientInfo == null)
				{
					throw new ArgumentNullException("recipientInfo");
				}

				base.SetRecipentInfo(recipientInfo);
				FeaturePropertiesDialog.SetRecipientInfo(recipientInfo);
				// RetentionHold and LitigationHold copy this title into their enable dialogs.
				// Their base call must therefore run before they read it.
				FeaturePropertiesDialog.Title = string.Format(CultureInfo.CurrentCulture,
					"{0} - {1}", FeaturePropertiesDialogTitleFirstPart, recipientInfo.Name);
			}

			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				base.ApplyAccessControlRestrictions(allowedOperations);

				// The dialog reports whether any of its settings may be edited. When none may, the
				// details link is hidden.
				if (!FeaturePropertiesDialog.ApplyAccessControlRestrictions(allowedOperations))
				{
					FeatureDetailsLink.Visible = false;
				}
			}

			/// <summary>
			/// Loads relevant data from the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void LoadData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				base.LoadData(feature);

				// Properties are loaded only for features that are enabled. For a disabled feature
				// the properties field stays empty, and SaveData then skips writing parameters.
				if (feature.Enabled)
				{
					FeaturePropertiesDialog.LoadData(feature);

					IMailboxFeatureParameters parameters = new TFeatureParams();
					// serviceVersion is set by ApplyServiceVersionRestrictions. If
					// ConfigVisibility has not run before DisplayParameters, it is still null and
					// the parameter classes throw ArgumentNullException.
					parameters.LoadParameters(feature, serviceVersion);
					FeaturePropertiesField.Value = JavaScriptUtils.Serialize(parameters);
				}
			}

			/// <summary>
			/// Saves relevant data into the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void SaveData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				base.SaveData(feature);

				if (FeatureStateCheckBox.Checked)
				{
					// An empty field means no parameters were loaded or posted. Writing nothing
					// keeps the server values instead of overwriting them with defaults.
					if (!string.IsNullOrEmpty(FeaturePropertiesField.Value))
					{
						IMailboxFeatureParameters parameters =
							JavaScriptUtils.Deserialize<TFeatureParams>(FeaturePropertiesField.Value);
						parameters.SaveParameters(feature, exchangeVersion, serviceVersion);
					}
				}
			}

			/// <summary>
			/// Applies exchange version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Exchange version</param>
			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				exchangeVersion = version;
			}

			/// <summary>
			/// Applies service version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Service version</param>
			public override void ApplyServiceVersionRestrictions(Version version)
			{
				base.ApplyServiceVersionRestrictions(version);

				serviceVersion = version;
			}

			#endregion

			#region Protected Abstract Methods
			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			abstract protected MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent);

			#endregion
			#region Protected Properties

			/// <summary>
			/// Gets or sets the text of the details link control
			/// </summary>
			public string DetailsLinkText
			{
				get { return FeatureDetailsLink.Text; }
				set { FeatureDetailsLink.Text = value; }
			}

			/// <summary>
			/// Gets the features details link
			/// </summary>
			public HyperLink FeatureDetailsLink
			{
				get
				{
					EnsureChildControls();
					return featureDetailsLink;
				}
			}

			/// <summary>
			/// Gets the hidden field holding the feature parameters
			/// </summary>
			protected HiddenField FeaturePropertiesField
			{
				get
				{
					EnsureChildControls();
					return featurePropertiesField;
				}
			}

			/// <summary>
			/// Gets the feature properties dialog
			/// </summary>
			protected MailboxFeaturePropertiesDialog FeaturePropertiesDialog
			{
				get
				{
					EnsureChildControls();
					return featurePropertiesDialog;
				}
			}

			/// <summary>
			/// Gets the exchange version
			/// </summary>
			protected ADM_EXCHANGE_VERSION ExchangeVersion
			{
				get { return exchangeVersion; }
			}

			/// <summary>
			/// Gets the service version
			/// </summary>
			protected Version ServiceVersion
			{
				get { return serviceVersion; }
			}

			#endregion
		}

		/// <summary>
		/// Represents a table row which implements an editor of a mailbox feature with enable parameters
		/// </summary>
		/// <typeparam name="TFeatureParams">Feature parameters type</typeparam>
		/// <typeparam name="TEnableFeatureParams">Enable feature parameters type</typeparam>
		abstract private class EnableParametersMailboxFeatureEditorRow<TFeatureParams, TEnableFeatureParams> :
			ParametersMailboxFeatureEditorRow<TFeatureParams>
			where TFeatureParams : IMailboxFeatureParameters, new()
			where TEnableFeatureParams : IEnableMailboxFeatureParameters, new()
		{
			/// <summary>
			/// Stores a reference to the hidden field holding parameters required to enable the feature
			/// </summary>
			private HiddenField enableParametersField;

			/// <summary>
			/// Stores a reference to a dialog for configuring the parameterts required to enable the feature
			/// </summary>
			private DialogBase enableParametersDialog;

			#region Services

			/// <summary>
			/// Creates a dialog for configuring the parameterts required to enable the feature
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Dialog for configuring the parameters required to enable the feature</returns>
			abstract protected DialogBase CreateEnableParametersDialog(Control parent);

			/// <summary>
			/// Populates the cell containing the feature state checkbox
			/// </summary>
			protected override void PopulateFeatureStateCell()
			{
				base.PopulateFeatureStateCell();

				enableParametersField = new HiddenField();
				enableParametersField.ID = "EParamsFld";
				FeatureStateCell.Controls.Add(enableParametersField);
				enableParametersField.CssClass = EnableParametersHiddenFieldCssClass;

				enableParametersDialog = CreateEnableParametersDialog(FeatureStateCell);
				enableParametersDialog.CssClass = EnableParametersDialogCssClass;
			}

			#endregion

			/// <summary>
			/// Loads relevant data from the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void LoadData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				base.LoadData(feature);

				// Default enable parameters are serialized only for a disabled feature, because
				// they are used only when the feature is switched on.
				if (!feature.Enabled)
				{
					TEnableFeatureParams parameters = CreateDefaultEnableParameters();
					EnableParametersField.Value = JavaScriptUtils.Serialize(parameters);
				}
			}

			/// <summary>
			/// Enables the specified feature
			/// </summary>
			/// <param name="feature">Feature to enable</param>
			protected override void EnableFeature(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				base.EnableFeature(feature);

				// With no posted enable parameters the feature is enabled with Enabled = true
				// alone and no EnableParameters.
				if (!string.IsNullOrEmpty(EnableParametersField.Value))
				{
					TEnableFeatureParams parameters =
						JavaScriptUtils.Deserialize<TEnableFeatureParams>(EnableParametersField.Value);
					feature.EnableParameters = parameters.ToAdmEnableFeatureParameters();
				}
			}

			/// <summary>
			/// Prepares the control just prior to rendering on the client
			/// </summary>
			/// <param name="e">Event parameters</param>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);
				
				// A feature that was disabled at load time has no properties to edit, so the
				// properties dialog and field are not rendered. Enabling it uses only the
				// enable-parameters dialog.
				if (!OriginalFeatureState)
				{
					FeaturePropertiesDialog.Visible = false;
					FeaturePropertiesField.Visible = false;
				}
			}

			/// <summary>
			/// Gets the hidden field holding the enable feature parameters
			/// </summary>
			protected HiddenField EnableParametersField
			{
				get
				{
					EnsureChildControls();
					return enableParametersField;
				}
			}

			/// <summary>
			/// Gets the enable feature parameters dialog
			/// </summary>
			protected DialogBase EnableParametersDialog
			{
				get
				{
					EnsureChildControls();
					return enableParametersDialog;
				}
			}

			/// <summary>
			/// Creates a default set of enable feature parameters
			/// </summary>
			/// <returns>Default set of enable feature parameters</returns>
			private TEnableFeatureParams CreateDefaultEnableParameters()
			{
				return new TEnableFeatureParams();
			}
		}

		/// <summary>
		/// Represents a table row which implements the UM feature editor template
		/// </summary>
		private class UMFeatureEditorRow : EnableParametersMailboxFeatureEditorRow<UMFeatureParameters, EnableUMFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.UnifiedMessaging; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.UnifiedMessagingTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return UMRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UM; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.UMMailboxConfiguration; }
			}
			#endregion

			#region Protected Methods

			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				if (parent == null)
				{
					throw new ArgumentNullException("parent");
				}

				ConfigureUMFeatureDialog dialog = new ConfigureUMFeatureDialog();
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "UMFeaturePropsDlg";

				return dialog;
			}

			/// <summary>
			/// Creates a dialog for configuring the parameters required to enable the feature
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Dialog for configuring the parameters required to enable the feature</returns>
			protected override DialogBase CreateEnableParametersDialog(Control parent)
			{
				if (parent == null)
				{
					throw new ArgumentNullException("parent");
				}

				EnableUMFeatureWizard wizard = new EnableUMFeatureWizard();
				wizard.ID = "EParamsDlg";
				parent.Controls.Add(wizard);

				wizard.ValidationGroup = "ValidateEnableUM";

				return wizard;
			}
			#endregion

			#region Feature Options Base Methods Overrides

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				base.SetRecipentInfo(recipientInfo);

				// This cast holds because CreateEnableParametersDialog for this row always returns
				// an EnableUMFeatureWizard.
				EnableUMFeatureWizard wizard = (EnableUMFeatureWizard)EnableParametersDialog;

				// The two properties are fetched first, so the GetPropertyValue calls below read
				// values that are already loaded.
				recipientInfo.FetchProperties(new string[] { "mail", "telephoneNumber" });
				wizard.SipAddress = recipientInfo.GetPropertyValue<string>("mail");
				wizard.TelephoneNumber = GetTelephoneNumber(recipientInfo);
				wizard.RecipientPath = recipientInfo.Path;
			}

			/// <summary>
			/// Applies exchange version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Exchange version</param>
			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				EnsureChildControls();

				// This relies on the ADM_EXCHANGE_VERSION values being ordered by release. Call
				// answering rules are shown only from 2010 onward.
				if (version < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
				{
					// Hide the "Call Answering Rules" checkbox
					ConfigureUMFeatureDialog temp = this.FeaturePropertiesDialog as ConfigureUMFeatureDialog;

					if (temp != null)
					{
						temp.CallAnsweringRulesVisible = false;
					}
				}
			}

			#endregion

			#region Helpers

			/// <summary>
			/// Extracts the phone number from the user's telephone number AD attribute
			/// </summary>
			/// <param name="recipientInfo">User information</param>
			/// <returns>User's phone number</returns>
			private static string GetTelephoneNumber(BoundDirectoryObjectInfo recipientInfo)
			{
				string telephoneNumber = recipientInfo.GetPropertyValue<string>("telephoneNumber");

				if (string.IsNullOrEmpty(telephoneNumber))
				{
					return string.Empty;
				}

				// Only digits are kept. For example, "+1 (23) 45-67" becomes "1234567". A value
				// with no digits gives an empty string.
				StringBuilder userPhoneNumber = new StringBuilder();

				// Keep only the digits
				foreach (char c in telephoneNumber)
				{
					if (Char.IsDigit(c))
					{
						userPhoneNumber.Append(c);
					}
				}

				if (userPhoneNumber.Length == 0)
				{
					return string.Empty;
				}

				return userPhoneNumber.ToString();
			}

			#endregion
		}

		/// <summary>
		/// Stores a set of parameters required to enable a UM feature
		/// </summary>
		private class EnableUMFeatureParameters : IEnableMailboxFeatureParameters
		{
			private string umMailboxPolicyIdentifier;
			private string extensionNumber;
			private string e164Number;
			private string sipAddress;
			private string pin;
			private DialPlanTypes dialPlanType;
			/// <summary>
			/// The defaults match the enable wizard's initial choice: the PIN is generated
			/// automatically and marked as expired.
			/// </summary>
			private bool requireResetPin = true;
			private bool generatePinAutomatically = true;

			/// <summary>
			/// Gets or sets UM mailbox policy identifier
			/// </summary>
			public string UmMailboxPolicyIdentifier
			{
				get { return umMailboxPolicyIdentifier; }
				set { umMailboxPolicyIdentifier = value; }
			}

			/// <summary>
			/// Gets or sets extension number
			/// </summary>
			public string ExtensionNumber
			{
				get { return extensionNumber; }
				set { extensionNumber = value; }
			}

			/// <summary>
			/// Gets or sets E.164 phone number
			/// </summary>
			public string E164Number
			{
				get { return e164Number; }
				set { e164Number = value; }
			}

			/// <summary>
			/// Gets or sets SIP address
			/// </summary>
			public string SipAddress
			{
				get { return sipAddress; }
				set { sipAddress = value; }
			}

			/// <summary>
			/// Gets or sets PIN value
			/// </summary>
			public string Pin
			{
				get { return pin; }
				set { pin = value; }
			}

			/// <summary>
			/// Gets or sets a value that specifies whether the PIN is expired
			/// </summary>
			public bool RequireResetPin
			{
				get { return requireResetPin; }
				set { requireResetPin = value; }
			}

			/// <summary>
			/// Gets or sets a value that specifies whether the PIN value should be generated automatically
			/// </summary>
			public bool GeneratePinAutomatically
			{
				get { return generatePinAutomatically; }
				set { generatePinAutomatically = value; }
			}

			/// <summary>
			/// Gets or sets the dial plan type
			/// </summary>
			public string DialPlanType
			{
				get
				{
					return ((int)dialPlanType).ToString(CultureInfo.InvariantCulture);
				}

				set
				{
					// Strings other than "1" to "3" leave dialPlanType unchanged. The default is
					// 0, which is none of the named values, and the getter then returns "0".
					switch (value)
					{
						case "1":
							dialPlanType = DialPlanTypes.extension;
							break;

						case "2":
							dialPlanType = DialPlanTypes.e164;
							break;

						case "3":
							dialPlanType = DialPlanTypes.sip;
							break;
					}
				}
			}

			#region IEnableMailboxFeatureParameters
			/// <summary>
			/// Sets the parameters required to enable a UM feature into the boject of type specific to
			/// the Exchange PowerShell used by this operations
			/// </summary>
			/// <returns>Object of type representing the set of parameters required to enable a UM feature</returns>
			public object ToAdmEnableFeatureParameters()
			{
				AdmExchangeEnableUMMailboxParams parameters = new AdmExchangeEnableUMMailboxParams();
				AdmObjectReference umMailboxPolicy = GetUMMailboxPolicy();

				// Without a policy identifier this returns null, so EnableFeature assigns a null
				// EnableParameters.
				if (umMailboxPolicy == null)
				{
					return null;
				}

				parameters.Policy = umMailboxPolicy;
				parameters.Extension = extensionNumber;

				// The extension dial plan type sets only Extension. An unrecognised type sets
				// neither the E.164 address nor the SIP identifier.
				switch (dialPlanType)
				{
					case DialPlanTypes.e164:
						parameters.E164Address = e164Number;
						break;

					case DialPlanTypes.sip:
						parameters.SipResourceIdentifier = sipAddress;
						break;
				}

				parameters.PinExpired = requireResetPin;

				if (generatePinAutomatically)
				{
					// Setting pin to null explicitly indicates that
					// the backend should generate it automatically
					parameters.Pin = null;
				}
				else
				{
					parameters.Pin = pin;
				}
				
				// Extension auto-generation is requested exactly when no extension number was
				// entered.
				parameters.ExtensionAutoGenerationEnabled = string.IsNullOrEmpty(extensionNumber);

				return parameters;
			}

			/// <summary>
			/// Gets a reference to the UM mailbox policy
			/// </summary>
			/// <returns>Reference to the UM mailbox policy, or null if no policy is specified</returns>
			private AdmObjectReference GetUMMailboxPolicy()
			{
				if (!string.IsNullOrEmpty(umMailboxPolicyIdentifier))
				{
					return new AdmObjectReference(umMailboxPolicyIdentifier);
				}

				return null;
			}
			#endregion
		}

		/// <summary>
		/// Stores a set of parameters associated with UM features
		/// </summary>
		private class UMFeatureParameters : IMailboxFeatureParameters
		{
			private bool resetPin;
			private bool typePin;
			private string pin;
			private string policyName;
			private string policyIdentifier;
			private string operatorNumber;
			private List<ListBoxItem> extensions;
			private bool autoSpeechRecognition;
			private bool allowUMCallsFromNonUsers;
			private bool faxEnabled;
			private bool anonymousCallersCanLeaveMessages;
			private bool callAnsweringRules;
			private bool autoGeneratePin = true;
			private bool requireResetPin = true;

			/// <summary>
			/// Gets or sets a value that indicates whether the PIN value should be resetted
			/// </summary>
			public bool ResetPin
			{
				get { return resetPin; }
				set { resetPin = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the PIN value should be generated automatically
			/// </summary>
			public bool AutoGeneratePin
			{
				get { return autoGeneratePin; }
				set { autoGeneratePin = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the PIN value should be typed manually
			/// </summary>
			public bool TypePin
			{
				get { return typePin; }
				set { typePin = value; }
			}

			/// <summary>
			/// Gets or sets the PIN value
			/// </summary>
			public string Pin
			{
				get { return pin; }
				set { pin = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the PIN should be internally marked as expired
			/// </summary>
			public bool RequireResetPin
			{
				get { return requireResetPin; }
				set { requireResetPin = value; }
			}

			/// <summary>
			/// Gets or sets UM mailbox policy name
			/// </summary>
			public string PolicyName
			{
				get { return policyName; }
				set { policyName = value; }
			}

			/// <summary>
			/// Gets or sets UM mailbox policy identifier
			/// </summary>
			public string PolicyIdentifier
			{
				get { return policyIdentifier; }
				set { policyIdentifier = value; }
			}

			/// <summary>
			/// Gets or sets an operator number
			/// </summary>
			public string OperatorNumber
			{
				get { return operatorNumber; }
				set { operatorNumber = value; }
			}

			/// <summary>
			/// Gets or sets the set of extensions
			/// </summary>
			public List<ListBoxItem> Extensions
			{
				get { return extensions; }
				set { extensions = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the automatic speech recognition is enabled
			/// </summary>
			public bool AutoSpeechRecognition 
			{ 
				get { return autoSpeechRecognition; }
				set { autoSpeechRecognition = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether
			/// the UM calls from the users who do not have UM mailbox are allowed
			/// </summary>
			public bool AllowUmCallsFromNonUsers 
			{ 
				get { return allowUMCallsFromNonUsers; }
				set { allowUMCallsFromNonUsers = value; }
			}
			
			/// <summary>
			/// Gets or sets a value that indicates whether FAX is enabled
			/// </summary>
			public bool FaxEnabled 
			{ 
				get { return faxEnabled; }
				set { faxEnabled = value; }
			}
			
			/// <summary>
			/// Gets or sets a value that indicates whether the anonymous callers can leave messages
			/// </summary>
			public bool AnonymousCallersCanLeaveMessages 
			{ 
				get { return anonymousCallersCanLeaveMessages; }
				set { anonymousCallersCanLeaveMessages = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates whether the call answering rules are enabled
			/// </summary>
			public bool CallAnsweringRules 
			{ 
				get { return callAnsweringRules; }
				set { callAnsweringRules = value; }
			}

			#region IMailboxFeatureSettings methods

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxUnifiedMessagingFeature featureSpecific =
					(IAdmExchangeMailboxUnifiedMessagingFeature)feature;

				IAdmObjectReference policyReference = featureSpecific.Policy;

				if (policyReference != null)
				{
					DirectoryObjectReference policy = new DirectoryObjectReference(policyReference);
					this.policyName = policy.Name;
					this.policyIdentifier = policyReference.Identifier;
				}

				this.operatorNumber = featureSpecific.OperatorNumber;

				IAdmExchangeUMProxyAddressModificationCollection addressModifications =
					featureSpecific.Extensions;

				extensions = new List<ListBoxItem>();

				// The count is read once. Each entry becomes a list item holding the phone context
				// and dial plan name, with the extension stored under "extensionNumber".
				for (int i = addressModifications.Count, j = 0; j < i; j++)
				{
					ADS_PROPERTY_OPERATION_ENUM op;
					IAdmExchangeUMProxyAddress address = addressModifications.GetAddress(j, out op);

					ListBoxItem item = new ListBoxItem(address.PhoneContext, address.DialPlanName);
					item.Properties.Add("extensionNumber", address.Extension);

					this.extensions.Add(item);
				}

				this.autoSpeechRecognition = featureSpecific.AutomaticSpeechRecognitionEnabled;
				this.allowUMCallsFromNonUsers =
					(featureSpecific.AllowUMCallsFromNonUsersFlag == ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED);

				this.faxEnabled = featureSpecific.FaxEnabled;
				this.anonymousCallersCanLeaveMessages = featureSpecific.AnonymousCallersCanLeaveMessages;
				this.callAnsweringRules = featureSpecific.CallAnsweringRulesEnabled;

				/* don't load PIN and related parameters because they are not stored in AD
				* attribute but only serve to make PIN reset during the save operation */
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxUnifiedMessagingFeature featureSpecific =
					(IAdmExchangeMailboxUnifiedMessagingFeature)feature;
				
				// A PIN reset is requested only when the user asked for it. Otherwise the PIN
				// fields are ignored, because they are never loaded from the feature.
				if (this.resetPin)
				{
					AdmExchangeUMResetPinParams param = new AdmExchangeUMResetPinParams();

					param.GeneratePinAutomatically = autoGeneratePin;
					param.Pin = pin;
					param.PinExpired = requireResetPin;

					featureSpecific.PinResetParameters = param;
					featureSpecific.PinResetEnabled = true;
				}

				// An empty identifier leaves the existing UM policy in place, so the policy cannot
				// be cleared from here.
				if (!string.IsNullOrEmpty(this.policyIdentifier))
				{
					AdmObjectReference policyReference = new AdmObjectReference(this.policyIdentifier);
					featureSpecific.Policy = policyReference;
				}
				
				featureSpecific.OperatorNumber = this.operatorNumber;

				IAdmExchangeUMProxyAddressModificationCollection addressModifications = featureSpecific.Extensions;
				// The extension list is cleared and rebuilt as appends, so the posted list
				// replaces the stored one entirely. A missing "extensionNumber" property would
				// throw here.
				addressModifications.Clear();

				// extensions is null if the posted JSON had no Extensions value, and the loop
				// would then throw.
				foreach (ListBoxItem item in this.extensions)
				{
					string extension = item.Properties["extensionNumber"].ToString();
					string phoneContext = item.Value;

					AdmExchangeUMProxyAddress umProxyAddress = new AdmExchangeUMProxyAddress(extension, phoneContext);
					addressModifications.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, umProxyAddress);
				}

				featureSpecific.Extensions = addressModifications;

				featureSpecific.AutomaticSpeechRecognitionEnabled = this.autoSpeechRecognition;

				if (this.allowUMCallsFromNonUsers)
				{
					featureSpecific.AllowUMCallsFromNonUsersFlag =
						ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED;
				}
				else
				{
					featureSpecific.AllowUMCallsFromNonUsersFlag =
						ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
				}

				featureSpecific.FaxEnabled = this.faxEnabled;
				featureSpecific.AnonymousCallersCanLeaveMessages = this.anonymousCallersCanLeaveMessages;
				featureSpecific.CallAnsweringRulesEnabled = this.callAnsweringRules;
			}

			#endregion
		}

		/// <summary>
		/// Adds semantics of table rows implemening ActiveSync features to a row
		/// </summary>
		private class ActiveSyncFeatureEditorRow : ParametersMailboxFeatureEditorRow<PolicyFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.ExchangeActiveSync; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.ExchangeActiveSyncTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return ActiveSyncRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ACTIVESYNC; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				// The value depends on the Exchange version and is set in
				// ApplyExchangeVersionRestrictions. Until then it is the ActiveSync text.
				get { return dialogTitleFirstPart; }
			}

			#endregion

			#region Feature Options Base Methods Overrides

			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				base.ApplyAccessControlRestrictions(allowedOperations);

				if (!allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY))
				{
					FeatureDetailsLink.Visible = false;
				}
			}

			/// <summary>
			/// Applies exchange version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Exchange version</param>
			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				// This cast holds because CreateFeaturePropertiesDialog for this row always
				// returns a PolicyFeatureDialog.
				PolicyFeatureDialog policyDialog = (PolicyFeatureDialog)FeaturePropertiesDialog;

				// The title and captions switch to the mobile-device wording from 2013 onward. The
				// dialog title is rebuilt here, so it uses recipientName only if SetRecipient ran
				// first; otherwise the name is empty.
				if (version >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
				{
					this.FeatureDetailsLink.Text = global::Resources.ManageDirectoryStrings.MobileDeviceDetails;
					
					policyDialog.PolicyEditorDialogTitle = global::Resources.ManageDirectoryStrings.MobileDeviceMailboxPolicyTitle;
					policyDialog.DialogCaption = global::Resources.ManageDirectoryStrings.MobileDeviceMailboxPolicyCaption;
					this.dialogTitleFirstPart = global::Resources.ManageDirectoryStrings.MobileDeviceDetailsTitle;
				}
				else
				{
					policyDialog.PolicyEditorDialogTitle = global::Resources.ManageDirectoryStrings.ActiveSyncPolicyCaption;
					policyDialog.DialogCaption = global::Resources.ManageDirectoryStrings.ActiveSyncMailboxPolicyCaption;
					this.dialogTitleFirstPart = global::Resources.ManageDirectoryStrings.ActiveSyncDetails;
				}

				// This overwrites the title set in SetRecipentInfo. The last of the two calls
				// decides the final title.
				policyDialog.Title = string.Format(CultureInfo.CurrentCulture,
					"{0} - {1}", FeaturePropertiesDialogTitleFirstPart, this.recipientName);
			}

			#endregion

			#region Protected methods

			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				PolicyFeatureDialog dialog = new PolicyFeatureDialog("ActiveSyncPolicy");
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				// An ActiveSync policy is required, while the OWA dialog accepts an empty policy.
				dialog.AllowEmpty = false;

				dialog.PolicyEditorDialogTitle = global::Resources.ManageDirectoryStrings.ActiveSyncPolicyCaption;
				dialog.DialogCaption = global::Resources.ManageDirectoryStrings.ActiveSyncMailboxPolicyCaption;

				return dialog;
			}
			#endregion

			#region Public methods

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				if (recipientInfo == null)
				{
					throw new ArgumentNullException("recipientInfo");
				}

				base.SetRecipentInfo(recipientInfo);

				this.recipientName = recipientInfo.Name;
			}

			/// <summary>
			/// Saves relevant data into the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void SaveData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				// When the details link is hidden, only the on/off state is written and the policy
				// parameters are skipped. The link is hidden when the user lacks the
				// policy-attachment permission, when the Exchange-version rules hide it, or when
				// ConfigVisibility moves the details to the OWA-for-devices row. In the last case
				// this row must not write the policy too, because that row already writes the
				// ActiveSync policy.
				if (this.FeatureDetailsLink.Visible)
				{
					base.SaveData(feature);
				}
				else
				{
					if (FeatureStateCheckBox.Checked != OriginalFeatureState)
					{
						if (FeatureStateCheckBox.Checked)
						{
							EnableFeature(feature);
						}
						else
						{
							feature.Enabled = false;
						}
					}
				}
			}

			#endregion

			/// <summary>
			/// Stores the dialog title first part: it may depend on the exchange version
			/// </summary>
			private string dialogTitleFirstPart = global::Resources.ManageDirectoryStrings.ActiveSyncDetails;

			/// <summary>
			/// Stores the recipient name: it it used within the title of the properties dialog
			/// </summary>
			private string recipientName = string.Empty;
		}

		/// <summary>
		/// Adds semantics of table rows implemening Outlook Web App for Devices features to a row
		/// </summary>
		private class OutlookWebAppForDevicesEditorRow : ActiveSyncFeatureEditorRow
		{
			private const string shiftedDetailsCellCssClass = "mboxFeaturesEditor-editRow-shiftedDetails";

			private bool shiftDelails;

			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.ExchangeOutlookWebAppForDevices; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.ExchangeOutlookWebAppForDevicesTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return OwaRowForDevicesCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWAFORDEVICES; }
			}

			#endregion

			#region Protected Methods

			/// <summary>
			/// Loads relevant data from the specified features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void LoadData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				if (!Visible)
				{
					return;
				}

				// First, we have to load the feature state from the feature itself
				try
				{
					// LoadData(IAdmExchangeMailboxFeature) is overridden below and dispatches on
					// FeatureType. This call sets only the OWA-for-devices on/off state. If the
					// lookup fails the row is hidden, but the EAS parameters are still loaded
					// below.
					IAdmExchangeMailboxFeature feature = features.GetItemByType(FeatureType);
					LoadData(feature);
				}
				catch (Exception)
				{
					this.Visible = false;
				}

				// Load feature details from ASync feature.
				try
				{
					// The details shown in this row come from the EAS feature, not from the
					// OWA-for-devices feature. A missing EAS feature is ignored, and the
					// properties field then stays empty.
					IAdmExchangeMailboxFeature feature = 
						features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);
					LoadData(feature);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Loads relevant data from the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void LoadData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				switch (feature.FeatureType)
				{
					case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES:
						{
							// This repeats the base state loading rather than calling
							// base.LoadData, which would also load parameters from the
							// OWA-for-devices feature. Here parameters must come only from the EAS
							// feature.
							this.OriginalFeatureState = feature.Enabled;
							this.FeatureStateCheckBox.Checked = feature.Enabled;
							this.LoadErrorMessage = feature.LoadParametersErrorMessage;
						}
						break;

					case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
						{
							this.FeaturePropertiesDialog.LoadData(feature);
							
							IMailboxFeatureParameters parameters = new PolicyFeatureParameters();
							parameters.LoadParameters(feature, ServiceVersion);
							FeaturePropertiesField.Value = JavaScriptUtils.Serialize(parameters);
						}
						break;
				}
			}

			/// <summary>
			/// Saves relevant data into the specified mailbox features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void SaveData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				if (!Visible)
				{
					return;
				}

				// First, we have to save the feature state into the feature itself
				try
				{
					IAdmExchangeMailboxFeature feature = features.GetItemByType(FeatureType);
					SaveData(feature);
				}
				catch (Exception)
				{
					// If the OWA-for-devices feature cannot be found, the EAS policy parameters
					// are not saved either.
					return;
				}

				// Save ActiveSync feature options.
				try
				{
					IAdmExchangeMailboxFeature feature = 
						features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);
					SaveData(feature);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Saves relevant data into the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			protected override void SaveData(IAdmExchangeMailboxFeature feature)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				switch (feature.FeatureType)
				{
					case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES:
						{
							if (FeatureStateCheckBox.Checked != OriginalFeatureState)
							{
								if (FeatureStateCheckBox.Checked)
								{
									EnableFeature(feature);
								}
								else
								{
									feature.Enabled = false;
								}
							}
						}
						break;

					case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
						{
							// The field is filled only when the EAS feature is loaded. An empty
							// value means there is nothing to write, so the existing policy is
							// kept.
							if (!string.IsNullOrEmpty(FeaturePropertiesField.Value))
							{
								IMailboxFeatureParameters parameters =
									JavaScriptUtils.Deserialize<PolicyFeatureParameters>(FeaturePropertiesField.Value);
								parameters.SaveParameters(feature, ExchangeVersion, ServiceVersion);
							}
						}
						break;
				}
			}

			/// <summary>
			/// Builds the HTML class attribute of the control's main HTML element
			/// </summary>
			/// <param name="cssClassBuilder">HTML class string builder</param>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);

				// This is set by ConfigVisibility when this row shows the ActiveSync details, so
				// the CSS can position the link.
				if (shiftDelails)
				{
					HtmlUtils.AddCssClass(cssClassBuilder, shiftedDetailsCellCssClass);
				}
			}

			/// <summary>
			/// Adds the HTML attributes and styles that need to be rendered to
			/// the specified HtmlTextWriter instance
			/// </summary>
			/// <param name="writer">HTML attributes writer</param>
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}

				base.AddAttributesToRender(writer);

				// The client uses this marker to tell whether the service version supports OWA for
				// devices. The service host name is passed along as well.
				if ((ServiceVersion.CompareTo(GlobalConstants.OwaForDevicesSupportedVersion) >= 0))
				{
					writer.AddAttribute("data-featureSupported", "1");
				}

				IAdmService adaxesService = AdaxesServiceFactory.
					Instance.GetNearestService(HttpContextImpl.GetCurrent(Context));

				writer.AddAttribute("data-serviceName", adaxesService.DnsHostName);
			}

			#endregion

			#region Public Properties

			/// <summary>
			/// Sets a value indicating whether the feature details link should be shifted
			/// </summary>
			public bool ShiftDetails
			{
				set { shiftDelails = value; }
			}

			#endregion

		}

		/// <summary>
		/// Adds semantics of table rows implemening Outlook Web App features to a row
		/// </summary>
		private class OwaFeatureEditorRow : ParametersMailboxFeatureEditorRow<PolicyFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.OutlookWebApp; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.OutlookWebAppTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return OwaRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWA; }
			}

			#endregion

			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.OutlookWebAppProperties; }
			}

			#endregion

			#region Feature Options Base Methods Overrides

			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				base.ApplyAccessControlRestrictions(allowedOperations);

				if (!allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_OWA_POLICY))
				{
					FeatureDetailsLink.Visible = false;
				}
			}

			/// <summary>
			/// Applies exchange version based restrictions to the editor instance
			/// </summary>
			/// <param name="version">Exchange version</param>
			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				// Before 2010 there is no policy editing for this row, so the details link is
				// hidden. ActiveSyncFeatureEditorRow is not affected by this.
				if (version < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
				{
					this.FeatureDetailsLink.Visible = false;
				}
			}

			#endregion

			#region Protected Methods

			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				PolicyFeatureDialog dialog = new PolicyFeatureDialog("OwaPolicy");
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				// An empty selection is allowed here, and SaveParameters turns it into a null
				// policy.
				dialog.AllowEmpty = true;

				dialog.PolicyEditorDialogTitle = global::Resources.ManageDirectoryStrings.OutlookWebAppPolicyCaption;
				dialog.DialogCaption = global::Resources.ManageDirectoryStrings.OutlookWebAppMailboxPolicy;

				return dialog;
			}

			#endregion
		}
		/// <summary>
		/// Stores a set of parameters associated with policy-based features
		/// </summary>
		private class PolicyFeatureParameters : IMailboxFeatureParameters
		{
			private string policyName;
			private string policyIdentifier;

			#region IMailboxFeatureSettings methods

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmObjectReference policyReference = null;

				// The OWA interface is checked first. A feature that implements neither interface
				// keeps a null name and identifier.
				if (feature is IAdmExchangeMailboxOwaFeature)
				{
					IAdmExchangeMailboxOwaFeature owaFeature = feature as IAdmExchangeMailboxOwaFeature;
					policyReference = owaFeature.Policy;
				}
				else if (feature is IAdmExchangeMailboxActiveSyncFeature)
				{
					IAdmExchangeMailboxActiveSyncFeature activeSynchFeature = feature as IAdmExchangeMailboxActiveSyncFeature;
					policyReference = activeSynchFeature.Policy;
				}

				if (policyReference != null)
				{
					// If the policy's directory object cannot be read, the reference's display
					// name is used as a fallback.
					try
					{
						IAdmSearchResult rootDSE = policyReference.SearchResult;

						if (rootDSE != null)
						{
							AdsPath path = new AdsPath(rootDSE.AdsPath);
							this.policyName = AdsiHelper.ExtractObjectName(path);
						}
						else
						{
							this.policyName = new DirectoryObjectReference(policyReference).Name;
						}
					}
					catch (DirectoryComException)
					{
						this.policyName = new DirectoryObjectReference(policyReference).Name;
					}

					this.policyIdentifier = policyReference.Identifier;
				}
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				if (feature is IAdmExchangeMailboxOwaFeature)
				{
					IAdmExchangeMailboxOwaFeature owaFeature = feature as IAdmExchangeMailboxOwaFeature;

					// Unlike the UM row, an empty identifier here clears the policy.
					if (!string.IsNullOrEmpty(this.policyIdentifier))
					{
						owaFeature.Policy = new AdmObjectReference(this.policyIdentifier);
					}
					else
					{
						owaFeature.Policy = null;
					}
				}
				else if (feature is IAdmExchangeMailboxActiveSyncFeature)
				{
					IAdmExchangeMailboxActiveSyncFeature activeSynchFeature = feature as IAdmExchangeMailboxActiveSyncFeature;

					if (!string.IsNullOrEmpty(this.policyIdentifier))
					{
						activeSynchFeature.Policy = new AdmObjectReference(this.policyIdentifier);
					}
					else
					{
						activeSynchFeature.Policy = null;
					}
				}
			}

			#endregion
			/// <summary>
			/// Gets or sets policy name: just a display string, not its identifier.
			/// </summary>
			public string PolicyName
			{
				get { return policyName; }
				set { policyName = value; }
			}

			/// <summary>
			/// Gets or sets policy identifier
			/// </summary>
			public string PolicyIdentifier
			{
				get { return policyIdentifier; }
				set { policyIdentifier = value; }
			}
		}
		/// <summary>
		/// Adds semantics of table rows implemening POP3 features to a row
		/// </summary>
		private class Pop3FeatureEditorRow : ParametersMailboxFeatureEditorRow<ProtocolFetureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.POP3; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.Pop3Tooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return Pop3RowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_POP3; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.Pop3Properties; }
			}
			#endregion
			#region Protected Methods
			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				MailboxProtocolFeatureDialog dialog = new MailboxProtocolFeatureDialog(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_USEDEFAULTS,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_RETMSGMIMEFORMAT);
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				return dialog;
			}
			#endregion
		}

		/// <summary>
		/// Adds semantics of table rows implemening IMAP features to a row
		/// </summary>
		private class ImapFeatureEditorRow : ParametersMailboxFeatureEditorRow<ProtocolFetureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.IMAP; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.ImapTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return ImapRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_IMAP; }
			}

			#endregion

			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.ImapProperties; }
			}

			#endregion

			#region Protected Methods

			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				MailboxProtocolFeatureDialog dialog = new MailboxProtocolFeatureDialog(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_USEDEFAULTS,
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_RETMSGMIMEFORMAT);
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);
				
				return dialog;
			}

			#endregion
		}

		/// <summary>
		/// Stores a set of parameters associated with a protocol features
		/// </summary>
		private class ProtocolFetureParameters : IMailboxFeatureParameters
		{
			private bool useProtocolDefault;
			private int customProtocolIndex;

			/// <summary>
			/// Gets or sets a value indicating whether to use protocol settings defined at a server level
			/// </summary>
			public bool UseProtocolDefault
			{ 
				get { return useProtocolDefault; }
				set { useProtocolDefault = value; }
			}
			/// <summary>
			/// Gets or sets a value indicating protocol index specifing messages retrieval format
			/// </summary>
			public int CustomProtocolIndex
			{ 
				get { return customProtocolIndex; }
				set { customProtocolIndex = value; }
			}

			#region IMailboxFeatureSettings methods

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxProtocolFeature featureSpecific = (IAdmExchangeMailboxProtocolFeature)feature;

				this.useProtocolDefault = featureSpecific.UseProtocolDefault;
				this.customProtocolIndex = (int)featureSpecific.MessagesRetrievalMimeFormat;
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxProtocolFeature featureSpecific = (IAdmExchangeMailboxProtocolFeature)feature;

				featureSpecific.UseProtocolDefault = this.useProtocolDefault;

				// An index that is not a defined MIME retrieval value falls back to the server
				// protocol default, so invalid input never reaches the feature.
				if (Enum.IsDefined(typeof(ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM), this.customProtocolIndex))
				{
					featureSpecific.MessagesRetrievalMimeFormat =
						(ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)this.customProtocolIndex;
				}
				else
				{
					featureSpecific.UseProtocolDefault = true;
				}
			}

			#endregion
		}
		/// <summary>
		/// Adds semantics of table rows implemening MAPI features to a row
		/// </summary>
		private class MapiFeatureEditorRow : MailboxFeaturesEditorRow
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.MAPI; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.MapiTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return MapiRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI; }
			}
			#endregion
		}

		/// <summary>
		/// Adds semantics of table rows implemening OMA features to a row
		/// </summary>
		private class OmaFeatureEditorRow : MailboxFeaturesEditorRow
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.OutlookMobileAccess; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.OutlookMobileAccessTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return OmaRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OMA; }
			}
			#endregion
		}

		/// <summary>
		/// Adds semantics of table rows implementing UIS feature to a row
		/// </summary>
		private class UisFeatureEditorRow : MailboxFeaturesEditorRow
		{
			private bool isUdnFeatureModificationAllowed;
			private bool isUdnFeatureEnabled;

			/// <summary>
			/// Prepares the control just prior to rendering on the client
			/// </summary>
			/// <param name="e">Event parameters</param>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				// The UIS checkbox is locked when UIS is already on, UDN is on, and the user may
				// not change UDN. UDN is shown as depending on UIS, and this user could not adjust
				// UDN to match.
				if (!isUdnFeatureModificationAllowed &&
					isUdnFeatureEnabled && OriginalFeatureState)
				{
					FeatureStateCheckBox.Enabled = false;
				}
			}

			/// <summary>
			/// Adds the HTML attributes and styles that need to be rendered to
			/// the specified HtmlTextWriter instance
			/// </summary>
			/// <param name="writer">HTML attributes writer</param>
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}

				base.AddAttributesToRender(writer);

				if (isUdnFeatureEnabled)
				{
					writer.AddAttribute("data-isudnfeatureenabled", "1");
				}
			}

			/// <summary>
			/// Loads server control state data that was saved by the 
			/// Control.SaveControlState method
			/// </summary>
			/// <param name="savedState">Saved control state</param>
			protected override void LoadControlState(object savedState)
			{
				// The cast is unconditional because SaveControlState always returns a Pair here.
				// First holds the base state, which may be null, true or a Pair, and it is handed
				// back to the base class unchanged.
				Pair pair = (Pair)savedState;
				base.LoadControlState(pair.First);
				this.isUdnFeatureEnabled = (bool)pair.Second;
			}

			/// <summary>
			/// Saves any server control view-state changes that have occured 
			/// since the time the page was posted back to the server
			/// </summary>
			/// <returns></returns>
			protected override object SaveControlState()
			{
				Pair pair = new Pair(base.SaveControlState(), this.isUdnFeatureEnabled);
				return pair;
			}

			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.UserInitiatedSynchronization; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.UserInitiatedSynchronizationTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return UisRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UIS; }
			}
			#endregion
			#region Protected Methods
			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				base.ApplyAccessControlRestrictions(allowedOperations);
				// This flag is read at PreRender to decide whether the UIS checkbox is locked.
				isUdnFeatureModificationAllowed =
					allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UDN);
			}
			#endregion
			#region Feature Options Base Methods Overrides

			/// <summary>
			/// Loads relevant data from the specified features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void LoadData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				base.LoadData(features);

				if (Visible)
				{
					try
					{
						IAdmExchangeMailboxFeature feature =
							features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN);
						this.isUdnFeatureEnabled = feature.Enabled;
					}
					catch (Exception)
					{
					}
				}
			}

			/// <summary>
			/// Saves relevant data into the specified mailbox features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void SaveData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				base.SaveData(features);

				if (Visible)
				{
					try
					{
						IAdmExchangeMailboxFeature uisFeature =
							features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS);

						// Enabling UIS also turns UDN on, but only when the UIS Enabled value can
						// actually be changed. A lookup failure is ignored, so the UIS save itself
						// still stands.
						if (uisFeature.Enabled && uisFeature.EnabledModificationEnabled)
						{
							IAdmExchangeMailboxFeature udnFeature =
								features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN);

							// Enable required UDN feature.
							udnFeature.Enabled = true;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Adds semantics of table rows implementing UDN features to a row
		/// </summary>
		private class UdnFeatureEditorRow : MailboxFeaturesEditorRow
		{
			private bool isUisFeatureModificationAllowed;
			private bool isUisFeatureEnabled;

			/// <summary>
			/// Prepares the control just prior to rendering on the client
			/// </summary>
			/// <param name="e">Event parameters</param>
			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				// The UDN checkbox is locked when both UDN and UIS are off and the user may not
				// change UIS. Enabling UDN forces UIS on in UdnFeatureEditorRow.SaveData, which
				// this user may not do.
				if (!this.isUisFeatureModificationAllowed &&
					!this.isUisFeatureEnabled && !OriginalFeatureState)
				{
					FeatureStateCheckBox.Enabled = false;
				}
			}

			/// <summary>
			/// Adds the HTML attributes and styles that need to be rendered to
			/// the specified HtmlTextWriter instance
			/// </summary>
			/// <param name="writer">HTML attributes writer</param>
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}

				base.AddAttributesToRender(writer);

				if (this.isUisFeatureEnabled)
				{
					writer.AddAttribute("data-isuisfeatureenabled", "1");
				}
			}

			/// <summary>
			/// Saves any server control view-state changes that have occured 
			/// since the time the page was posted back to the server
			/// </summary>
			/// <returns></returns>
			protected override object SaveControlState()
			{
				Pair pair = new Pair(base.SaveControlState(), this.isUisFeatureEnabled);
				return pair;
			}

			/// <summary>
			/// Loads server control state data that was saved by the 
			/// Control.SaveControlState method
			/// </summary>
			/// <param name="savedState">Saved control state</param>
			protected override void LoadControlState(object savedState)
			{
				// The cast is unconditional because SaveControlState always returns a Pair here.
				// First holds the base state, which may be null, true or a Pair, and it is handed
				// back to the base class unchanged.
				Pair pair = (Pair)savedState;
				base.LoadControlState(pair.First);
				this.isUisFeatureEnabled = (bool)pair.Second;
			}

			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.UpToDateNotifications; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.UpToDateNotificationsTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return UdnRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UDN; }
			}

			#endregion

			#region Protected overrides

			/// <summary>
			/// Applies access control restrictions to the editor instance
			/// </summary>
			/// <param name="allowedOperations">Set of allowed operations</param>
			public override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
			{
				if (allowedOperations == null)
				{
					throw new ArgumentNullException("allowedOperations");
				}

				base.ApplyAccessControlRestrictions(allowedOperations);
				// This flag is read at PreRender to decide whether the UDN checkbox is locked.
				isUisFeatureModificationAllowed =
					allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UIS);
			}

			/// <summary>
			/// Loads relevant data from the specified features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void LoadData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				base.LoadData(features);

				if (this.Visible)
				{
					try
					{
						IAdmExchangeMailboxFeature feature =
							features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS);
						this.isUisFeatureEnabled = feature.Enabled;
					}
					catch (Exception)
					{
					}
				}
			}

			/// <summary>
			/// Saves relevant data into the specified mailbox features collection
			/// </summary>
			/// <param name="features">Features collection</param>
			public override void SaveData(IAdmExchangeMailboxFeatureCollection features)
			{
				if (features == null)
				{
					throw new ArgumentNullException("features");
				}

				base.SaveData(features);

				if (this.Visible)
				{
					try
					{
						IAdmExchangeMailboxFeature udnFeature =
							features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN);

						// Enabling UDN also turns UIS on, but only when the UDN Enabled value can
						// actually be changed. A lookup failure is ignored.
						if (udnFeature.Enabled && udnFeature.EnabledModificationEnabled)
						{
							IAdmExchangeMailboxFeature uisFeature =
								features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS);

							// Enable required UIS feature.
							uisFeature.Enabled = true;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			#endregion
		}
		/// <summary>
		/// Adds semantics of table rows implementing Retention Hold features to a row
		/// </summary>
		private class RetentionHoldFeatureEditorRow : EnableParametersMailboxFeatureEditorRow<RetentionHoldFeatureParameters, RetentionHoldFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.RetentionHold; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.RetentionHoldTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return RetentionHoldRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_RETENTIONHOLD; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.RetentionHold; }
			}
			#endregion
			#region Protected Methods
			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				RetentionHoldFeatureDialog dialog = new RetentionHoldFeatureDialog();
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "RetHoldProperties";

				return dialog;
			}

			/// <summary>
			/// Creates a dialog for configuring the parameterts required to enable the feature
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Dialog for configuring the parameters required to enable the feature</returns>
			protected override DialogBase CreateEnableParametersDialog(Control parent)
			{
				// A regular properties dialog is used for the "Enable" parameters
				RetentionHoldFeatureDialog dialog = new RetentionHoldFeatureDialog();
				dialog.ID = "EnablePropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "EnableRetHold";

				return dialog;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				base.SetRecipentInfo(recipientInfo);

				// This copies the title that base.SetRecipentInfo has just built, so the order of
				// the two lines matters.
				this.EnableParametersDialog.Title = FeaturePropertiesDialog.Title;
			}

			#endregion
		}
		/// <summary>
		/// Stores a set of parameters required to enable or configure a retention hold feature
		/// </summary>
		private class RetentionHoldFeatureParameters : IEnableMailboxFeatureParameters, IMailboxFeatureParameters
		{
			#region Private Fields

			/// <summary>
			/// Store the startDate value
			/// </summary>
			private bool startDateEnabled;

			/// <summary>
			/// Store the endDate value
			/// </summary>
			private bool endDateEnabled;

			/// <summary>
			/// Holds the start date value
			/// </summary>
			private DateTime startDate = DateTime.Now;

			/// <summary>
			/// Holds the end date value
			/// </summary>
			private DateTime endDate = DateTime.Now.AddDays(1);

			#endregion

			#region IEnableMailboxFeatureParameters implementation

			/// <summary>
			/// Sets the parameters required to enable a retention hold feature into the boject of type specific to
			/// the Exchange PowerShell used by this operations
			/// </summary>
			/// <returns>Object of type representing the set of parameters required to enable a retention hold feature</returns>
			public object ToAdmEnableFeatureParameters()
			{
				AdmExchangeEnableRetentionHoldParams admParameters = new AdmExchangeEnableRetentionHoldParams();

				if (startDateEnabled)
				{
					admParameters.StartDate = startDate;
				}

				if (endDateEnabled)
				{
					admParameters.EndDate = endDate;
				}

				return admParameters;
			}

			#endregion
			#region IMailboxFeatureParameters implementation

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxRetentionHoldFeature featureSpecific =
					(IAdmExchangeMailboxRetentionHoldFeature)feature;

				// A null or DateTime.MinValue date is treated as unset, so the date stays at its
				// default and stays disabled.
				if (featureSpecific.StartDate != null)
				{
					DateTime startForbidden = (DateTime)featureSpecific.StartDate;

					if (startForbidden != DateTime.MinValue)
					{
						startDate = startForbidden;
						startDateEnabled = true;
					}
				}

				if (featureSpecific.EndDate != null)
				{
					DateTime endForbidden = (DateTime)featureSpecific.EndDate;

					if (endForbidden != DateTime.MinValue)
					{
						endDate = endForbidden;
						endDateEnabled = true;
					}
				}
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxRetentionHoldFeature featureSpecific =
					(IAdmExchangeMailboxRetentionHoldFeature)feature;

				// A date whose checkbox is off is written as null, which clears it on the feature.
				if (startDateEnabled)
				{
					featureSpecific.StartDate = startDate;
				}
				else
				{
					featureSpecific.StartDate = null;
				}

				if (endDateEnabled)
				{
					featureSpecific.EndDate = endDate;
				}
				else
				{
					featureSpecific.EndDate = null;
				}
			}

			#endregion
			#region Public Properties

			/// <summary>
			/// Gets or sets a value indicating whether StartDate is enabled
			/// </summary>
			public bool StartDateEnabled
			{
				get { return this.startDateEnabled; }
				set { this.startDateEnabled = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether EndDate is enabled
			/// </summary>
			public bool EndDateEnabled
			{
				get { return this.endDateEnabled; }
				set { this.endDateEnabled = value; }
			}

			/// <summary>
			/// Gets or sets the start date value
			/// </summary>
			public DateTime StartDate
			{
				get { return startDate; }
				set { startDate = value; }
			}

			/// <summary>
			/// Gets or sets the end date value
			/// </summary>
			public DateTime EndDate
			{
				get { return endDate; }
				set { endDate = value; }
			}

			#endregion
		}
		/// <summary>
		/// Adds semantics of table rows implementing LitigationHold features to a row
		/// </summary>
		private class LitigationHoldFeatureEditorRow : EnableParametersMailboxFeatureEditorRow<LitigationHoldFeatureParameters, LitigationHoldFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.LitigationHold; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.LitigationHoldTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return LitigationHoldRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_LITIGATIONHOLD; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.LitigationHold; }
			}
			#endregion
			#region Protected Methods
			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				LitigationHoldFeatureDialog dialog = new LitigationHoldFeatureDialog();
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "LHoldPropsDlg";

				return dialog;
			}

			/// <summary>
			/// Creates a dialog for configuring the parameterts required to enable the feature
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Dialog for configuring the parameters required to enable the feature</returns>
			protected override DialogBase CreateEnableParametersDialog(Control parent)
			{
				LitigationHoldFeatureDialog dialog = new LitigationHoldFeatureDialog();
				dialog.ID = "EnablePropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "LHoldEnablePropsDlg";
				// The info panel is hidden in the enable variant of the dialog.
				dialog.InfoPanelVisible = false;

				return dialog;
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				base.SetRecipentInfo(recipientInfo);

				// This copies the title that base.SetRecipentInfo has just built, so the order of
				// the two lines matters.
				this.EnableParametersDialog.Title = this.FeaturePropertiesDialog.Title;
			}

			#endregion

			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				// The duration-days field is shown only from 2013 onward, in both the properties
				// dialog and the enable dialog.
				if (version < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
				{
					LitigationHoldFeatureDialog temp = this.FeaturePropertiesDialog as LitigationHoldFeatureDialog;

					if (temp != null)
					{
						temp.DurationDaysVisible = false;
					}

					temp = this.EnableParametersDialog as LitigationHoldFeatureDialog;

					if (temp != null)
					{
						temp.DurationDaysVisible = false;
					}
				}
			}
		}
		/// <summary>
		/// Stores a set of parameters required to enable or configure a litigation hold feature
		/// </summary>
		private class LitigationHoldFeatureParameters : IEnableMailboxFeatureParameters, IMailboxFeatureParameters
		{
			#region Private Fields

			/// <summary>
			/// Store the note value
			/// </summary>
			private string note;

			/// <summary>
			/// Store the URL value
			/// </summary>
			private string url;

			/// <summary>
			/// Store the duration days value
			/// </summary>
			private int? durationDays;

			#endregion

			#region IEnableMailboxFeatureParameters implementation
			/// <summary>
			/// Sets the parameters required to enable a litigation hold feature into the boject of type specific to
			/// the Exchange PowerShell used by this operations
			/// </summary>
			/// <returns>Object of type representing the set of parameters required to enable a litigation hold feature</returns>
			public object ToAdmEnableFeatureParameters()
			{
				AdmExchangeEnableLitigationHoldParams admParameters = new AdmExchangeEnableLitigationHoldParams();

				// Empty URL and note values are left unset in the enable parameters.
				// SaveParameters, by contrast, writes them as they are.
				if (!string.IsNullOrEmpty(this.url))
				{
					admParameters.Url = this.url;
				}

				if (!string.IsNullOrEmpty(this.note))
				{
					admParameters.Comment = this.note;
				}

				if (this.durationDays != null)
				{
					admParameters.DurationDays = this.durationDays.Value;
				}

				return admParameters;
			}

			#endregion

			#region IMailboxFeatureParameters implementation

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxLitigationHoldFeature2 featureSpecific =
					(IAdmExchangeMailboxLitigationHoldFeature2)feature;

				note = featureSpecific.Comment;
				url = featureSpecific.Url;

				// Duration is read only when the service supports it and the value is positive.
				// Otherwise durationDays stays null, and SaveParameters leaves the feature's
				// duration unchanged.
				if (IsDurationDaysSupported(serviceVersion) && featureSpecific.DurationDays > 0)
				{
					durationDays = featureSpecific.DurationDays;
				}
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxLitigationHoldFeature2 featureSpecific =
					(IAdmExchangeMailboxLitigationHoldFeature2)feature;

				featureSpecific.Comment = note;
				featureSpecific.Url = url;

				// A null durationDays, or a service too old for it, leaves the stored duration
				// unassigned.
				if ((durationDays != null) && IsDurationDaysSupported(serviceVersion))
				{
					featureSpecific.DurationDays = durationDays.Value;
				}
			}

			#endregion

			#region Public Properties

			/// <summary>
			/// Gets or sets the note value
			/// </summary>
			public string Note
			{
				get { return note; }
				set { note = value; }
			}

			/// <summary>
			/// Gets or sets the URL value
			/// </summary>
			public string Url
			{
				get { return url; }
				set { url = value; }
			}

			/// <summary>
			/// Gets or sets the duration days value
			/// </summary>
			public int? DurationDays
			{
				get { return durationDays; }
				set { durationDays = value; }
			}

			#endregion

			private bool IsDurationDaysSupported(Version version)
			{
				return version.CompareTo(GlobalConstants.LitigationHoldDurationSupportedVersion) >= 0;
			}
		}
		/// <summary>
		/// Adds semantics of table rows implementing Archive features to a row
		/// </summary>
		private class ArchiveFeatureEditorRow : EnableParametersMailboxFeatureEditorRow<ArchivingFeatureParameters, EnableArchivingFeatureParameters>
		{
			#region Table Row Methods Overrides

			/// <summary>
			/// Gets the feature display name
			/// </summary>
			protected override string FeatureDisplayName
			{
				get { return global::Resources.ManageDirectoryStrings.Archiving; }
			}

			/// <summary>
			/// Gets the feature tool tip
			/// </summary>
			protected override string FeatureToolTip
			{
				get { return global::Resources.ManageDirectoryStrings.ArchivingTooltip; }
			}

			/// <summary>
			/// Gets the CSS class name for the feature
			/// </summary>
			protected override string FeatureSpecificCssClass
			{
				get { return ArchivingRowCssClass; }
			}

			/// <summary>
			/// Gets the feature type
			/// </summary>
			protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
			{
				get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE; }
			}

			/// <summary>
			/// Gets the enable feature operation
			/// </summary>
			protected override ADM_EXCHANGEOPS_ENUM EnableFeatureOperation
			{
				get { return ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE; }
			}
			#endregion
			#region Protected Abstract Properties

			/// <summary>
			/// Gets the feature properties dialog title first part
			/// </summary>
			protected override string FeaturePropertiesDialogTitleFirstPart
			{
				get { return global::Resources.ManageDirectoryStrings.ArchiveMailbox; }
			}
			#endregion
			#region Protected Methods
			/// <summary>
			/// Creates a feature properties dialog
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Feature properties dialog</returns>
			protected override MailboxFeaturePropertiesDialog CreateFeaturePropertiesDialog(Control parent)
			{
				ArchivingFeatureDialog dialog = new ArchivingFeatureDialog();
				dialog.ID = "PropsDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "ArchivePropsDlg";

				return dialog;
			}

			/// <summary>
			/// Creates a dialog for configuring the parameterts required to enable the feature
			/// </summary>
			/// <param name="parent">Parent web control</param>
			/// <returns>Dialog for configuring the parameters required to enable the feature</returns>
			protected override DialogBase CreateEnableParametersDialog(Control parent)
			{
				EnableArchivingFeatureDialog dialog = new EnableArchivingFeatureDialog();
				dialog.ID = "EFeatureDlg";
				parent.Controls.Add(dialog);

				dialog.ValidationGroup = "EnableArchiveDlg";

				return dialog;
			}
			#endregion
			#region Public Methods

			/// <summary>
			/// Sets the recipient info
			/// </summary>
			/// <param name="recipientInfo">Recipient info</param>
			public override void SetRecipentInfo(BoundDirectoryObjectInfo recipientInfo)
			{
				if (recipientInfo == null)
				{
					throw new ArgumentNullException("recipientInfo");
				}

				base.SetRecipentInfo(recipientInfo);

				EnableArchivingFeatureDialog dialog = (EnableArchivingFeatureDialog)EnableParametersDialog;
				dialog.RecipientPath = recipientInfo.Path;

				// This format has no culture argument, unlike the titles built in
				// ParametersMailboxFeatureEditorRow.
				dialog.Title = string.Format("{0} - {1}", global::Resources.ManageDirectoryStrings.CreateArchiveStorage, recipientInfo.Name);
			}

			public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION version)
			{
				base.ApplyExchangeVersionRestrictions(version);

				ArchivingFeatureDialog dialog = this.FeaturePropertiesDialog as ArchivingFeatureDialog;

				if (dialog != null)
				{
					dialog.ApplyExchangeVersionRestrictions(version);
				}
			}

			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}

				base.AddAttributesToRender(writer);

				// The client script uses this marker to treat the archive row differently for
				// online mailboxes.
				if (ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					writer.AddAttribute("data-onlinemailbox", "1");
				}
			}

			#endregion
		}
		/// <summary>
		/// Stores a set of parameters required to enable an archiving feature
		/// </summary>
		private class EnableArchivingFeatureParameters : IEnableMailboxFeatureParameters
		{
			#region Private Fields

			/// <summary>
			/// Stores a value that indicates whether to select archive database automatically
			/// </summary>
			private bool selectArchiveDatabase;

			/// <summary>
			/// Stores a value of a path to archive database
			/// </summary>
			private string dataBase;

			#endregion

			#region IEnableMailboxFeatureParameters implementation

			/// <summary>
			/// Sets the parameters required to enable a archive feature into the boject of type specific to
			/// the Exchange PowerShell used by this operations
			/// </summary>
			/// <returns>Object of type representing the set of parameters required to enable a archive feature</returns>
			public object ToAdmEnableFeatureParameters()
			{
				AdmExchangeEnableArchiveMailboxParams admParameters = new AdmExchangeEnableArchiveMailboxParams();

				// A database reference is sent only when selectArchiveDatabase is true and a path
				// is given. In every other case no Database is set.
				if (!string.IsNullOrEmpty(this.dataBase) && selectArchiveDatabase)
				{
					AdsPath path = new AdsPath(this.dataBase);
					AdmObjectReference databaseReference = AdmObjectReference.CreateFromDN(path.DN);

					admParameters.Database = databaseReference;
				}

				return admParameters;
			}

			#endregion

			#region Public Properties

			/// <summary>
			/// Gets or sets a value that indicates whether to select archive database automatically
			/// </summary>
			public bool SelectArchiveDatabase
			{
				get { return selectArchiveDatabase; }
				set { selectArchiveDatabase = value; }
			}

			/// <summary>
			/// Gets or sets a value of a path to archive database
			/// </summary>
			public string DataBase
			{
				get { return dataBase; }
				set { dataBase = value; }
			}

			#endregion
		}

		private class ArchivingFeatureParameters : IMailboxFeatureParameters
		{
			#region Private Fields

			/// <summary>
			/// Store the archive name value
			/// </summary>
			private string archiveName;

			/// <summary>
			/// Store the total quota value
			/// </summary>
			private double? totalQuota;

			/// <summary>
			/// Store the issue warning quota value
			/// </summary>
			private double? issueWarningQuota;

			#endregion

			#region IMailboxFeatureParameters implementation
			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxArchiveFeature featureSpecific =
					(IAdmExchangeMailboxArchiveFeature)feature;

				archiveName = featureSpecific.ArchiveName;

				if (featureSpecific.ArchiveQuota != null)
				{
					totalQuota = featureSpecific.ArchiveQuota.GetGBytes();
				}

				if (featureSpecific.ArchiveWarningQuota != null)
				{
					issueWarningQuota = featureSpecific.ArchiveWarningQuota.GetGBytes();
				}
			}

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			public void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion)
			{
				if (feature == null)
				{
					throw new ArgumentNullException("feature");
				}

				if (serviceVersion == null)
				{
					throw new ArgumentNullException("serviceVersion");
				}

				IAdmExchangeMailboxArchiveFeature featureSpecific =
					(IAdmExchangeMailboxArchiveFeature)feature;

				featureSpecific.ArchiveName = archiveName;

				// Quotas are not written for Exchange Online. Elsewhere a null quota is written as
				// null, which clears the value.
				if (exchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					featureSpecific.ArchiveQuota = (IAdmByteQuantifiedSize)this.GetQuota(totalQuota);
					featureSpecific.ArchiveWarningQuota = (IAdmByteQuantifiedSize)this.GetQuota(issueWarningQuota);
				}
			}

			#endregion

			#region Public Properties

			/// <summary>
			/// Gets or sets the archive name value
			/// </summary>
			public string ArchiveName
			{
				get { return archiveName; }
				set { archiveName = value; }
			}

			/// <summary>
			/// Gets or sets the total quota value
			/// </summary>
			public double? TotalQuota
			{
				get { return totalQuota; }
				set { totalQuota = value; }
			}

			/// <summary>
			/// Gets or sets the issue warning quota value
			/// </summary>
			public double? IssueWarningQuota
			{
				get { return issueWarningQuota; }
				set { issueWarningQuota = value; }
			}

			#endregion

			/// <summary>
			/// A null value yields a null size, so a blank quota clears the setting instead of
			/// writing zero.
			/// </summary>
			private AdmByteQuantifiedSize GetQuota(double? quota)
			{
				AdmByteQuantifiedSize byteQuantifiedSize = null;
				
				if (quota != null)
				{
					byteQuantifiedSize = new AdmByteQuantifiedSize();
					byteQuantifiedSize.SetGBytes(quota.Value);
				}

				return byteQuantifiedSize;
			}
		}
		/// <summary>
		/// Represents possible dial plan types
		/// </summary>
		private enum DialPlanTypes
		{
			extension = 1,
			e164 = 2,
			sip = 3
		}
		/// <summary>
		/// Defines properties and methods implemented by all
		/// simple feature editors containing parameters
		/// </summary>
		private interface IMailboxFeatureParameters
		{
			#region Methods

			/// <summary>
			/// Loads parameters of the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			void LoadParameters(IAdmExchangeMailboxFeature feature, Version serviceVersion);

			/// <summary>
			/// Saves parameters to the specified feature
			/// </summary>
			/// <param name="feature">Feature</param>
			/// <param name="exchangeVersion">Exchange version</param>
			/// <param name="serviceVersion">Service version of the service the owner of the feature is working with</param>
			void SaveParameters(IAdmExchangeMailboxFeature feature, ADM_EXCHANGE_VERSION exchangeVersion, Version serviceVersion);

			#endregion
		}
		/// <summary>
		/// Defines properties and methods implemented by
		/// features that require additional parameters to be enabled
		/// </summary>
		private interface IEnableMailboxFeatureParameters
		{
			#region Methods
			/// <summary>
			/// Reurns an object of type specific to the Exchange PowerShell
			/// representing the parameters to be used to enable the featute
			/// </summary>
			/// <returns>Object of type representing the set of parameters required to enable a feature</returns>
			object ToAdmEnableFeatureParameters();
			#endregion
		}
	}
}
