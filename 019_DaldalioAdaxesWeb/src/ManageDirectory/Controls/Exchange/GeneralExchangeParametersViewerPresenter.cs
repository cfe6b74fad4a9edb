/*
 * Displays an object's general Exchange mail settings as read-only rows on a view, as far as a
 * configuration element allows. LoadParameters runs in two passes. First, ConfigVisibility sets
 * row visibility from the configuration flags, the runtime interfaces of the parameters object
 * (mailbox, mail group, mail contact) and its Exchange version. Then FillParameters reads values
 * only for rows that ended up visible. Most fill helpers swallow a COMException whose ErrorCode is
 * 0x8000500D and rethrow any other; on a swallowed error the row keeps its previous value.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Interop.Adsi.Search;
using AdsiHelper = Daldalio.Adaxes.Web.Utils.AdsiHelper;
using AdsiSchemaHelper = Daldalio.Adaxes.Web.Utils.AdsiSchemaHelper;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// View, the view's ConfigurationElement and TargetObject, and NearestService are used here but
	/// not declared in this class; they come through the base presenter.
	/// </summary>
	public class GeneralExchangeParametersViewerPresenter :
		ExchangeParametersViewerPresenter<GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer>
	{
		/// <summary>
		/// String rows get their text through Value. The database and administrative-group rows are
		/// table rows that are only shown or hidden, and their text goes into the matching labels.
		/// </summary>
		public interface _IGeneralExchangeParametersViewer : IExchangeParametersViewer
		{
			IExchangeStringPropertyRow AliasRow { get; }
			IExchangeStringPropertyRow SimpleDisplayNameRow { get; }
			IExchangeStringPropertyRow ExpansionServerRow { get; }
			IExchangeStringPropertyRow UseMapiRichTextFormatRow { get; }
			IExchangeStringPropertyRow HideFromAddressListRow { get; }
			IExchangeStringPropertyRow SendOofMessageToOriginatorRow { get; }
			IExchangeStringPropertyRow DeliveryReportsRow { get; }
			ITableRow MailboxDatabaseRow { get; }
			ITableRow ArchiveDatabaseRow { get; }
			ITableRow AdministrativeGroupRow { get; }

			ILabel MailboxDatabaseLabel { get; }
			ILabel AdministrativeGroupLabel { get; }
			ILabel ArchiveDatabaseLabel { get; }
			IPanel CustomAttributesPanel { get; }
			/// <summary>
			/// Only FillMailboxDatabaseLabel sets this, and only to true, for Exchange Online; this
			/// presenter never resets it to false.
			/// </summary>
			bool HasOnlineMailbox { get; set; }

			/// <summary>
			/// addSeparator is true for every custom attribute except the one at MaxIndex, so no
			/// separator follows the last entry.
			/// </summary>
			void AddCustomAttribute(string attributeName, string attributeValue, bool addSeparator);
		}

		public GeneralExchangeParametersViewerPresenter(_IGeneralExchangeParametersViewer view) : base(view)
		{
		}

		/// <summary>
		/// Throws ArgumentNullException for null. Otherwise it uses the General section of the
		/// view's configuration element to choose rows, then fills them.
		/// </summary>
		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			ExchangePropertyGeneralSettingsElement generalSettingsElement = View.ConfigurationElement.General;
			// Must run before FillParameters, which decides what to read only from the Visible
			// flags set here. Rows this method does not touch keep whatever visibility the view
			// already had.
			ConfigVisibility(parameters, generalSettingsElement);
			FillParameters(parameters);
		}

		private void ConfigVisibility(IAdmExchangeMailParameters parameters,
			ExchangePropertyGeneralSettingsElement generalSettingsElement)
		{
			View.AliasRow.Visible = generalSettingsElement.AliasEnabled;
			View.HideFromAddressListRow.Visible = generalSettingsElement.HideFromExAddressListEnabled;
			View.CustomAttributesPanel.Visible = generalSettingsElement.CustomAttributesEnabled;

			// For mailboxes, the administrative group row appears only on Exchange 5.5, and the
			// archive row is considered only on 2010 or 2013.
			IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters != null)
			{
				View.SimpleDisplayNameRow.Visible = generalSettingsElement.SimpleDisplayNameEnabled;
				View.MailboxDatabaseRow.Visible = generalSettingsElement.MailboxDatabaseEnabled;
				View.AdministrativeGroupRow.Visible = generalSettingsElement.AdministrativeGroupEnabled &&
				                                      parameters.ExchangeVersion ==
				                                      ADM_EXCHANGE_VERSION.ADM_EXCHANGE_5_5;


				if (parameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
				    parameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
				{
					IAdmExchangeMailboxFeatureCollection mailboxFeatures = mailboxParameters.MailboxFeatures;

					IAdmExchangeMailboxFeature archiveFeature =
						mailboxFeatures.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE);

					// Both conditions are needed: the archive feature must be enabled on the
					// mailbox and the ArchiveDatabase configuration flag must be set.
					View.ArchiveDatabaseRow.Visible = archiveFeature.Enabled && generalSettingsElement.ArchiveDatabase;
				}
			}

			// These checks are separate ifs, not an else chain. A parameters object that
			// implements several of the interfaces gets the rows of each.
			if (parameters is IAdmExchangeMailGroupParameters)
			{
				View.SimpleDisplayNameRow.Visible = generalSettingsElement.SimpleDisplayNameEnabled;
				View.ExpansionServerRow.Visible = generalSettingsElement.ExpansionServerEnabled;
				View.SendOofMessageToOriginatorRow.Visible = generalSettingsElement.SendOofMsgToOriginatorEnabled;
				View.DeliveryReportsRow.Visible = generalSettingsElement.SendDeliveryReportsEnabled;
			}

			if (parameters is IAdmExchangeMailContactParameters)
			{
				View.UseMapiRichTextFormatRow.Visible = generalSettingsElement.MapiRichTextFormatEnabled;
			}
		}

		private void FillParameters(IAdmExchangeMailParameters parameters)
		{
			// Each fill is guarded by its row's visibility, so properties of hidden rows are never
			// read from the COM object.
			if (View.AliasRow.Visible)
			{
				FillAliasLabel(parameters);
			}

			if (View.SimpleDisplayNameRow.Visible)
			{
				FillSimpleDisplayNameLabel(parameters);
			}

			if (View.HideFromAddressListRow.Visible)
			{
				FillHideFromAddressListLabel(parameters);
			}

			if (View.ExpansionServerRow.Visible)
			{
				FillExpansionServerLabel(parameters);
			}

			if (View.DeliveryReportsRow.Visible)
			{
				FillDeliveryReportsLabel(parameters);
			}

			if (View.SendOofMessageToOriginatorRow.Visible)
			{
				FillSendOofMessageToOriginatorLabel(parameters);
			}

			if (View.MailboxDatabaseRow.Visible)
			{
				FillMailboxDatabaseLabel(parameters);
			}

			if (View.AdministrativeGroupRow.Visible)
			{
				FillAdministrativeGroupLabel(parameters);
			}

			if (View.UseMapiRichTextFormatRow.Visible)
			{
				FillUseMapiRichTextFormatLabel(parameters);
			}

			if (View.CustomAttributesPanel.Visible)
			{
				FillCustomAttributes(parameters);
			}

			// Archive is filled last, and FillArchiveDatabaseLabel may hide its own row again.
			if (View.ArchiveDatabaseRow.Visible)
			{
				FillArchiveDatabaseLabel(parameters);
			}
		}

		private void FillCustomAttributes(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeCustomAttributes customAttributes = parameters.CustomAttributes;

			// The range is inclusive on both ends. With MinIndex 1 and MaxIndex 15, fifteen
			// entries are added and the first fourteen carry separators. If MinIndex exceeds
			// MaxIndex, nothing is added.
			for (int idx = customAttributes.MinIndex; idx <= customAttributes.MaxIndex; idx++)
			{
				string value = customAttributes.GetCustomAttribute(idx);
				string attrName = customAttributes.BuildAttributeName(idx);

				// The label shown is the schema display name of the generated attribute name,
				// resolved for the target object's type against the nearest service schema.
				string displayName = AdsiSchemaHelper.GetPropertyDisplayName(attrName, View.TargetObject.ObjectType,
					AdsiSchemaHelper.GetNearestServiceSchema(View));

				View.AddCustomAttribute(displayName, value, idx < customAttributes.MaxIndex);
			}
		}

		private void FillAliasLabel(IAdmExchangeMailParameters parameters)
		{
			try
			{
				View.AliasRow.Value = parameters.Alias;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// Only this one error code is tolerated: the row is left as it was and loading
				// continues. Any other COM failure aborts LoadParameters.
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillSimpleDisplayNameLabel(IAdmExchangeMailParameters parameters)
		{
			try
			{
				View.SimpleDisplayNameRow.Value = parameters.SimpleDisplayName;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillHideFromAddressListLabel(IAdmExchangeMailParameters parameters)
		{
			try
			{
				View.HideFromAddressListRow.Value = parameters.HiddenFromExchangeAddressList
					? Strings.Yes
					: Strings.No;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillExpansionServerLabel(IAdmExchangeMailParameters parameters)
		{
			// Returns quietly for non-group parameters, leaving the row empty.
			IAdmExchangeMailGroupParameters groupParameters = parameters as IAdmExchangeMailGroupParameters;

			if (groupParameters == null)
			{
				return;
			}

			try
			{
				// A null reference leaves the row unset.
				IAdmObjectReference expansionServer = groupParameters.ExpansionServer;
				if (expansionServer == null)
				{
					return;
				}
				try
				{
					// Fallback order: the object name from the search result's ADS path, then the
					// name taken from the stored DN, then the raw GUID string. If none is present,
					// the row stays empty.
					IAdmSearchResult searchResult = groupParameters.ExpansionServer.SearchResult;

					if (searchResult != null)
					{
						var adsPath = new Adaxes.Adsi.AdsPath(searchResult.AdsPath);
						string name = AdsiHelper.ExtractObjectName(adsPath);
						View.ExpansionServerRow.Value = name;
					}
					else if (!String.IsNullOrEmpty(expansionServer.ObjectDN))
					{
						var dn = new Ldap.DN(expansionServer.ObjectDN);
						string name = AdsiHelper.ExtractObjectName(dn);
						View.ExpansionServerRow.Value = name;
					}
					else if (!String.IsNullOrEmpty(expansionServer.ObjectGuid))
					{
						View.ExpansionServerRow.Value = expansionServer.ObjectGuid;
					}
				}
				catch (Adaxes.Adsi.Exceptions.DirectoryComException)
				{
					// If a DirectoryComException is thrown anywhere in the lookup, the reference's
					// display name is resolved through the nearest service instead, cast to
					// IAdmServiceContext.
					View.ExpansionServerRow.Value = expansionServer.GetDisplayName(
						(Interop.Adsi.PersistentObjects.IAdmServiceContext)NearestService, false);
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// The outer handler covers reading ExpansionServer itself, and also COM errors
				// raised by the fallback display-name call in the inner catch.
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillSendOofMessageToOriginatorLabel(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeMailGroupParameters groupParameters = parameters as IAdmExchangeMailGroupParameters;

			if (groupParameters == null)
			{
				return;
			}

			try
			{
				View.SendOofMessageToOriginatorRow.Value = groupParameters.SendOofMessageToOriginator
					? Strings.Yes
					: Strings.No;
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillDeliveryReportsLabel(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeMailGroupParameters groupParameters = parameters as IAdmExchangeMailGroupParameters;

			if (groupParameters == null)
			{
				return;
			}

			// Both flags give the combined text, and neither gives DoNotSend. Unlike the other
			// group rows, this method has no COMException handler, so any COM error propagates out
			// of LoadParameters.
			if (groupParameters.ReportToManager && groupParameters.ReportToOriginator)
			{
				View.DeliveryReportsRow.Value = Strings.SendToGroupManagerAndMsgOriginator;
			}
			else if (groupParameters.ReportToManager)
			{
				View.DeliveryReportsRow.Value = Strings.SendToGroupManager;
			}
			else if (groupParameters.ReportToOriginator)
			{
				View.DeliveryReportsRow.Value = Strings.SendToMessageOriginator;
			}
			else
			{
				View.DeliveryReportsRow.Value = Strings.DoNotSend;
			}
		}

		private void FillMailboxDatabaseLabel(IAdmExchangeMailParameters parameters)
		{
			// Exchange Online is checked before the mailbox type test, so any online parameters
			// show the Office365 text. No tooltip is set in that case.
			if (parameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
			{
				View.HasOnlineMailbox = true;
				View.MailboxDatabaseLabel.Text = Strings.Office365;

				return;
			}

			IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters == null)
			{
				View.MailboxDatabaseLabel.Text = Strings.NA;
				return;
			}

			// The tooltip keeps the raw database name. Only the text falls back to NA when the
			// name is null or empty, so an NA label has an empty tooltip.
			View.MailboxDatabaseLabel.Text = mailboxParameters.StorageDatabase;
			View.MailboxDatabaseLabel.ToolTip = mailboxParameters.StorageDatabase;

			if (String.IsNullOrEmpty(View.MailboxDatabaseLabel.Text))
			{
				View.MailboxDatabaseLabel.Text = Strings.NA;
			}
		}

		private void FillAdministrativeGroupLabel(IAdmExchangeMailParameters parameters)
		{
			// Same pattern as the mailbox database: the raw value goes to the tooltip and NA
			// replaces an empty text.
			View.AdministrativeGroupLabel.Text = parameters.AdministrativeGroup;
			View.AdministrativeGroupLabel.ToolTip = parameters.AdministrativeGroup;

			if (String.IsNullOrEmpty(View.AdministrativeGroupLabel.Text))
			{
				View.AdministrativeGroupLabel.Text = Strings.NA;
			}
		}

		private void FillUseMapiRichTextFormatLabel(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeMailContactParameters mailContactParameters = parameters as IAdmExchangeMailContactParameters;

			if (mailContactParameters == null)
			{
				return;
			}

			try
			{
				ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM enVal = mailContactParameters.UseMapiRichTextFormat;
				// Only the three listed values produce text. Any other enum value leaves the row
				// unchanged.
				switch (enVal)
				{
					case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM
						.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS:
						View.UseMapiRichTextFormatRow.Value = Strings.Always;
						break;
					case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM
						.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER:
						View.UseMapiRichTextFormatRow.Value = Strings.Never;
						break;
					case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM
						.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS:
						View.UseMapiRichTextFormatRow.Value = Strings.UseDefaultSettings;
						break;
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int) 0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillArchiveDatabaseLabel(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
			if (mailboxParameters != null)
			{
				if (parameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 ||
				    parameters.ExchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
				{
					IAdmExchangeMailboxFeatureCollection mailboxFeatures = mailboxParameters.MailboxFeatures;

					IAdmExchangeMailboxFeature archiveFeature =
						mailboxFeatures.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE);

					// The DatabaseName is available only through the archive-specific interface,
					// so the feature is cast to it and the label is filled only when that cast
					// succeeds and the feature is enabled.
					IAdmExchangeMailboxArchiveFeature archiveFeatureComplex = archiveFeature as IAdmExchangeMailboxArchiveFeature;

					if (archiveFeature.Enabled && archiveFeatureComplex != null)
					{
						View.ArchiveDatabaseLabel.Text = archiveFeatureComplex.DatabaseName;
						View.ArchiveDatabaseLabel.ToolTip = archiveFeatureComplex.DatabaseName;

						return;
					}
				}
			}

			// Reached when the parameters are not a mailbox, the version is neither 2010 nor 2013,
			// the archive feature is disabled, or it lacks the archive interface. In those cases
			// the row is hidden even if ConfigVisibility showed it.
			View.ArchiveDatabaseRow.Visible = false;
		}
	}
}
