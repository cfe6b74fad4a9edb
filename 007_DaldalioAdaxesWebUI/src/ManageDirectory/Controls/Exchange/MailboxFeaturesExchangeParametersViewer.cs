/*
 * Builds a read-only web view of a mailbox's Exchange settings in three titled sections: policies,
 * mailbox features and mail flow. A presenter created in CreatePresenter reaches the inner viewers
 * and panels through the explicit interface properties, hides or shows rows for the Exchange
 * version and configuration, and pushes the loaded parameters into them. Each feature row is a
 * nested subclass that picks its feature from a shared collection and can draw a details cell. The
 * ActiveSync and Outlook Web App for devices rows also read each other's feature from that
 * collection and depend on flags set during configuration. Visibility must be configured before
 * data is displayed, because every loading method skips rows that are hidden.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = System.Web.UI.WebControls.TableRow;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Control that hosts the policy, feature and mail-flow viewers and exposes them to its
    /// presenter. The presenter does all the deciding about what to show; this class only builds
    /// the controls and forwards calls to it.
    /// </summary>
    public class MailboxFeaturesExchangeParametersViewer : ExchangeParametersViewer, MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer
    {
        #region Type MailboxFeaturesViewerTable

        /// <summary>
        /// Represents a table that is used to view parameters of mailbox features.
        /// </summary>
        private class MailboxFeaturesViewerTable : Table
        {
            #region Properties

            /// <summary>
            /// Gets the CSS class of the <see cref="_Table"/>.
            /// </summary>
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                // Every BuildCssClass override in this file rejects a null builder the same way
                // before it appends anything.
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                // The base classes go first, so this table's own class follows whatever classes
                // the base table adds.
                base.BuildCssClass(cssClassBuilder);
                HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
            }

            #endregion

            #region Methods

            /// <summary>
            /// Adds a specified <see cref="MailboxFeaturesViewerRow"/> and a separator row belonging to it to the end
            ///  of the <see cref="_Table"/>.
            /// </summary>
            public void AddRow(MailboxFeaturesViewerRow row, bool addSeparatorRow)
            {
                // The feature row is added before its separator, so every separator sits directly
                // below the row it belongs to.
                this.Rows.Add(row);
                if (addSeparatorRow)
                {
                    // The separator row is laid out as one empty leading cell and then one cell
                    // that spans three columns, which gives it four columns in total.
                    TableRow separatorRow = new TableRow();
                    this.Rows.Add(separatorRow);
                    separatorRow.CssClass = "exPropertyViewer-sepRow";
                    TableCell firstEmptyCell = new TableCell();
                    separatorRow.Cells.Add(firstEmptyCell);
                    firstEmptyCell.CssClass = EmptyCellCssClass;
                    TableCell secondCell = new TableCell();
                    secondCell.ColumnSpan = 3;
                    separatorRow.Cells.Add(secondCell);
                    // The row keeps a reference to its separator, so the feature row itself can
                    // later hide the separator through SeparatorVisible, as the Exchange 2013
                    // branch of ConfigVisibility does.
                    row.SetSeparatorRow(separatorRow);
                }
            }
            #endregion

            #region Constants

            /// <summary>
            /// Represents the default CSS class for the <see cref="_Table"/>.
            /// </summary>
            private const string DefaultCssClass = "featuresViewer-featuresTable";

            /// <summary>
            /// Style for the leading cell of each separator row.
            /// </summary>
            private const string EmptyCellCssClass = "featuresViewer-emptyCell";

            #endregion
        }

        #endregion

        #region Type MailboxFeaturesViewerRow

        /// <summary>
        /// Base class for one feature line in the features table. Subclasses supply the feature
        /// type and display name, and may override DisplayDetails to fill the details cell. Loading
        /// runs in this order: LoadData(collection), then LoadData(feature), then DisplayDetails.
        /// </summary>
        private abstract class MailboxFeaturesViewerRow : ExchangeBooleanPropertyRow, INamingContainer
        {
            #region Control creation

            /// <summary>
            /// Cells are added in this order: the error-message cell first, then the cells created
            /// by the base row, then the details cell last. Subclasses rely on this layout when
            /// they fill FeatureDetailsCell.
            /// </summary>
            protected override void CreateChildControls()
            {
                errorMessageCell = new TableCell();
                Cells.Add(errorMessageCell);
                Panel viewerPanel = new Panel();
                errorMessageCell.Controls.Add(viewerPanel);
                // The message viewer has a fixed ID. Inside this INamingContainer row, that ID is
                // unique for each row even though every row creates one.
                messageViewer = new ExchageMessageViewer();
                messageViewer.ID = "MsgViewer";
                viewerPanel.Controls.Add(messageViewer);
                messageViewer.MessageType = Daldalio.Adaxes.Web.UI.Common.Controls.ExchangeMessageType.Error;
                // The dialog title and the tooltip both use the same formatted text, "failed to
                // load parameters of <feature>". The tooltip adds the click-for-details hint after
                // it.
                messageViewer.DialogTitle = string.Format(global::Resources.ManageDirectoryStrings.FailToLoadFeatureParameters, FeatureDisplayName);
                messageViewer.ToolTip = string.Format("{0} {1}", string.Format(global::Resources.ManageDirectoryStrings.FailToLoadFeatureParameters, FeatureDisplayName), global::Resources.ManageDirectoryStrings.ClickForDetails);
                errorMessageCell.CssClass = ErrorMsgCellCssClass;
                // Name is assigned after the base builds its cells, so the name goes into the name
                // cell that the base has just created.
                base.CreateChildControls();
                this.Name = FeatureDisplayName;
                // The details cell is created last and stays empty unless DisplayDetails adds
                // content to it.
                featureDetailsCell = new TableCell();
                Cells.Add(featureDetailsCell);
                featureDetailsCell.CssClass = FeatureDetailsCellCssClass;
            }

            /// <summary>
            /// Gets the CSS class of the <see cref="PropertyViewerRow"/>.
            /// </summary>
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                // This override adds no class of its own; the null check is its only addition.
                base.BuildCssClass(cssClassBuilder);
            }
            #endregion

            #region Properties

            /// <summary>
            /// Builds the child controls on first access. DisplayDetails overrides can therefore
            /// add content to the details cell without knowing whether CreateChildControls has
            /// already run.
            /// </summary>
            protected TableCell FeatureDetailsCell
            {
                get
                {
                    EnsureChildControls();
                    return featureDetailsCell;
                }
            }

            /// <summary>
            /// Chooses which item is taken from the feature collection. Each concrete row returns
            /// one fixed enum value.
            /// </summary>
            protected abstract ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get;
            }

            /// <summary>
            /// Used as the row name and inside the load-error text. It is read during
            /// CreateChildControls, so it must not depend on any loaded data.
            /// </summary>
            protected abstract string FeatureDisplayName
            {
                get;
            }

            /// <summary>
            /// When false, an enabled feature shows only its on/off value and DisplayDetails is
            /// never called. It defaults to true. ConfigVisibility turns it off for Outlook Web App
            /// on Exchange 2003 and 2007, and the ActiveSync row turns it off for itself when its
            /// policy is shown on the devices row.
            /// </summary>
            public bool DetailsVisible
            {
                get { return detailsVisible; }
                set { detailsVisible = value; }
            }

            /// <summary>
            /// Lets subclasses that override LoadData(feature) put a load error into the same
            /// viewer. The field is set only in CreateChildControls, so callers call
            /// EnsureChildControls before using it.
            /// </summary>
            protected ExchageMessageViewer MessageViewer
            {
                get
                {
                    return messageViewer;
                }
            }
            
            #endregion

            #region Methods

            /// <summary>
            /// A hidden row is skipped entirely, so ConfigVisibility must run before this method.
            /// If the collection has no matching feature, GetItemByType throws and the row hides
            /// itself, so a missing feature never shows up as an error.
            /// </summary>
            public virtual void LoadData(IAdmExchangeMailboxFeatureCollection features)
            {
                if (features == null)
                {
                    throw new ArgumentNullException("features");
                }
                if (!this.Visible)
                {
                    return;
                }
                IAdmExchangeMailboxFeature feature;
                try
                {
                    feature = features.GetItemByType(this.FeatureType);
                }
                catch (Exception)
                {
                    this.Visible = false;
                    return;
                }
                // Only the lookup is guarded. An exception thrown while loading the feature itself
                // passes up to the caller.
                LoadData(feature);
            }

            protected virtual void LoadData(IAdmExchangeMailboxFeature feature)
            {
                if (feature == null)
                {
                    throw new ArgumentNullException("feature");
                }
                // Required because this method writes to messageViewer and base cells directly,
                // without going through the ensuring property getters.
                EnsureChildControls();
                // The base boolean row shows this value, and GetDisabledString supplies the text
                // used when the feature is off.
                Value = feature.Enabled;
                if (feature.Enabled)
                {
                    // For an enabled feature, a parameter load error takes priority over the
                    // details. The name cell gets the warning class added to its existing classes,
                    // and the error text goes to the message viewer. A disabled feature shows
                    // neither the error nor any details.
                    if (!string.IsNullOrEmpty(feature.LoadParametersErrorMessage))
                    {
                        base.PropertyNameCell.CssClass += " " + FeatureNameWarningCellCssClass;
                        messageViewer.Messages = new string[] { feature.LoadParametersErrorMessage };
                    }
                    else if (detailsVisible)
                    {
                        DisplayDetails(feature);
                    }
                }
            }

            /// <summary>
            /// The default draws nothing, so rows such as MAPI, OMA, UIS and UDN show only the
            /// on/off value.
            /// </summary>
            protected virtual void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
            }

            protected override string GetDisabledString()
            {
                return ManageDirectoryStrings.Disabled;
            }

            #endregion
            #region Constants

            /// <summary>
            /// The CSS class names below are used by the subclasses and by CreateChildControls to
            /// style the error cell, the warning name cell, the detail labels and the details cell.
            /// </summary>
            private const string ErrorMsgCellCssClass = "mailboxFeaturesViewerRow-errorMsgCell";
            protected const string FeatureNameWarningCellCssClass = "mailboxFeaturesViewerRow-featureNameWarningCell";
            protected const string FeatureDetailsLabelCssClass = "mailboxFeaturesViewerRow-detailsLabel";

            private const string FeatureDetailsCellCssClass = "mailboxFeaturesViewerRow-featureDetailsCell";

            #endregion
            /// <summary>
            /// Defaults to true, so details are drawn unless configuration or the ActiveSync logic
            /// turns them off.
            /// </summary>
            private bool detailsVisible = true;
            private TableCell errorMessageCell;
            private ExchageMessageViewer messageViewer;
            private TableCell featureDetailsCell;
        }

        #endregion

        #region protocol feature row

        /// <summary>
        /// Shared base for the IMAP and POP3 rows. The details cell shows either "use protocol
        /// default" or the MIME retrieval format.
        /// </summary>
        private abstract class ProtocolFeatureViewerRow : MailboxFeaturesViewerRow
        {
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                // If the feature object does not support the protocol interface, the whole row is
                // hidden rather than shown without details.
                IAdmExchangeMailboxProtocolFeature protocolFeature = feature as IAdmExchangeMailboxProtocolFeature;
                if (protocolFeature == null)
                {
                    this.Visible = false;
                    return;
                }
                Label featureLabel = new Label();
                this.FeatureDetailsCell.Controls.Add(featureLabel);
                featureLabel.CssClass = FeatureDetailsLabelCssClass;
                // The label width comes from a resource string, so each culture can set its own
                // width.
                featureLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.MailboxFeatureDetailsLabelWidth);
                // When the protocol default is in use, the stored MIME format is not shown at all.
                if (protocolFeature.UseProtocolDefault)
                {
                    featureLabel.Text = global::Resources.ManageDirectoryStrings.UseProtocolDefault;
                    return;
                }
                // Each format value maps to "Format: <name>", for example "Format: HTML". Any
                // value outside these seven cases leaves the label without text.
                switch (protocolFeature.MessagesRetrievalMimeFormat)
                {
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.Text);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.Html);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.HtmlAndAlternativeText);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.EnrichedText);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.EnrichedTextAndAlternativeText);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.BestBodyFormat);
                        break;
                    case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF:
                        featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.FormatTitle, ManageDirectoryStrings.TNEF);
                        break;
                }
            }
        }

        #endregion

        #region Type MapiFeatureRow

        /// <summary>
        /// Represents a row that is used to view parameters of a Mapi feature.
        /// </summary>
        private class MapiFeatureViewerRow : MailboxFeaturesViewerRow
        {
            /// <summary>
            /// MAPI has no override of DisplayDetails, so this row shows only whether the feature
            /// is enabled.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.MAPI; }
            }
        }

        #endregion

        #region Type UdnFeatureRow

        /// <summary>
        /// Represent a row that is used to view parameters of the UpToDateNotificationsAllowed feature.
        /// </summary>
        private class UdnFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key looked up in the mailbox feature collection for this row.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.UpToDateNotifications; }
            }

            #endregion
        }

        #endregion

        #region Type UisFeatureRow

        /// <summary>
        /// Represent a row that is used to view parameters of the UserInitiatedSynchronization feature.
        /// </summary>
        private class UisFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key looked up in the mailbox feature collection for this row.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.UserInitiatedSynchronization; }
            }

            #endregion
        }

        #endregion

        #region Type OmaFeatureRow

        /// <summary>
        /// Represent a row that is used to view parameters of the OutlookMobileAccess feature.
        /// </summary>
        private class OmaFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key looked up in the mailbox feature collection for this row.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.OutlookMobileAccess; }
            }

            #endregion
        }
        #endregion

        #region Type ImapFeatureRow

        /// <summary>
        /// IMAP row; the protocol details come from ProtocolFeatureViewerRow.
        /// </summary>
        private class ImapFeatureViewerRow : ProtocolFeatureViewerRow
        {
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.IMAP; }
            }

        }

        #endregion

        #region Type Pop3FeatureRow

        /// <summary>
        /// POP3 row; the protocol details come from ProtocolFeatureViewerRow.
        /// </summary>
        private class Pop3FeatureViewerRow : ProtocolFeatureViewerRow
        {
            
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.POP3; }
            }
            
        }

        #endregion

        #region Type ArchivingFeatureRow

        /// <summary>
        /// Represents a row that is used to view parameters of the Archiving feature.
        /// </summary>
        private class ArchivingFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for the archive, whose details show used size and quota.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.Archiving; }
            }

            #endregion

            /// <summary>
            /// Shows the used archive size, and adds a percentage when a positive quota is known.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxArchiveFeature archFeature = feature as IAdmExchangeMailboxArchiveFeature;
                if (archFeature == null)
                {
                    this.Visible = false;
                    return;
                }
                Label sizeLabel = new Label();
                this.FeatureDetailsCell.Controls.Add(sizeLabel);
                sizeLabel.CssClass = FeatureDetailsLabelCssClass;
                sizeLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.MailboxFeatureDetailsLabelWidth);
                // Size and quota can each be null. A null size becomes an AdmByteQuantifiedSize
                // built with no argument, which is still formatted as the used amount.
                IAdmByteQuantifiedSize size = archFeature.Size;
                IAdmByteQuantifiedSize quota = archFeature.ArchiveQuota;
                AdmByteQuantifiedSize sizeQuantified;
                if (size != null)
                {
                    sizeQuantified = new AdmByteQuantifiedSize(size);
                }
                else
                {
                    sizeQuantified = new AdmByteQuantifiedSize();
                }
                bool percentageWritten = false;
                // The percentage is written only when a quota exists and its total is above zero.
                // In every other case the plain "size used" text is used instead.
                if (quota != null)
                {
                    AdmByteQuantifiedSize totalSize = new AdmByteQuantifiedSize(quota);
                    if (totalSize.TotalSize > 0)
                    {
                        percentageWritten = true;
                        // The quota is first divided into hundredths, and the used size is then
                        // divided by one hundredth. For example, a used size of 250 MB and a quota
                        // of 1000 MB give a hundredth of 10 MB, so 250 / 10 = 25 percent. The
                        // result is cast to int for the text.
                        int relativeSize = (int)(sizeQuantified.TotalSize / (totalSize.TotalSize / 100));
                        // The format string gets three values: the used size, the percentage and
                        // the quota as returned by the feature.
                        sizeLabel.Text = string.Format(ManageDirectoryStrings.SizeUsedOf, sizeQuantified, relativeSize, quota);
                    }
                }
                if (!percentageWritten)
                {
                    sizeLabel.Text = string.Format(ManageDirectoryStrings.SizeUsed, sizeQuantified);
                }
            }
        }

        #endregion

        #region Type LitigationHoldFeatureRow

        /// <summary>
        /// Represents a row that is used to view parameters of the LitigationHold feature.
        /// </summary>
        private class LitigationHoldFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for litigation hold, whose details can show duration, note and URL.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.LitigationHold; }
            }

            #endregion

            /// <summary>
            /// Builds a small table inside the details cell. It may hold a duration row, a note row
            /// and a URL row, and each row is added only when its data or flag allows it.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxLitigationHoldFeature2 holdFeature = feature as IAdmExchangeMailboxLitigationHoldFeature2;
                if (holdFeature == null)
                {
                    this.Visible = false;
                    return;
                }

                string comment = holdFeature.Comment;
                string url = holdFeature.Url;

                // The table is added even when none of its rows appear, so an enabled hold with no
                // duration, comment or URL shows an empty table.
                ExchangePropertiesTable table = new ExchangePropertiesTable();
                this.FeatureDetailsCell.Controls.Add(table);
                table.CssClass = "inline-block featuresViewer-featureDetailsTable";

                // This flag comes from MailboxFeaturesViewer.ConfigVisibility. It is true only for
                // Exchange versions above 2010 on a service version that supports hold duration.
                if (this.durationDaysVisible)
                {
                    var durationPropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.Duration);
                    string duration;
                    // A duration of zero or less is shown as "infinite".
                    if (holdFeature.DurationDays <= 0)
                    {
                        duration = ManageDirectoryStrings.Infinite;
                    }
                    else
                    {
                        string dayTemplate = Strings.DayTemplate;
                        string daysTemplate = Strings.DaysTemplate;
                        // A duration of exactly 1 uses the singular day template, and any other
                        // positive value uses the plural one. For example, 30 is formatted into
                        // the plural template with the current culture.
                        string durationTemplate = holdFeature.DurationDays == 1 ? dayTemplate : daysTemplate;
                        duration = string.Format(CultureInfo.CurrentCulture, durationTemplate, holdFeature.DurationDays);
                    }
                    durationPropertyRow.Value = duration;
                    table.AddRow(durationPropertyRow, false);
                }

                if (!string.IsNullOrEmpty(comment))
                {
                    ExchangeStringPropertyRow notePropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.NoteTitle);
                    // A long note is shortened to maxNoteLength, which is 125 characters, with
                    // "..." added. A 200-character comment therefore shows as its first 125
                    // characters plus three dots.
                    notePropertyRow.Value = GetTrimmedString(comment, maxNoteLength);
                    table.AddRow(notePropertyRow, false);
                }
                if (!string.IsNullOrEmpty(url))
                {
                    ExchangePropertyRow urlPropertyRow = new ExchangePropertyRow(ManageDirectoryStrings.UrlTitle);
                    table.AddRow(urlPropertyRow, false);
                    HyperLink link = new HyperLink();
                    Uri parsedUrl;
                    // The link is only made clickable when the URL parses as absolute http or
                    // https. Other values, such as relative text or other schemes, show as text
                    // with no navigation target.
                    if (Uri.TryCreate(url, UriKind.Absolute, out parsedUrl)
                        && (parsedUrl.Scheme == Uri.UriSchemeHttp || parsedUrl.Scheme == Uri.UriSchemeHttps))
                    {
                        link.NavigateUrl = url;
                    }
                    // The URL is HTML-encoded before it becomes the link text, so markup inside
                    // the stored value is shown as literal text.
                    link.Text = HttpUtility.HtmlEncode(url);
                    link.CssClass = "link";
                    urlPropertyRow.PropertyValueCell.Controls.Add(link);
                }
            }

            /// <summary>
            /// Write-only switch, set during ConfigVisibility and read in the next DisplayDetails
            /// call.
            /// </summary>
            public bool DurationDaysVisible
            {
                set
                {
                    this.durationDaysVisible = value;
                }
            }

            /// <summary>
            /// Returns the source unchanged when it fits. Otherwise it returns the first maxLength
            /// characters followed by "...". The caller passes only non-empty strings, so source is
            /// never null here.
            /// </summary>
            private string GetTrimmedString(string source, int maxLength)
            {
                StringBuilder result = new StringBuilder();
                if (source.Length > maxLength)
                {
                    result.Append(source.Substring(0, maxLength));
                    result.Append("...");
                }
                else
                {
                    result.Append(source);
                }
                return result.ToString();
            }

            /// <summary>
            /// Off by default, so the duration row stays hidden until configuration turns it on.
            /// </summary>
            private bool durationDaysVisible = false;
        }

        #endregion

        #region Type RetentionHoldFeatureRow

        /// <summary>
        /// Represents a row that is used to view parameters of the RetentionHold feature.
        /// </summary>
        private class RetentionHoldFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for retention hold, whose details show start and end dates.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.RetentionHold; }
            }

            #endregion

            /// <summary>
            /// Chooses one of four layouts: no dates, end date only, start date only, or a from/to
            /// pair.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxRetentionHoldFeature holdFeature = feature as IAdmExchangeMailboxRetentionHoldFeature;
                if (holdFeature == null)
                {
                    this.Visible = false;
                    return;
                }
                // Each date arrives as an object. A null date stays at default(DateTime), which
                // equals DateTime.MinValue, so an absent date and a MinValue date are treated the
                // same way below.
                object startDate = holdFeature.StartDate;
                object endDate = holdFeature.EndDate;
                DateTime startDateTime = default(DateTime);
                DateTime endDateTime = default(DateTime);
                if (startDate != null)
                {
                    startDateTime = (DateTime)startDate;
                }
                if (endDate != null)
                {
                    endDateTime = (DateTime)endDate;
                }
                string startDateString = null;
                string endDateString = null;
                if (startDateTime != DateTime.MinValue)
                {
                    // Dates use the site's date format in the current culture. Unset dates keep a
                    // null string, and the later branches test for that.
                    startDateString = startDateTime.ToString(HtmlUtils.GetDateFormat(), CultureInfo.CurrentCulture);
                }
                if (endDateTime != DateTime.MinValue)
                {
                    endDateString = endDateTime.ToString(HtmlUtils.GetDateFormat(), CultureInfo.CurrentCulture);
                }
                // When neither date is set, a single "no date limit" label replaces the table.
                if (string.IsNullOrEmpty(startDateString) && string.IsNullOrEmpty(endDateString))
                {
                    Label noDatesLabel = new Label();
                    noDatesLabel.CssClass = FeatureDetailsLabelCssClass;
                    noDatesLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.MailboxFeatureDetailsLabelWidth);
                    this.FeatureDetailsCell.Controls.Add(noDatesLabel);
                    noDatesLabel.Text = ManageDirectoryStrings.NoDateLimit;
                    return;
                }
                ExchangePropertiesTable table = new ExchangePropertiesTable();
                this.FeatureDetailsCell.Controls.Add(table);
                table.CssClass = "featuresViewer-featureDetailsTable inline-block";
                // Only an end date: one row labelled as the end date.
                if (string.IsNullOrEmpty(startDateString) && !string.IsNullOrEmpty(endDateString))
                {
                    ExchangeStringPropertyRow endDatePropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.EndDateTitle);
                    endDatePropertyRow.Value = endDateString;
                    table.AddRow(endDatePropertyRow, false);
                    return;
                }
                // Only a start date: one row labelled as the start date.
                if (!string.IsNullOrEmpty(startDateString) && string.IsNullOrEmpty(endDateString))
                {
                    ExchangeStringPropertyRow startDatePropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.StartDateTitle);
                    startDatePropertyRow.Value = startDateString;
                    table.AddRow(startDatePropertyRow, false);
                    return;
                }
                // Both dates: the rows use the from/to titles instead of the start/end titles, so
                // the pair reads as a range.
                if (!string.IsNullOrEmpty(startDateString) && !string.IsNullOrEmpty(endDateString))
                {
                    ExchangeStringPropertyRow startDatePropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.FromDateTitle);
                    startDatePropertyRow.Value = startDateString;
                    table.AddRow(startDatePropertyRow, false);
                    ExchangeStringPropertyRow endDatePropertyRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.ToDateTitle);
                    endDatePropertyRow.Value = endDateString;
                    table.AddRow(endDatePropertyRow, false);
                    return;
                }
            }
        }

        #endregion

        #region Type UnifiedMessagingFeatureViewerRow

        /// <summary>
        /// Represents a row that is used to view parameters of the UnifiedMessaging feature.
        /// </summary>
        private class UnifiedMessagingFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for unified messaging, whose details show dial plan, lockout, address
            /// and policy.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.UnifiedMessaging; }
            }

            #endregion

            /// <summary>
            /// Always shows the dial plan and policy rows. The lockout row appears only when the
            /// PIN is locked out, and at most one address row appears.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxUnifiedMessagingFeature umFeature = feature as IAdmExchangeMailboxUnifiedMessagingFeature;
                if (umFeature == null)
                {
                    this.Visible = false;
                    return;
                }

                ExchangePropertiesTable table = new ExchangePropertiesTable();
                this.FeatureDetailsCell.Controls.Add(table);
                table.CssClass = "featuresViewer-featureDetailsTable inline-block";

                // Row titles get a trailing colon added here, unlike the litigation and retention
                // rows, which use their title strings as they are.
                ExchangePropertyRow dpRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.DialPlan));
                Label dpLabel = new Label();
                dpRow.PropertyValueCell.Controls.Add(dpLabel);
                dpLabel.Text = umFeature.DialPlan;
                table.AddRow(dpRow, false);
                // Every value label in this table gets the same resource-driven width, so the
                // values line up with each other.
                dpLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.UMDetailsValueWidth);

                ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockedOut = umFeature.LockedOut;
                // Only the locked-out status adds a row. Any other lockout value adds nothing, and
                // the locked-out value cell is styled as a warning.
                if (lockedOut == ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_LOCKEDOUT)
                {
                    ExchangePropertyRow lockedRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.PinStatusTitle));
                    Label lockedLabel = new Label();
                    lockedRow.PropertyValueCell.Controls.Add(lockedLabel);
                    lockedLabel.Text = ManageDirectoryStrings.LockedOut;
                    lockedRow.PropertyValueCell.CssClass = "warningPanel";
                    table.AddRow(lockedRow, false);
                    lockedLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.UMDetailsValueWidth);
                }

                // The first non-empty value in this order wins: extension number, then SIP
                // identifier, then E.164 address. For example, with no extension and a SIP
                // identifier set, only the SIP row is shown. If all three are empty, no address
                // row is added and the prepared label is not used.
                ExchangePropertyRow addressRow = null;
                Label addressLabel = new Label();
                if (!string.IsNullOrEmpty(umFeature.ExtensionNumber))
                {
                    addressRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.ExtNumberTitle));
                    addressLabel.Text = umFeature.ExtensionNumber;
                }
                else
                {
                    if (!string.IsNullOrEmpty(umFeature.SipResourceIdentifier))
                    {
                        addressRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.SipAddressTitle));
                        addressLabel.Text = umFeature.SipResourceIdentifier;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(umFeature.E164Address))
                        {
                            addressRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.E164NumberTitle));
                            addressLabel.Text = umFeature.E164Address;
                        }
                    }
                }
                if (addressRow != null)
                {
                    addressRow.PropertyValueCell.Controls.Add(addressLabel);
                    table.AddRow(addressRow, false);
                    addressLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.UMDetailsValueWidth);
                }


                // The policy row is always added. Its text stays empty when the feature has no
                // policy reference.
                string policyName = string.Empty;
                DirectoryObjectReference policyReference;
                if (umFeature.Policy != null)
                {
                    policyReference = new DirectoryObjectReference(umFeature.Policy);
                    policyName = policyReference.Name;
                }
                ExchangePropertyRow policyRow = new ExchangePropertyRow(string.Format("{0}:", ManageDirectoryStrings.Policy));
                Label policyLabel = new Label();
                policyRow.PropertyValueCell.Controls.Add(policyLabel);
                policyLabel.Text = policyName;
                table.AddRow(policyRow, false);
                policyLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.UMDetailsValueWidth);
            }
        }

        #endregion

        #region Type ActiveSyncFeatureViewerRow

        /// <summary>
        /// Represents a row that is used to view parameters of the Exchange ActiveSync feature.
        /// </summary>
        private class ActiveSyncFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for ActiveSync. This row works together with the Outlook Web App for
            /// devices row that follows it.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.ExchangeActiveSync; }
            }

            /// <summary>
            /// Set from ConfigVisibility on Exchange 2013 to match the visibility of the devices
            /// row. It stays false for the other versions.
            /// </summary>
            public bool OutlookWebAppForDevicesVisible
            {
                set
                {
                    this.outlookWebAppForDevicesVisible = value;
                }
            }

            #endregion

            /// <summary>
            /// Reads two features. First the devices feature: if it is enabled and its row is
            /// visible, this row stops drawing its own details, because the devices row shows the
            /// ActiveSync policy instead. Then it loads its own feature.
            /// </summary>
            public override void LoadData(IAdmExchangeMailboxFeatureCollection features)
            {
                if(features == null)
                {
                    throw new ArgumentNullException("features");
                }
                if (!Visible)
                {
                    return;
                }
                // Failures while looking up or reading the devices feature are ignored, so this
                // row still loads when that feature is missing.
                try
                {
                    IAdmExchangeMailboxFeature devicesFeature = features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES);
                    if (devicesFeature.Enabled)
                    {
                        if (outlookWebAppForDevicesVisible)
                        {
                        DetailsVisible = false;
                    }
                }

                }
                catch (Exception)
                {
                }
                try
                {
                    IAdmExchangeMailboxFeature feature = features.GetItemByType(this.FeatureType);
                    // Details are moved down only when this row still draws them and the devices
                    // row is shown. That happens when the devices feature is disabled or could not
                    // be read.
                    if (this.DetailsVisible && this.outlookWebAppForDevicesVisible)
                    {
                        this.shiftDetails = true;
                    }
                    // This call is inside the try, so any failure in the lookup or in loading the
                    // feature hides this row.
                    LoadData(feature);
                }
                catch (Exception)
                {
                    this.Visible = false;
                }
            }

            /// <summary>
            /// Shows "Policy: &lt;name&gt;" only when the feature has a policy reference. Otherwise
            /// the details cell stays empty.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxActiveSyncFeature activeSyncFeature = feature as IAdmExchangeMailboxActiveSyncFeature;
                if (activeSyncFeature == null)
                {
                    this.Visible = false;
                    return;
                }
                IAdmObjectReference policyReference = activeSyncFeature.Policy;
                if (policyReference != null)
                {
                    Label featureLabel = new Label();
                    // When shifted, the details cell spans two rows, so the ActiveSync policy
                    // reaches down alongside the devices row.
                    if (this.shiftDetails)
                    {
                        FeatureDetailsCell.RowSpan = 2;
                    }
                    this.FeatureDetailsCell.Controls.Add(featureLabel);
                    featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.Policy, new DirectoryObjectReference(policyReference).Name);
                    featureLabel.CssClass = FeatureDetailsLabelCssClass;
                    featureLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.MailboxFeatureDetailsLabelWidth);
                }
            }

            /// <summary>
            /// The shifted-down class is added only after LoadData has set shiftDetails, so this
            /// relies on the CSS class being built after data loading.
            /// </summary>
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                base.BuildCssClass(cssClassBuilder);
                if (this.shiftDetails)
                {
                    HtmlUtils.AddCssClass(cssClassBuilder, shiftedDetailsCellCssClass);
                }
            }

            /// <summary>
            /// Separate from the shifted-up class used by the devices row, so the two rows can be
            /// styled in opposite directions.
            /// </summary>
            private const string shiftedDetailsCellCssClass = "mailboxFeaturesViewerRow-detailsShiftedDown";
            private bool outlookWebAppForDevicesVisible = false;
            private bool shiftDetails = false;
        }
        #endregion

        #region Type OutlookWebAppForDevicesRow

        /// <summary>
        /// Inherits from the ActiveSync row to reuse its policy display. It shows the devices
        /// feature's on/off value, and the ActiveSync policy as its details.
        /// </summary>
        private class OutlookWebAppForDevicesRow : ActiveSyncFeatureViewerRow
        {
            #region Properties

            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get
                {
                    return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES;
                }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.ExchangeOutlookWebAppForDevices; }
            }
            #endregion

            /// <summary>
            /// Order matters: the devices feature must load first, because that call sets the
            /// enabled field which the second call, for the ActiveSync feature, checks.
            /// </summary>
            public override void LoadData(IAdmExchangeMailboxFeatureCollection features)
            {
                if (features == null)
                {
                    throw new ArgumentNullException("features");
                }
                if (!this.Visible)
                {
                    return;
                }
                // If the devices feature is missing or fails to load, this row is hidden. The
                // ActiveSync step below still runs, but it cannot show details because enabled
                // stays false.
                try
                {
                    IAdmExchangeMailboxFeature feature = features.GetItemByType(FeatureType);
                    LoadData(feature);
                }
                catch (Exception)
                {
                    this.Visible = false;
                }
                // Failures for the ActiveSync feature are ignored and leave this row without
                // details.
                try
                {
                    IAdmExchangeMailboxFeature activeSyncFeature = features.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC);
                    LoadData(activeSyncFeature);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Acts differently by feature type. The devices feature sets the on/off value, the
            /// enabled flag and any load error. The ActiveSync feature may draw details. Any other
            /// type is ignored.
            /// </summary>
            protected override void LoadData(IAdmExchangeMailboxFeature feature)
            {
                if (feature == null)
                {
                    throw new ArgumentNullException("feature");
                }
                EnsureChildControls();
                ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureType = feature.FeatureType;
                switch (featureType)
                {
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWAFORDEVICES:
                        enabled = feature.Enabled;
                        Value = feature.Enabled;
                        // A load error for the devices feature is shown the same way as in the
                        // base row: a warning class on the name cell and the message in the
                        // viewer.
                        if (feature.Enabled && !string.IsNullOrEmpty(feature.LoadParametersErrorMessage))
                        {
                            base.PropertyNameCell.CssClass += " " + FeatureNameWarningCellCssClass;
                            MessageViewer.Messages = new string[] { feature.LoadParametersErrorMessage };
                            return;
                        }
                        return;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                        break;
                    default:
                        return;
                }
                // ActiveSync details appear only when the devices feature is enabled, the
                // ActiveSync feature loaded without error, and details are allowed. DisplayDetails
                // then runs the ActiveSync policy display.
                if (enabled && string.IsNullOrEmpty(feature.LoadParametersErrorMessage) && DetailsVisible)
                {
                    DisplayDetails(feature);
                }
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                // The base call runs the ActiveSync version, which checks its own shiftDetails
                // field. That field is set only by ActiveSync's LoadData, which this class
                // replaces.
                base.BuildCssClass(cssClassBuilder);
                if (this.shiftDetails)
                {
                    HtmlUtils.AddCssClass(cssClassBuilder, shiftedDetailsCellCssClass);
                }
            }

            /// <summary>
            /// Set by ConfigVisibility when both the ActiveSync and devices rows are visible on
            /// Exchange 2013.
            /// </summary>
            public bool ShiftDetails
            {
                set
                {
                    this.shiftDetails = value;
                }
            }

            private const string shiftedDetailsCellCssClass = "mailboxFeaturesViewerRow-detailsShiftedUp";

            /// <summary>
            /// Holds the devices feature's enabled state from the first LoadData call so the second
            /// call can use it.
            /// </summary>
            private bool enabled = false;
            private bool shiftDetails = false;
        }
        #endregion

        #region Type OwaFeatureRow

        /// <summary>
        /// Represents a row that is used to view parameters of the Outlook Web App feature.
        /// </summary>
        private class OwaFeatureViewerRow : MailboxFeaturesViewerRow
        {
            #region Properties

            /// <summary>
            /// Feature key for Outlook Web App. Its details, the policy name, are shown only when
            /// DetailsVisible is left true.
            /// </summary>
            protected override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
            {
                get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA; }
            }

            protected override string FeatureDisplayName
            {
                get { return ManageDirectoryStrings.OutlookWebApp; }
            }

            #endregion

            /// <summary>
            /// Same policy display as the ActiveSync row, without the row-span shift.
            /// </summary>
            protected override void DisplayDetails(IAdmExchangeMailboxFeature feature)
            {
                IAdmExchangeMailboxOwaFeature owaFeature = feature as IAdmExchangeMailboxOwaFeature;
                if (owaFeature == null)
                {
                    this.Visible = false;
                    return;
                }
                IAdmObjectReference policyReference = owaFeature.Policy;
                if (policyReference != null)
                {
                    Label featureLabel = new Label();
                    this.FeatureDetailsCell.Controls.Add(featureLabel);
                    featureLabel.Text = string.Format("{0}: {1}", ManageDirectoryStrings.Policy, new DirectoryObjectReference(policyReference).Name);
                    featureLabel.CssClass = FeatureDetailsLabelCssClass;
                    featureLabel.Style.Add(HtmlTextWriterStyle.Width, ManageDirectoryStrings.MailboxFeatureDetailsLabelWidth);
                }
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Represents the default CSS class for the <see cref=" MailboxFeaturesExchangeParametersViewer"/>.
        /// </summary>
        private const string DefaultCssClass = "mailboxFeaturesViewer";

        /// <summary>
        /// Wraps the three mail-flow sections in one styled container.
        /// </summary>
        private const string MailFlowCssClass = "mailboxFeaturesViewer-mailFlowViewerPanel";
        #endregion

        #region Control creation
        /// <summary>
        /// Builds the three sections in display order: policies, features, mail flow. The mail-flow
        /// panel and its three containers start hidden, and the presenter reaches them through the
        /// interface properties to decide what to show.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            policyPanel = new Panel();
            Controls.Add(policyPanel);
            policyPanel.CssClass = PropertySetPanelCssClass;
            // The final argument is passed through to CreateTitlePanel as it is. Each title also
            // gets the extra "coloredTitle" class.
            TitlePanel policiesTitle = CreateTitlePanel(ManageDirectoryStrings.Policies, true);
            policiesTitle.CssClass += " coloredTitle";
            policyPanel.Controls.Add(policiesTitle);
            policyViewer = new PolicyViewer();
            policyPanel.Controls.Add(policyViewer);

            featuresPanel = new Panel();
            Controls.Add(featuresPanel);
            featuresPanel.CssClass = PropertySetPanelCssClass;
            TitlePanel featuresTitle = CreateTitlePanel(ManageDirectoryStrings.Features, true);
            featuresPanel.Controls.Add(featuresTitle);
            featuresTitle.CssClass += " coloredTitle";
            mailboxFeaturesViewer = new MailboxFeaturesViewer();
            featuresPanel.Controls.Add(mailboxFeaturesViewer);

            mailFlowPanel = new Panel();
            Controls.Add(mailFlowPanel);
            mailFlowPanel.CssClass = PropertySetPanelCssClass;
            TitlePanel mailFlowTitle = CreateTitlePanel(ManageDirectoryStrings.MailFlow, true);
            mailFlowPanel.Controls.Add(mailFlowTitle);
            mailFlowTitle.CssClass += " coloredTitle";
            // The containers are created inside PopulateMailFlowPanel, so they must exist before
            // the visibility lines below run.
            this.PopulateMailFlowPanel(mailFlowPanel);
            mailFlowPanel.Visible = false;

            deliveryOptionsContainer.Visible = false;
            msgSizeRestrictionsContainer.Visible = false;
            msgDeliveryRestrictionsContainer.Visible = false;

            this.AddEditButton();
        }

        /// <summary>
        /// Creates the three mail-flow containers, each with a titled header and its viewer. Their
        /// fixed IDs name them within the control tree.
        /// </summary>
        private void PopulateMailFlowPanel(Panel panel)
        {
            Panel containerPanel = new Panel();
            panel.Controls.Add(containerPanel);
            containerPanel.CssClass = MailFlowCssClass;

            deliveryOptionsContainer = new Panel();
            deliveryOptionsContainer.ID = "DelivOptContainer";
            containerPanel.Controls.Add(deliveryOptionsContainer);
            deliveryOptionsViewer = new DeliveryOptionsViewer();
            deliveryOptionsViewer.ID = "doViewer";
            // The last argument is an icon index passed to IconLink. Each section uses a different
            // one: 4, 5 and 6.
            this.PopulatePropertyContainer(deliveryOptionsContainer, deliveryOptionsViewer, ManageDirectoryStrings.DeliveryOptions, 4);

            msgSizeRestrictionsContainer = new Panel();
            msgSizeRestrictionsContainer.ID = "SizeRestrContainer";
            containerPanel.Controls.Add(msgSizeRestrictionsContainer);
            msgSizeRestrictionsViewer = new MessageSizeRestrictionsViewer();
            msgSizeRestrictionsViewer.ID = "msrViewer";
            this.PopulatePropertyContainer(msgSizeRestrictionsContainer, msgSizeRestrictionsViewer, ManageDirectoryStrings.MessageSizeRestrictions, 5);

            msgDeliveryRestrictionsContainer = new Panel();
            msgDeliveryRestrictionsContainer.ID = "DelivRestrContainer";
            containerPanel.Controls.Add(msgDeliveryRestrictionsContainer);
            deliveryRestrictionsViewer = new DeliveryRestrictionsViewer();
            deliveryRestrictionsViewer.ID = "drViewer";
            this.PopulatePropertyContainer(msgDeliveryRestrictionsContainer, deliveryRestrictionsViewer, ManageDirectoryStrings.MessageDeliveryRestrictions, 6);
        }

        /// <summary>
        /// Adds a header panel holding an icon link with the section title, then adds the viewer
        /// below it inside the same container.
        /// </summary>
        private void PopulatePropertyContainer(Panel container, Panel viewer, string title, int iconIndex)
        {
            Panel titlePanel = new Panel();
            container.Controls.Add(titlePanel);
            IconLink iLink = new IconLink(title, iconIndex, 16, "exProperty-icon");
            titlePanel.Controls.Add(iLink);
            iLink.CssClass = "titlePanel separatorTitle";
            container.Controls.Add(viewer);
        }

        /// <summary>
        /// Gets the CSS class of the <see cref="MailboxFeaturesExchangeParametersViewer"/>.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            base.BuildCssClass(cssClassBuilder);
            // This control's own class is added after the base classes.
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        #endregion
        #region Rendering

        /// <summary>
        /// Runs at render time so that the policy section follows whatever visibility the presenter
        /// gave the policy viewer. When no policy row applies, the titled panel is hidden as well,
        /// not left empty.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            this.policyPanel.Visible = this.policyViewer.Visible;
            base.RenderContents(writer);
        }

        #endregion

        /// <summary>
        /// The presenter receives this control as its view and later uses the explicit interface
        /// members below.
        /// </summary>
        protected override IPresenter CreatePresenter()
        {
            return new MailboxFeaturesExchangeParametersViewerPresenter(this);
        }

        /// <summary>
        /// Passes loading straight to the presenter. The cast assumes Presenter is the instance
        /// returned by CreatePresenter.
        /// </summary>
        protected override void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            ((MailboxFeaturesExchangeParametersViewerPresenter)this.Presenter).LoadParameters(parameters);
        }



        #region Constants

        /// <summary>
        /// Maximum number of characters of a litigation hold note shown before the note is
        /// shortened.
        /// </summary>
        private const int maxNoteLength = 125;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the policy panel. Initializes the control tree if it has not been initialized before.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.PolicyPanel
        {
            get
            {
                EnsureChildControls();
                return this.policyPanel;
            }
        }

        /// <summary>
        /// Gets the <see cref="PolicyViewer"/>. Initializes the control tree if it has not been initialized before.
        /// </summary>
        MailboxFeaturesExchangeParametersViewerPresenter._IPolicyViewer MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.PolicyViewer
        {
            get
            {
                EnsureChildControls();
                return this.policyViewer;
            }
        }
        /// <summary>
        /// Gets the <see cref="FeaturesPanel"/>. Initializes the control tree if it has not been initialized before.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.FeaturesPanel
        {
            get
            {
                EnsureChildControls();
                return this.featuresPanel;
            }
        }

        /// <summary>
        /// Gets the <see cref="MailboxFeaturesViewer"/>. Initializes the control tree if it has not been initialized before.
        /// </summary>
        MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesViewer MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MailboxFeaturesViewer
        {
            get
            {
                EnsureChildControls();
                return this.mailboxFeaturesViewer;
            }
        }

        /// <summary>
        /// Gets the <see cref="MailFlowPanel"/>. Initializes the control tree if it has not been initialized before.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MailFlowPanel
        {
            get
            {
                EnsureChildControls();
                return this.mailFlowPanel;
            }
        }

        /// <summary>
        /// Like the other view properties, this getter builds the control tree first, so the
        /// presenter never gets a null container.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.DeliveryOptionsContainer
        {
            get
            {
                 EnsureChildControls();
                 return this.deliveryOptionsContainer;
            }
        }

        /// <summary>
        /// Gives the presenter the delivery options viewer as its presenter-side interface.
        /// </summary>
        MailboxFeaturesExchangeParametersViewerPresenter._IDeliveryOptionsViewer MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.DeliveryOptionsViewer
        {
            get
            {
                EnsureChildControls();
                return this.deliveryOptionsViewer;
            }
        }

        /// <summary>
        /// Container for the message size restrictions section, hidden until the presenter shows
        /// it.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MessageSizeRestrictionsContainer
        {
            get
            {
                EnsureChildControls();
                return this.msgSizeRestrictionsContainer;
            }
        }

        /// <summary>
        /// Exposed through the shared size-restrictions viewer interface, not a nested type.
        /// </summary>
        IMessageSizeRestrictionsViewer MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MessageSizeRestrictionsViewer
        {
            get
            {
                EnsureChildControls();
                return this.msgSizeRestrictionsViewer;
            }
        }

        /// <summary>
        /// Container for the delivery restrictions section, hidden until the presenter shows it.
        /// </summary>
        IPanel MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MessageDeliveryRestrictionsContainer
        {
            get
            {
                EnsureChildControls();
                return this.msgDeliveryRestrictionsContainer;
            }
        }

        /// <summary>
        /// Exposed through the shared delivery-restrictions viewer interface.
        /// </summary>
        IDeliveryRestrictionsViewer MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer.MessageDeliveryRestrictionsViewer
        {
            get
            {
                EnsureChildControls();
                return this.deliveryRestrictionsViewer;
            }
        }

        #endregion

        #region Type DeliveryOptionsViewer

        /// <summary>
        /// Shows forwarding and recipient-limit settings. Each part is filled only when its row is
        /// visible.
        /// </summary>
        private class DeliveryOptionsViewer : Panel, MailboxFeaturesExchangeParametersViewerPresenter._IDeliveryOptionsViewer
        {
            /// <summary>
            /// Uses the rows built in CreateChildControls without building them itself. Reading or
            /// setting ForwardToVisible or RecipientLimitsVisible first builds them.
            /// </summary>
            public void DisplayParameters(Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeDeliveryOptions deliveryOptions)
            {
                if (this.forwardToRow.Visible)
                {
                    IAdmObjectReference forwardingAddress = deliveryOptions.ForwardingAddress;
                    // With a forwarding address, the link is shown together with a Yes/No row for
                    // delivering to both. Without one, the "<None>" label is shown and the link
                    // and the Yes/No row are hidden.
                    if (forwardingAddress != null)
                    {
                        this.deliverToBothAddressRow.Visible = true;
                        forwardToEmptyLabel.Visible = false;
                        this.forwardToLink.DisplayDirectoryObjectLink(forwardingAddress);
                        this.deliverToBothAddressRow.Value = deliveryOptions.DeliverToMailboxAndForward ? ManageDirectoryStrings.Yes : ManageDirectoryStrings.No;
                    }
                    else
                    {
                        deliverToBothAddressRow.Visible = false;
                        forwardToEmptyLabel.Visible = true;
                        this.forwardToLink.Visible = false;
                    }
                }
                if (recipientLimitsRow.Visible)
                {
                    int recipientLimits = deliveryOptions.RecipientLimits;
                    // Zero or more is shown as a number in the invariant culture, so 0 shows as
                    // "0". Any negative value, such as -1, shows as "Unlimited".
                    if (recipientLimits >= 0)
                    {
                        recipientLimitsRow.Value = recipientLimits.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        recipientLimitsRow.Value = ManageDirectoryStrings.Unlimited;
                    }
                }
            }


            /// <summary>
            /// Builds three separate property tables, for forwarding, deliver-to-both and recipient
            /// limits, followed by a separator panel.
            /// </summary>
            protected override void CreateChildControls()
            {
                base.CreateChildControls();
                ExchangePropertiesTable basicTable = new ExchangePropertiesTable();
                this.Controls.Add(basicTable);
                forwardToRow = new ExchangePropertyRow(ManageDirectoryStrings.ForwardTo);
                basicTable.AddRow(forwardToRow, false);
                forwardToLink = new DirectoryObjectIconLink();
                forwardToRow.PropertyValueCell.Controls.Add(forwardToLink);

                forwardToEmptyLabel = new Label();
                forwardToRow.PropertyValueCell.Controls.Add(forwardToEmptyLabel);
                // The angle brackets are HTML-encoded, so the label shows the literal text
                // "<None>" instead of being read as a tag.
                forwardToEmptyLabel.Text = HttpUtility.HtmlEncode(String.Format("<{0}>", ManageDirectoryStrings.None));
                forwardToEmptyLabel.CssClass = "defaultValueLabel";

                ExchangePropertiesTable addressTable = new ExchangePropertiesTable();
                this.Controls.Add(addressTable);
                this.deliverToBothAddressRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.DeliverMessageToBothForvardingAddressAndMailbox);
                addressTable.AddRow(this.deliverToBothAddressRow, false);

                ExchangePropertiesTable limitsTable = new ExchangePropertiesTable();
                this.Controls.Add(limitsTable);
                recipientLimitsRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.RecipientsLimits);
                limitsTable.AddRow(recipientLimitsRow, false);

                Panel separatorPanel = new Panel();
                separatorPanel.CssClass = "separatorPanel";
                this.Controls.Add(separatorPanel);
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                // Unlike the other viewers, this one adds its own class before the base classes.
                HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
                base.BuildCssClass(cssClassBuilder);
            }


            #region Properties
            /// <summary>
            /// Gets or sets a value indicating whether the ForwardTo property is visible.
            /// </summary>
            public bool ForwardToVisible
            {
                get
                {
                    EnsureChildControls();
                    return forwardToRow.Visible;
                }
                set
                {
                    EnsureChildControls();
                    forwardToRow.Visible = value;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether the RecipientLimits property is visible.
            /// </summary>
            public bool RecipientLimitsVisible
            {
                get
                {
                    EnsureChildControls();
                    return recipientLimitsRow.Visible;
                }
                set
                {
                    EnsureChildControls();
                    recipientLimitsRow.Visible = value;
                }
            }
            #endregion

            #region Constants
            /// <summary>
            /// Represents the default  CSS class for the <see cref="DeliveryOptionsViewer"/>.
            /// </summary>
            private const string DefaultCssClass = "deliveryOptionViewer";
            #endregion

            private ExchangePropertyRow forwardToRow;
            private DirectoryObjectIconLink forwardToLink;
            /// <summary>
            /// Represents a Label control that is shown when no forwarding address is set.
            /// </summary>
            private Label forwardToEmptyLabel;
            private ExchangeStringPropertyRow deliverToBothAddressRow;
            private ExchangeStringPropertyRow recipientLimitsRow;

            #region Events
            /// <summary>
            /// Forwards the interface's events to the control's own events, so the presenter can
            /// subscribe to page life-cycle events through the view interface.
            /// </summary>
            event EventHandler IControl.Init
            {
                add { this.Init += value; }
                remove { this.Init -= value; }
            }

            event EventHandler IControl.Load
            {
                add { this.Load += value; }
                remove { this.Load -= value; }
            }

            event EventHandler IControl.PreRender
            {
                add { this.PreRender += value; }
                remove { this.PreRender -= value; }
            }
            #endregion
        }
        #endregion

        #region Type PolicyViewer
        /// <summary>
        /// Represents a panel that is used to view policies of a mailbox.
        /// </summary>
        private class PolicyViewer : Panel, MailboxFeaturesExchangeParametersViewerPresenter._IPolicyViewer
        {
            #region Control creation

            /// <summary>
            /// Creates child controls for the control.
            /// </summary>
            protected override void CreateChildControls()
            {
                // Builds five policy rows in one table. They all share the same encoded "<no
                // policy>" text, which is shown when a row has no object.
                base.CreateChildControls();
                ExchangePropertiesTable mainTable = new ExchangePropertiesTable();
                this.Controls.Add(mainTable);

                string emptyMessage = HttpUtility.HtmlEncode(string.Format("<{0}>", ManageDirectoryStrings.NoPolicy));
                managedFolderPolicyRow = new ExchangeDirectoryObjectPropertyRow(ManageDirectoryStrings.ManagedFolderPolicy);
                mainTable.AddRow(managedFolderPolicyRow, false);
                managedFolderPolicyRow.EmptyMessage = emptyMessage;

                sharingPolicyRow = new ExchangeDirectoryObjectPropertyRow(ManageDirectoryStrings.SharingPolicy);
                mainTable.AddRow(sharingPolicyRow, false);
                sharingPolicyRow.EmptyMessage = emptyMessage;

                roleAssignmentPolicyRow = new ExchangeDirectoryObjectPropertyRow(ManageDirectoryStrings.RoleAssignmentPolicy);
                mainTable.AddRow(roleAssignmentPolicyRow, false);
                roleAssignmentPolicyRow.EmptyMessage = emptyMessage;

                retentionPolicyRow = new ExchangeDirectoryObjectPropertyRow(ManageDirectoryStrings.RetentionPolicy);
                mainTable.AddRow(retentionPolicyRow, false);
                retentionPolicyRow.EmptyMessage = emptyMessage;

                addressBookPolicyRow = new ExchangeDirectoryObjectPropertyRow(ManageDirectoryStrings.AddressBookPolicy);
                mainTable.AddRow(addressBookPolicyRow, false);
                addressBookPolicyRow.EmptyMessage = emptyMessage;
            }
            /// <summary>
            /// Chooses rows by Exchange version. On 2007 only the managed folder policy can appear;
            /// on 2010 and 2013 the other four policies can appear, each gated by its configuration
            /// flag.
            /// </summary>
            void Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.MailboxFeaturesExchangeParametersViewerPresenter._IPolicyViewer.ConfigVisibility(Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION exchangeVersion, Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertyPoliciesSettingsElement configElement)
            {
                base.EnsureChildControls();
                switch (exchangeVersion)
                {
                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
                        managedFolderPolicyRow.Visible = configElement.ManagedFolderPolicyEnabled;
                        sharingPolicyRow.Visible = false;
                        roleAssignmentPolicyRow.Visible = false;
                        retentionPolicyRow.Visible = false;
                        addressBookPolicyRow.Visible = false;
                        break;

                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
                        sharingPolicyRow.Visible = configElement.SharingPolicyEnabled;
                        roleAssignmentPolicyRow.Visible = configElement.RoleAssignmentPolicyEnabled;
                        retentionPolicyRow.Visible = configElement.RetentionPolicyEnabled;
                        addressBookPolicyRow.Visible = configElement.AddressBookPolicyEnabled;
                        managedFolderPolicyRow.Visible = false;
                        break;

                    default:
                        managedFolderPolicyRow.Visible = false;
                        sharingPolicyRow.Visible = false;
                        roleAssignmentPolicyRow.Visible = false;
                        retentionPolicyRow.Visible = false;
                        addressBookPolicyRow.Visible = false;
                        this.Visible = false;
                        break;
                }
                // The panel's visibility is recomputed from the rows after the switch. In the
                // default branch all rows are hidden, so the panel is hidden as well.
                this.Visible = this.managedFolderPolicyRow.Visible || this.sharingPolicyRow.Visible
                    || this.roleAssignmentPolicyRow.Visible || this.retentionPolicyRow.Visible
                    || this.addressBookPolicyRow.Visible;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Fills only the visible rows, so policy properties that do not apply to this version
            /// are never read.
            /// </summary>
            void Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.MailboxFeaturesExchangeParametersViewerPresenter._IPolicyViewer.DisplayParameters(Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailboxParameters parameters)
            {
                EnsureChildControls();
                if (this.managedFolderPolicyRow.Visible)
                {
                    this.managedFolderPolicyRow.DisplayDirectoryObject(parameters.ManagedFolderMailboxPolicy);
                }
                if (this.sharingPolicyRow.Visible)
                {
                    this.sharingPolicyRow.DisplayDirectoryObject(parameters.SharingPolicy);
                }
                if (this.roleAssignmentPolicyRow.Visible)
                {
                    this.roleAssignmentPolicyRow.DisplayDirectoryObject(parameters.RoleAssignmentPolicy);
                }
                if (this.retentionPolicyRow.Visible)
                {
                    this.retentionPolicyRow.DisplayDirectoryObject(parameters.RetentionPolicy);
                }
                if (this.addressBookPolicyRow.Visible)
                {
                    this.addressBookPolicyRow.DisplayDirectoryObject(parameters.AddressBookPolicy);
                }
            }

            #endregion

            #region CssClass

            /// <summary>
            /// Gets the CSS class of the <see cref="PropertyViewer"/>.
            /// </summary>
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }
                base.BuildCssClass(cssClassBuilder);
                // The viewer's own class follows the base classes.
                HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
            }

            #endregion
            #region Constants

            /// <summary>
            /// Represents the default CSS class for the <see cref="PolicyViewer"/>.
            /// </summary>
            private const string defaultCssClass = "policyViewer";
            #endregion

            /// <summary>
            /// Row for the managed folder mailbox policy; it can be shown only for Exchange 2007.
            /// </summary>
            private ExchangeDirectoryObjectPropertyRow managedFolderPolicyRow;
            private ExchangeDirectoryObjectPropertyRow sharingPolicyRow;
            private ExchangeDirectoryObjectPropertyRow roleAssignmentPolicyRow;
            /// <summary>
            /// Retention policy row, shown for Exchange 2010 and 2013 when configuration allows it.
            /// </summary>
            private ExchangeDirectoryObjectPropertyRow retentionPolicyRow;
            private ExchangeDirectoryObjectPropertyRow addressBookPolicyRow;

            #region Events
            /// <summary>
            /// Same event forwarding as in the other viewers, so the presenter can hook life-cycle
            /// events.
            /// </summary>
            event EventHandler IControl.Init
            {
                add { this.Init += value; }
                remove { this.Init -= value; }
            }

            event EventHandler IControl.Load
            {
                add { this.Load += value; }
                remove { this.Load -= value; }
            }

            event EventHandler IControl.PreRender
            {
                add { this.PreRender += value; }
                remove { this.PreRender -= value; }
            }
            #endregion
        }

        #endregion

        #region Type MailboxFeaturesViewer

        /// <summary>
        /// Represents a panel that is used to view mailbox features.
        /// </summary>
        private class MailboxFeaturesViewer : Panel, MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesViewer
        {
            #region Control creation

            /// <summary>
            /// Creates child controls for the control.
            /// </summary>
            protected override void CreateChildControls()
            {
                // Adds every feature row in a fixed display order, each with its own separator.
                // The ActiveSync row comes directly before the devices row, which its shifted
                // details and its hidden separator rely on.
                base.CreateChildControls();
                featureViewerTable = new MailboxFeaturesViewerTable();
                this.Controls.Add(featureViewerTable);
                unifiedMessagingRow = new UnifiedMessagingFeatureViewerRow();
                featureViewerTable.AddRow(unifiedMessagingRow, true);

                exchangeActiveSyncRow = new ActiveSyncFeatureViewerRow();
                featureViewerTable.AddRow(exchangeActiveSyncRow, true);

                outlookWebAppForDevicesRow = new OutlookWebAppForDevicesRow();
                featureViewerTable.AddRow(outlookWebAppForDevicesRow, true);

                outlookMobileAccessRow = new OmaFeatureViewerRow();
                featureViewerTable.AddRow(outlookMobileAccessRow, true);

                userInitiatedSynchronizationRow = new UisFeatureViewerRow();
                featureViewerTable.AddRow(userInitiatedSynchronizationRow, true);

                upToDateNotificationRow = new UdnFeatureViewerRow();
                featureViewerTable.AddRow(upToDateNotificationRow, true);

                outlookWebAppRow = new OwaFeatureViewerRow();
                featureViewerTable.AddRow(outlookWebAppRow, true);

                imapRow = new ImapFeatureViewerRow();
                featureViewerTable.AddRow(imapRow, true);

                pop3Row = new Pop3FeatureViewerRow();
                featureViewerTable.AddRow(pop3Row, true);

                mapiRow = new MapiFeatureViewerRow();
                featureViewerTable.AddRow(mapiRow, true);

                retentionHoldRow = new RetentionHoldFeatureViewerRow();
                featureViewerTable.AddRow(retentionHoldRow, true);

                litigationHoldRow = new LitigationHoldFeatureViewerRow();
                featureViewerTable.AddRow(litigationHoldRow, true);

                archivingRow = new ArchivingFeatureViewerRow();
                featureViewerTable.AddRow(archivingRow, true);
            }
            #endregion

            #region Methods

            /// <summary>
            /// Sets each row's visibility for the Exchange version and configuration flags, and
            /// sets the cross-row flags that LoadData later reads. An unknown version hides every
            /// row and, through the final check, the viewer itself.
            /// </summary>
            void Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesViewer.ConfigVisibility(Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION exchangeVersion, Daldalio.Adaxes.Web.Configuration.Exchange.ExchangePropertyFeaturesSettingsElement configElement, System.Version serviceVersion)
            {
                base.EnsureChildControls();
                switch (exchangeVersion)
                {
                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003:
                        outlookMobileAccessRow.Visible = configElement.OutlookMobileAccessEnabled;
                        userInitiatedSynchronizationRow.Visible = configElement.UserInitiatedSynchEnabled;
                        upToDateNotificationRow.Visible = configElement.UpToDateNotificationsEnabled;

                        outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
                        // On Exchange 2003 and 2007 the Outlook Web App row shows only its on/off
                        // value, without policy details.
                        this.outlookWebAppRow.DetailsVisible = false;
                        imapRow.Visible = configElement.ImapEnabled;
                        pop3Row.Visible = configElement.Pop3Enabled;

                        unifiedMessagingRow.Visible = false;
                        exchangeActiveSyncRow.Visible = false;
                        mapiRow.Visible = false;
                        retentionHoldRow.Visible = false;
                        litigationHoldRow.Visible = false;
                        archivingRow.Visible = false;
                        outlookWebAppForDevicesRow.Visible = false;
                        break;

                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
                        unifiedMessagingRow.Visible = configElement.UnifiedMessagingEnabled;
                        exchangeActiveSyncRow.Visible = configElement.ExchangeActiveSyncEnabled;
                        outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
                    this.outlookWebAppRow.DetailsVisible = false;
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
                        this.outlookWebAppRow.DetailsVisible = true;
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

                    case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
                        unifiedMessagingRow.Visible = configElement.UnifiedMessagingEnabled;
                        exchangeActiveSyncRow.Visible = configElement.ExchangeActiveSyncEnabled;
                        outlookWebAppRow.Visible = configElement.OutlookWebAppEnabled;
                        this.outlookWebAppRow.DetailsVisible = true;
                        imapRow.Visible = configElement.ImapEnabled;
                        pop3Row.Visible = configElement.Pop3Enabled;
                        mapiRow.Visible = configElement.MapiEnabled;
                        retentionHoldRow.Visible = configElement.RetentionHoldEnabled;
                        litigationHoldRow.Visible = configElement.LitigationHoldEnabled;
                        archivingRow.Visible = configElement.ArchivingEnabled;
                        outlookWebAppForDevicesRow.Visible = configElement.OwaForDevicesEnabled;

                        // The ActiveSync row needs to know whether the devices row is shown, so it
                        // can hand its policy over to that row.
                        exchangeActiveSyncRow.OutlookWebAppForDevicesVisible = outlookWebAppForDevicesRow.Visible;
                        // When both rows show, the separator between them is hidden and the
                        // devices row is marked to shift its details. This lets the ActiveSync
                        // policy visually span both rows.
                        if (this.exchangeActiveSyncRow.Visible && this.outlookWebAppForDevicesRow.Visible)
                        {
                            this.exchangeActiveSyncRow.SeparatorVisible = false;
                            this.outlookWebAppForDevicesRow.ShiftDetails = true;
                        }
                        outlookMobileAccessRow.Visible = false;
                        userInitiatedSynchronizationRow.Visible = false;
                        upToDateNotificationRow.Visible = false;
                        break;

                    default:
                        unifiedMessagingRow.Visible = false;
                        exchangeActiveSyncRow.Visible = false;
                        outlookMobileAccessRow.Visible = false;
                        userInitiatedSynchronizationRow.Visible = false;
                        upToDateNotificationRow.Visible = false;
                        outlookWebAppRow.Visible = false;
                        imapRow.Visible = false;
                        pop3Row.Visible = false;
                        mapiRow.Visible = false;
                        retentionHoldRow.Visible = false;
                        litigationHoldRow.Visible = false;
                        archivingRow.Visible = false;
                        outlookWebAppForDevicesRow.Visible = false;
                        break;
                }
                // Hold duration is shown only above Exchange 2010 and only on a service version at
                // or above the supported one. For example, Exchange 2013 on an older service
                // version still hides it.
                this.litigationHoldRow.DurationDaysVisible = 
                    exchangeVersion > ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010
                    && serviceVersion.CompareTo(GlobalConstants.LitigationHoldDurationSupportedVersion) >= 0;

                // The viewer is shown only if at least one feature row is visible.
                this.Visible = this.unifiedMessagingRow.Visible || this.exchangeActiveSyncRow.Visible
                    || this.outlookMobileAccessRow.Visible || this.userInitiatedSynchronizationRow.Visible
                    || this.upToDateNotificationRow.Visible || this.outlookWebAppRow.Visible
                    || this.imapRow.Visible || this.pop3Row.Visible || this.mapiRow.Visible
                    || this.retentionHoldRow.Visible || this.litigationHoldRow.Visible || this.archivingRow.Visible
                    || this.outlookWebAppForDevicesRow.Visible;
            }

            void Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesViewer.DisplayParameters(Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailboxFeatureCollection featuresCollection)
            {
                // Walks every table row. Separator rows are plain TableRows, so the cast skips
                // them. Hidden feature rows return early inside LoadData.
                foreach (TableRow row in featureViewerTable.Rows)
                {
                    MailboxFeaturesViewerRow featureRow = row as MailboxFeaturesViewerRow;
                    if (featureRow != null)
                    {
                        featureRow.LoadData(featuresCollection);
                    }
                }
            }

            #endregion

            #region CssClass

            /// <summary>
            /// Gets the CSS class of the <see cref="PropertyViewer"/>.
            /// </summary>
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

            #region Constants

            private const string DefaultCssClass = "featuresViewer";
            /// <summary>
            /// Class name for detail tables; the rows above set the same class as literal strings.
            /// </summary>
            private const string featureDetailsTableCssClass = "featuresViewer-featureDetailsTable";
            #endregion

            /// <summary>
            /// The features table; DisplayParameters walks its rows to load each feature.
            /// </summary>
            private MailboxFeaturesViewerTable featureViewerTable;

            private UnifiedMessagingFeatureViewerRow unifiedMessagingRow;

            private ActiveSyncFeatureViewerRow exchangeActiveSyncRow;

            private OmaFeatureViewerRow outlookMobileAccessRow;

            private UisFeatureViewerRow userInitiatedSynchronizationRow;

            private UdnFeatureViewerRow upToDateNotificationRow;

            private OwaFeatureViewerRow outlookWebAppRow;

            private ImapFeatureViewerRow imapRow;

            private Pop3FeatureViewerRow pop3Row;

            private MapiFeatureViewerRow mapiRow;

            private RetentionHoldFeatureViewerRow retentionHoldRow;

            private LitigationHoldFeatureViewerRow litigationHoldRow;

            private ArchivingFeatureViewerRow archivingRow;

            private OutlookWebAppForDevicesRow outlookWebAppForDevicesRow;

            #region Events
            event EventHandler IControl.Init
            {
                add { this.Init += value; }
                remove { this.Init -= value; }
            }

            event EventHandler IControl.Load
            {
                add { this.Load += value; }
                remove { this.Load -= value; }
            }

            event EventHandler IControl.PreRender
            {
                add { this.PreRender += value; }
                remove { this.PreRender -= value; }
            }
            #endregion
        }
        #endregion

        #region Private fields

        /// <summary>
        /// The policy section panel; RenderContents sets its visibility from the policy viewer's
        /// visibility.
        /// </summary>
        private Panel policyPanel;
        private PolicyViewer policyViewer;

        private Panel featuresPanel;
        private MailboxFeaturesViewer mailboxFeaturesViewer;

        /// <summary>
        /// The mail-flow section panel. It starts hidden and is shown by the presenter through the
        /// interface.
        /// </summary>
        private Panel mailFlowPanel;
        private Panel deliveryOptionsContainer;
        private DeliveryOptionsViewer deliveryOptionsViewer;
        private Panel msgSizeRestrictionsContainer;
        private MessageSizeRestrictionsViewer msgSizeRestrictionsViewer;
        private Panel msgDeliveryRestrictionsContainer;
        private DeliveryRestrictionsViewer deliveryRestrictionsViewer;

        #endregion
         #region Events
        /// <summary>
        /// Exposes this control's life-cycle events through the presenter's view interface.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }
        #endregion
    }
}
