/*
 * Drives the move-mailbox form for one or more recipients and builds the move operation from what
 * is selected. LoadView sets up the form in a fixed order. First it reads the current databases
 * when there is a single target, and it asks for the recipients' Exchange versions to decide
 * whether archives and the large item limit apply. Then it sets up the mode row, the primary and
 * archive database rows and the footer, and the later steps read the mode and row visibility set
 * by the earlier ones. Configuration parameters can preset each value and hide its control. At
 * PreRender, if nothing is left for the user to choose, the operation starts without an OK click.
 * Otherwise the OK button starts it once the page validates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public class ExchangeMoveMailboxControlPresenter : MultipleObjectControlPresenter
	{
		/// <summary>
		/// Non-null only when exactly one object is targeted; the row initializers use it to choose
		/// between single-recipient and multiple-recipient behaviour.
		/// </summary>
		private DirectoryObjectInfo singleRecipient;
		private string currentMailboxDatabaseDN;
		private string currentArchiveDatabaseDB;
		/// <summary>
		/// Both flags are computed from the recipients' Exchange versions before any row is
		/// initialized, and they are read by the row and footer initializers.
		/// </summary>
		private bool isArchiveSupported;
		private bool isLargeItemLimitSupported;

		internal interface _IExchangeMoveMailboxControl : IExchangeMoveMailboxControl, IMultipleDirectoryObjectControl, IView
		{
			IPanel MoveMailboxFormPanel { get; }

			ITableRow MoveModeRow { get; }
			IRadioButtonList MoveModeList { get; }
			IBaseValidator DenySelectArchiveOnlyValidator { get; }

			ITableRow PrimaryDBRow { get; }
			ISelectObjectTextBox PrimaryDBTextBox { get; }
			IRequiredValidator PrimaryDBTextBoxRequiredValidator { get; }
			ILabel CurrentPrimaryDBLabel { get; }
			string CurrentPrimaryDBDN { get; set; }

			ITableRow ArchiveDBRow { get; }
			ISelectObjectTextBox ArchiveDBTextBox { get; }
			IRequiredValidator ArchiveDbTextBoxRequiredValidator { get; }
			ILabel CurrentArchiveDBLabel { get; }
			string CurrentArchiveDBDN { get; set; }

			ITableRow FooterRow { get; }
			IHyperLink OptionsLink { get; }
			IHiddenField BadItemLimitField { get; }
			bool BadItemLimitPanelVisible { get; set; }
			IHiddenField LargeItemLimitField { get; }
			bool LargeItemLimitPanelVisible { get; set; }
			ILabel UserCountLabel { get; }
			IButton OkButton { get; }
			IButton CancelButton { get; }
		}


		internal ExchangeMoveMailboxControlPresenter(_IExchangeMoveMailboxControl view) : base(view)
		{
			// The automatic-launch check runs at PreRender, after postback values and event
			// handlers have been processed.
			View.PreRender += View_PreRender;
		}

		protected override MultipleObjectsPendingOperation CreateOperation()
		{
			var view = (_IExchangeMoveMailboxControl) View;

			string mailboxDB = view.PrimaryDBTextBox.Value;
			string archiveDB = view.ArchiveDBTextBox.Value;
			// The limits come from hidden fields as invariant-culture integers, and int.Parse
			// throws when a field is empty or not numeric.
			int badItemLimit = int.Parse(view.BadItemLimitField.Value, CultureInfo.InvariantCulture);
			int largeItemLimit = int.Parse(view.LargeItemLimitField.Value, CultureInfo.InvariantCulture);
			var status = new PendingOperationStatus(false, Strings.CreatingMoveMailboxRequests);

			MoveMailboxMode mode = GetMoveMailboxMode();
			// The selected mode decides which database is sent. With PrimaryOnly the archive slot
			// is null, and with ArchiveOnly the mailbox slot is null.
			switch (mode)
			{
				case MoveMailboxMode.PrimaryAndArchive:
					return new MoveMailboxPendingOperation(mailboxDB, archiveDB, badItemLimit, largeItemLimit,
						view.TargetObjects, view.Context, status);
				case MoveMailboxMode.PrimaryOnly:
					return new MoveMailboxPendingOperation(mailboxDB, null, badItemLimit, largeItemLimit, view.TargetObjects,
						view.Context, status);
				case MoveMailboxMode.ArchiveOnly:
					return new MoveMailboxPendingOperation(null, archiveDB, badItemLimit, largeItemLimit, view.TargetObjects,
						view.Context, status);
				default:
					throw new ArgumentOutOfRangeException(mode.ToString());
			}
		}

		protected override void InitView()
		{
			base.InitView();
			var view = (_IExchangeMoveMailboxControl) View;
			view.OkButton.Click += OkButton_Click;
			view.CancelButton.Click += CancelButton_Click;
		}

		protected override void LoadView()
		{
			base.LoadView();

			try
			{
				// Any exception raised while setting up the form is shown as an error result and
				// sends the user back. This includes the one thrown when archive-only mode is
				// configured and hidden for a recipient without an archive.
				InitMoveMailboxForm();
			}
			catch (Exception ex)
			{
				OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
				View.Page.DisplayResult(result);
				RedirectToOriginalPage();
			}
		}

		public static string[] GetRequiredProperties()
		{
			// These are the same two property names that InitSingleRecipientProperties reads from
			// the target object.
			return new[] {"homeMDB", "msExchArchiveDatabaseLink"};
		}

		private void InitMoveMailboxForm()
		{
			// Avoid showing an empty form if all selected objects are links to linked mailboxes.
			if (View.TargetObjects.Count == 0)
			{
				// No targets leaves nothing to move, so the control is hidden and no further setup
				// is done.
				View.Visible = false;
				return;
			}

			if (View.TargetObjects.Count == 1)
			{
				InitSingleRecipientProperties();
			}

			var queryHelper = new ExchangeQueriesHelper(NearestService);
			string[] objectPaths = GetTargetObjectPaths();
			HashSet<ADM_EXCHANGE_VERSION> recipientVersions = queryHelper.GetExchangeServerVersions(objectPaths, true);
			// An empty version set becomes {ADM_EXCHANGE_VERSION_NOT_SET}, and both Determine
			// methods treat that value as supported. So when no version is found, both archive and
			// large item limit support are switched on.
			if (recipientVersions.Count == 0)
			{
				recipientVersions.Add(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET);
			}

			isArchiveSupported = DetermineIsArchiveSupported(recipientVersions);
			isLargeItemLimitSupported = DetermineIsLargeItemLimitSupported(recipientVersions);

			// The order matters. The mode row sets the selected mode and MoveModeRow.Visible, and
			// both database rows read these through GetMoveMailboxMode and
			// view.MoveModeRow.Visible.
			InitMoveMailboxTypeRow();
			InitPrimaryDBRow();
			InitArchiveDBRow();
			InitFooterRow();
		}

		private void InitSingleRecipientProperties()
		{
			singleRecipient = View.TargetObjects[0];
			// GetPropertyValue reads the current database DNs; an empty result later means no such
			// mailbox, for example no archive.
			currentMailboxDatabaseDN = singleRecipient.GetPropertyValue<string>("homeMDB");
			currentArchiveDatabaseDB = singleRecipient.GetPropertyValue<string>("msExchArchiveDatabaseLink");
		}

		private static bool DetermineIsArchiveSupported(HashSet<ADM_EXCHANGE_VERSION> recipientVersions)
		{
			// The minimum is 3 for Exchange 2007.
			const ADM_EXCHANGE_VERSION archiveSupportedFrom = ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007;

			// A single qualifying version is enough. A set that mixes versions below
			// ADM_EXCHANGE_2007 with one at or above it returns true, and so does a set holding
			// only NOT_SET.
			foreach (ADM_EXCHANGE_VERSION version in recipientVersions)
			{
				if (version >= archiveSupportedFrom ||
					version == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET)
				{
					return true;
				}
			}
			return false;
		}

		private static bool DetermineIsLargeItemLimitSupported(HashSet<ADM_EXCHANGE_VERSION> recipientVersions)
		{
			// The minimal is 4 for Exchange 2010.
			const ADM_EXCHANGE_VERSION largeItemLimitSupportedFrom = ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010;

			// Same rule as the archive check but with ADM_EXCHANGE_2010 as the threshold, so any
			// recipient that qualifies or has no known version shows the large item limit.
			foreach (ADM_EXCHANGE_VERSION version in recipientVersions)
			{
				if (version >= largeItemLimitSupportedFrom ||
					version == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET)
				{
					return true;
				}
			}
			return false;
		}

		private void InitMoveMailboxTypeRow()
		{
			var view = (_IExchangeMoveMailboxControl) View;
			// PrimaryAndArchive is the default mode when no configuration is present.
			MoveMailboxMode mode = MoveMailboxMode.PrimaryAndArchive;
			bool modeHideFromUI = false;
			if (view.ConfigurationParameters != null)
			{
				mode = view.ConfigurationParameters.Mode.Value;
				modeHideFromUI = view.ConfigurationParameters.Mode.HideFromUI;
			}
			// The validator is off unless the archive-only case below turns it on.
			view.DenySelectArchiveOnlyValidator.Enabled = false;

			// A configured ArchiveOnly mode is kept even when archives are unsupported; any other
			// mode is forced to PrimaryOnly and the choice is hidden.
			if (!isArchiveSupported && mode != MoveMailboxMode.ArchiveOnly)
			{
				// The configured mode is ignored because it is not supported.
				if (!view.Page.IsPostBack)
				{
					// The mode is set only on the first request, so a postback keeps the user's
					// selection.
					SetMoveMailboxMode(MoveMailboxMode.PrimaryOnly);
				}
				view.MoveModeRow.Visible = false;
			}
			else if (singleRecipient != null)
			{
				// Single recipient edit. The recipient may or may not have an archive mailbox.
				// Without an archive mailbox, only 'Move Primary Only' mode is used unless archive-only is configured.
				if (string.IsNullOrEmpty(currentArchiveDatabaseDB) && mode != MoveMailboxMode.ArchiveOnly)
				{
					// A single recipient with no archive database moves only its primary mailbox,
					// and the list is disabled so the user cannot change that.
					if (!view.Page.IsPostBack)
					{
						SetMoveMailboxMode(MoveMailboxMode.PrimaryOnly);
					}
					view.MoveModeList.Enabled = false;
				}
				else
				{
					if (!view.Page.IsPostBack)
					{
						// ArchiveOnly is configured for a recipient without an archive. If the
						// mode is also hidden, the user could not correct it, so setup throws.
						// Otherwise the validator for that choice is enabled.
						if (mode == MoveMailboxMode.ArchiveOnly && string.IsNullOrEmpty(currentArchiveDatabaseDB))
						{
							// Deny Archive-only if the configuration includes archive-only and the recipient doesn't have an archive mailbox.
							if (modeHideFromUI)
							{
								throw new InvalidOperationException(Strings.ErrorConfiguredArchiveOnlyMailboxesNotSupportArchive);
							}

							view.DenySelectArchiveOnlyValidator.Enabled = true;
						}

						SetMoveMailboxMode(mode);
					}
				}
			}
			else
			{
				// Multiple recipient edit.
				if (!view.Page.IsPostBack)
				{
					SetMoveMailboxMode(mode);
				}
			}

			if (modeHideFromUI)
			{
				// Hiding the row from configuration is applied after every branch, so it overrides
				// the visibility set above.
				view.MoveModeRow.Visible = false;
			}
		}

		private void InitPrimaryDBRow()
		{
			var view = (_IExchangeMoveMailboxControl) View;
			InitSelectObjectTextBox(view.PrimaryDBTextBox, view.TargetObjects);
			// In archive-only mode the primary database is not needed. It is greyed out, with its
			// required check off, when the user can still switch modes, and its whole row is
			// hidden when they cannot.
			if (GetMoveMailboxMode() == MoveMailboxMode.ArchiveOnly)
			{
				if (view.MoveModeRow.Visible)
				{
					view.PrimaryDBTextBox.Enabled = false;
					view.PrimaryDBTextBoxRequiredValidator.Enabled = false;
				}
				else
				{
					view.PrimaryDBRow.Visible = false;
				}
			}

			if (singleRecipient != null)
			{
				// GetDatabaseName gives the N/A string when the DN is empty or cannot be parsed.
				view.CurrentPrimaryDBLabel.Text = String.Format(CultureInfo.CurrentCulture, Strings.CurrentDatabaseTemplate, GetDatabaseName(currentMailboxDatabaseDN));				
				view.CurrentPrimaryDBDN = currentMailboxDatabaseDN;
			}
			else
			{
				view.CurrentPrimaryDBLabel.Visible = false;
			}

			if (view.ConfigurationParameters != null && !String.IsNullOrEmpty(view.ConfigurationParameters.TargetDB.Id))
			{
				if (!view.Page.IsPostBack)
				{
					// The configured Id is parsed with new Guid, which throws on a malformed
					// value; LoadView catches and reports that exception.
					InitTextBoxValue(view.PrimaryDBTextBox, new Guid(view.ConfigurationParameters.TargetDB.Id));
				}
				if (view.ConfigurationParameters.TargetDB.HideFromUI)
				{
					view.PrimaryDBRow.Visible = false;
				}
			}
		}

		private void InitArchiveDBRow()
		{
			var view = (_IExchangeMoveMailboxControl) View;
			// As in the mode row, archive-only keeps the archive row even when archives are
			// unsupported.
			if (!isArchiveSupported && GetMoveMailboxMode() != MoveMailboxMode.ArchiveOnly)
			{
				view.ArchiveDBRow.Visible = false;
				return;
			}
			
			InitSelectObjectTextBox(view.ArchiveDBTextBox, view.TargetObjects);
			if (GetMoveMailboxMode() == MoveMailboxMode.PrimaryOnly)
			{
				if (view.MoveModeRow.Visible)
				{
					view.ArchiveDBTextBox.Enabled = false;
					view.ArchiveDbTextBoxRequiredValidator.Enabled = false;
				}
				else
				{
					view.ArchiveDBRow.Visible = false;
				}
			}

			if (singleRecipient != null)
			{
				// Without an archive the label says so, and the archive box stays enabled only in
				// archive-only mode.
				if (String.IsNullOrEmpty(currentArchiveDatabaseDB))
				{
					view.CurrentArchiveDBLabel.Text = Strings.ArchiveNotEnabledForMailbox;
					if (GetMoveMailboxMode() != MoveMailboxMode.ArchiveOnly)
					{
						view.ArchiveDBTextBox.Enabled = false;
					}
				}
				else
				{
					view.CurrentArchiveDBLabel.Text = String.Format(CultureInfo.CurrentCulture, Strings.CurrentDatabaseTemplate, GetDatabaseName(currentArchiveDatabaseDB));
					view.CurrentArchiveDBDN = currentArchiveDatabaseDB;
				}
			}
			else
			{
				view.CurrentArchiveDBLabel.Visible = false;
			}

			if (view.ConfigurationParameters != null && !String.IsNullOrEmpty(view.ConfigurationParameters.ArchiveDB.Id))
			{
				if (!view.Page.IsPostBack)
				{
					InitTextBoxValue(view.ArchiveDBTextBox, new Guid(view.ConfigurationParameters.ArchiveDB.Id));
				}
				if (view.ConfigurationParameters.ArchiveDB.HideFromUI)
				{
					view.ArchiveDBRow.Visible = false;
				}
			}
		}

		private static void InitSelectObjectTextBox(ISelectObjectTextBox textBox,
			ReadOnlyCollection<DirectoryObjectInfo> targetObjects)
		{
			// Each database picker receives the paths of all targeted recipients.
			var paths = new List <AdsPath>(targetObjects.Count);
			foreach (DirectoryObjectInfo targetObject in targetObjects)
			{
				paths.Add(targetObject.Path);
			}
			textBox.RecipientPaths = paths.ToArray();
		}

		private void InitFooterRow()
		{
			var view = (_IExchangeMoveMailboxControl) View;
			// Don't display Large Item Limit If not supported:
			if (!isLargeItemLimitSupported)
			{
				// The large item limit panel is hidden when unsupported; the configured value is
				// then also left unset below.
				view.LargeItemLimitPanelVisible = false;
			}

			if (view.ConfigurationParameters != null)
			{
				if (!view.Page.IsPostBack)
				{
					view.BadItemLimitField.Value = view.ConfigurationParameters.BadItemLimit.Value.ToString(CultureInfo.InvariantCulture);
					if (isLargeItemLimitSupported)
					{
						view.LargeItemLimitField.Value = view.ConfigurationParameters.LargeItemLimit.Value.ToString(CultureInfo.InvariantCulture);
					}
				}

				if (view.ConfigurationParameters.BadItemLimit.HideFromUI)
				{
					view.BadItemLimitPanelVisible = false;
				}
				if (view.ConfigurationParameters.LargeItemLimit.HideFromUI)
				{
					view.LargeItemLimitPanelVisible = false;
				}
			}

			// Hide footer row if no items are to be displayed:
			if (!view.BadItemLimitPanelVisible && !view.LargeItemLimitPanelVisible)
			{
				// The options link is hidden when neither limit panel is shown. The whole footer
				// is hidden only when both that link and the user count label are hidden.
				view.OptionsLink.Visible = false;
			}			
			if (view.TargetObjects.Count > 1)
			{
				// The count is shown only when more than one recipient is selected.
				view.UserCountLabel.Text = String.Format(CultureInfo.CurrentCulture, Strings.UsersSelectedTemplate, view.TargetObjects.Count);
			}
			else
			{
				view.UserCountLabel.Visible = false;
			}
			if (!view.OptionsLink.Visible && !view.UserCountLabel.Visible)
			{
				view.FooterRow.Visible = false;
			}
		}

		private void LaunchOperationIfNoUIAvailable()
		{
			// The operation starts automatically only when the mode list and both database boxes
			// are each hidden or disabled. For example, a configuration that hides the mode row
			// and both database rows starts the move at PreRender without an OK click.
			var view = (_IExchangeMoveMailboxControl) View;
			// If user is expected to select something in a UI control, proceed normally;
			// otherwise assume the settings are preconfigured and directly proceed with move operation.
			if (view.MoveModeList.Visible && view.MoveModeList.Enabled)
			{
				// User decides which DBs to move to
				return;
			}
			if (view.PrimaryDBTextBox.Visible && view.PrimaryDBTextBox.Enabled)
			{
				// User decides which DBs to move to
				return;
			}
			if (view.ArchiveDBTextBox.Visible && view.ArchiveDBTextBox.Enabled)
			{
				// User decides which DBs to move to
				return;
			}
			PerformOperation();
		}

		private void SetMoveMailboxMode(MoveMailboxMode value)
		{
			var view = (_IExchangeMoveMailboxControl) View;
			// The mode is stored in the list as its enum value formatted as an invariant integer
			// string, and GetMoveMailboxMode reverses that. int.Parse throws when nothing is
			// selected.
			view.MoveModeList.SelectedValue = ((int) value).ToString(CultureInfo.InvariantCulture);
		}

		private MoveMailboxMode GetMoveMailboxMode()
		{
			var view = (_IExchangeMoveMailboxControl) View;
			int val = int.Parse(view.MoveModeList.SelectedValue, CultureInfo.InvariantCulture);
			return (MoveMailboxMode) val;
		}

		private static string GetDatabaseName(string databaseDN)
		{
			if (String.IsNullOrEmpty(databaseDN))
			{
				return Strings.NA;
			}
			try
			{
				// The object name is taken from the DN; any parse failure gives the N/A string
				// instead of an exception.
				return AdsiHelper.ExtractObjectName(new DN(databaseDN));
			}
			catch (Exception)
			{
				return Strings.NA;
			}
		}

		private void InitTextBoxValue(ISelectObjectTextBox databaseTextBox, Guid databaseGuid)
		{
			// The object is first bound by its GUID path. On success the box gets the object's
			// ADsPath and name. On failure it keeps the GUID path and shows the GUID in braces
			// ("B" format).
			var adsPath = new AdsPath(databaseGuid);
			try
			{
				IAdmTop db = AdmObjectFactory.GetObject<IAdmTop>(adsPath, View.Context);
				adsPath = new AdsPath(db.ADsPath);
				databaseTextBox.Value = adsPath.ToString();
				databaseTextBox.DisplayValue = AdsiHelper.ExtractObjectName(adsPath);
			}
			catch (Exception)
			{
				databaseTextBox.Value = adsPath.ToString();
				databaseTextBox.DisplayValue = databaseGuid.ToString("B", CultureInfo.CurrentCulture);
			}
		}

		private void View_PreRender(object sender, EventArgs eventArgs)
		{
			var view = (_IExchangeMoveMailboxControl) View;
			// Must be here in PreRender to account for manual entry in DN text boxes.
			if (view.MoveMailboxFormPanel.Visible)
			{
				// The check is skipped when the form panel is hidden, for example after LoadView
				// hid the control.
				LaunchOperationIfNoUIAvailable();
			}
		}

		private void OkButton_Click(object sender, EventArgs eventArgs)
		{
			// The operation starts only when all enabled validators pass, including the
			// archive-only validator when it is enabled.
			if (View.Page.IsValid)
			{
				PerformOperation();
			}
		}

		private void CancelButton_Click(object sender, EventArgs eventArgs)
		{
			RedirectToOriginalPage();
		}
	}
}
