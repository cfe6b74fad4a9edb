/*
 * Builds the litigation hold settings dialog: a duration editor, note and URL text boxes with a
 * URL pattern validator and callout, and a read-only table that shows the hold date and who put
 * the mailbox on hold. LoadData takes the start date and owner into a ControlStateData snapshot,
 * and OnPreRender copies them into the table labels when the info panel is visible. The duration
 * panel's visibility is kept in a flag and applied only at pre-render, so DurationDaysVisible can
 * be set at any point before rendering. ApplyAccessControlRestrictions disables each editor whose
 * operation is not allowed and reports whether anything stays editable. BuildScriptDescriptor
 * tells the client component whether the nearest service supports duration and gives it that
 * service's DNS host name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// A dialog for setting litigation hold feature parameters.
    /// </summary>
    [ClientScriptComponentType( "Daldalio.Adaxes.LitigationHoldFeatureDialog" )]
    [ClientScriptReference( ScriptFilePath = "~/ClientSide/ManageDirectory/LitigationHoldFeatureDialog.js" )]
    public class LitigationHoldFeatureDialog : MailboxFeaturePropertiesDialog
    {
        /// <summary>
        /// Bounds for the duration editor, from 1 to 9999999. The same two values are formatted
        /// into the out-of-range message, so the message always matches the enforced range.
        /// </summary>
        private const Int32 DurationMinValue = 1;
        private const Int32 DurationMaxValue = 9999999;
        private const string defaultCssClass = "litigationHoldFeatureDlg";
        private const string durationEditorCssClass = "litigationHoldFeatureDlg-durationEditor";
        private const string noteTextBoxCssClass = "litigationHoldFeatureDlg-noteTextBox";
        private const string urlTextBoxCssClass = "litigationHoldFeatureDlg-urlTextBox";
        private const string infoTableCssClass = "litigationHoldFeatureDlg-infoTable";
        private const string propertyNameCellCssClass = "litigationHoldFeatureDlg-propNameCell";
        private const string propertyValueCellCssClass = "litigationHoldFeatureDlg-propValueCell";
        private const string holdDateLabelCssClass = "litigationHoldFeatureDlg-holdDateLabel";
        private const string putOnHoldByLabelCssClass = "litigationHoldFeatureDlg-putOnHoldByLabel";
        private const string dialogPanelCssClass = "litigationHoldFeatureDlg-dialogPanel";

        /// <summary>
        /// These references are assigned in PopulateContentPanel and are null until child controls
        /// are created. The setters and the pre-render and access-control code call
        /// EnsureChildControls before touching them.
        /// </summary>
        private Panel durationPanel;
        private IntegerValueEditor durationEditor;
        private TextBox noteTextBox;
        private TextBox urlTextBox;
        private Panel infoTablePanel;
        private Label holdDateLabel;
        private Label putOnHoldByLabel;
        private RegExpValidator urlRegExpValidator;

        /// <summary>
        /// Defaults to true and is kept apart from durationPanel.Visible. OnPreRender copies it
        /// onto the panel, and ApplyAccessControlRestrictions reads it so a hidden duration editor
        /// does not count as an editable setting.
        /// </summary>
        private bool durationPanelVisible = true;

        /// <summary>
        /// Stays null until LoadData runs; OnPreRender leaves the info labels empty while it is
        /// null.
        /// </summary>
        private ControlStateData controlStateData;

        /// <summary>
        /// A snapshot of the hold's start date and owner, both read-only after construction.
        /// </summary>
        [Serializable]
        private class ControlStateData
        {
            private DateTime startDate;

            public DateTime StartDate
            {
                get { return startDate; }
            }

            private string owner;

            public string Owner
            {
                get { return owner; }
            }

            /// <summary>
            /// Reads both values once, so the labels show what the feature held at the moment
            /// LoadData ran.
            /// </summary>
            public ControlStateData(IAdmExchangeMailboxLitigationHoldFeature litigationHoldFeature)
            {
                startDate = litigationHoldFeature.StartDate;
                owner = litigationHoldFeature.Owner;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LitigationHoldFeatureDialog"/> class.
        /// </summary>
        public LitigationHoldFeatureDialog()
        {
            DialogWidth = 420;
        }

        /// <summary>
        /// Calls the base first so its content comes before these panels, then adds them in display
        /// order: caption, duration, note, URL and info table. The fields keep references for the
        /// validation, access-control and pre-render code.
        /// </summary>
        protected override void PopulateContentPanel()
        {
            base.PopulateContentPanel();

            Panel featureNameLabelPanel = new Panel();
            ContentPanel.Controls.Add( featureNameLabelPanel );

            {
                Label featureNameLabel = new Label();
                featureNameLabelPanel.Controls.Add( featureNameLabel );
                featureNameLabel.Text = global::Resources.ManageDirectoryStrings.LitigationHoldFeatureDialogCaption;
            }

            durationPanel = new Panel();
            ContentPanel.Controls.Add( durationPanel );
            durationPanel.CssClass = dialogPanelCssClass;

            durationEditor = new IntegerValueEditor();
            durationPanel.Controls.Add( durationEditor );
            durationEditor.Text = global::Resources.ManageDirectoryStrings.LitigationHoldDuration;
            durationEditor.MinValue = DurationMinValue;
            durationEditor.MaxValue = DurationMaxValue;
            // The resource string gets the minimum as argument 0 and the maximum as argument 1.
            durationEditor.OutOfRangeValueMessage =
                String.Format(
                    global::Resources.ManageDirectoryStrings.OutOfRangeMessage,
                    DurationMinValue,
                    DurationMaxValue );
            durationEditor.CssClass = durationEditorCssClass;

            Panel notePanel = new Panel();
            ContentPanel.Controls.Add( notePanel );
            notePanel.CssClass = dialogPanelCssClass;

            {
                Panel noteLabelPanel = new Panel();
                notePanel.Controls.Add( noteLabelPanel );

                {
                    Label noteLabel = new Label();
                    noteLabelPanel.Controls.Add( noteLabel );
                    noteLabel.Text = global::Resources.ManageDirectoryStrings.NoteTitle;
                }

                noteTextBox = new TextBox();
                // A fixed ID gives the URL validator's ControlToValidate-style reference a stable
                // target; the note box gets the same naming scheme.
                noteTextBox.ID = "NoteTB";
                notePanel.Controls.Add( noteTextBox );

                noteTextBox.TextMode = TextBoxMode.MultiLine;

                noteTextBox.CssClass = noteTextBoxCssClass;
            }

            {
                Label noteDescriptionLabel = new Label();
                notePanel.Controls.Add( noteDescriptionLabel );
                noteDescriptionLabel.Text =
                    global::Resources.ManageDirectoryStrings.LitigationHoldFeatureDialogNoteDescription;
                noteDescriptionLabel.CssClass = "helpTipLabel";
            }

            Panel urlPanel = new Panel();
            ContentPanel.Controls.Add( urlPanel );
            urlPanel.CssClass = dialogPanelCssClass;

            {
                Panel urlLabelPanel = new Panel();
                urlPanel.Controls.Add( urlLabelPanel );

                {
                    Label urlLabel = new Label();
                    urlLabelPanel.Controls.Add( urlLabel );
                    urlLabel.Text = global::Resources.ManageDirectoryStrings.UrlTitle;
                }

                urlTextBox = new TextBox();
                urlTextBox.ID = "UrlTB";
                urlPanel.Controls.Add( urlTextBox );

                urlTextBox.CssClass = urlTextBoxCssClass + " " + "textBox";

                urlRegExpValidator = new RegExpValidator();
                // Derived from the text box ID, so here it is "UrlTBRegExpVal", and the callout
                // below becomes "UrlTBRegExpVal_Ex".
                urlRegExpValidator.ID = urlTextBox.ID + "RegExpVal";
                urlRegExpValidator.ControlToValidate = urlTextBox.ID;
                // With Display set to None nothing is rendered inline; the callout extender shows
                // the error next to the box. SetFocusOnError moves focus to the URL box when the
                // check fails.
                urlRegExpValidator.Display = ValidatorDisplay.None;
                urlRegExpValidator.SetFocusOnError = true;

                urlRegExpValidator.ValidationExpression =
                    @"^(http(?:s)?\:\/\/[a-zA-Z0-9\-]+(?:\.[a-zA-Z0-9\-]+)*\.[a-zA-Z]{2,6}(?:\/?|(?:\/[\w\-]+)*)(?:\/?|\/\w+\.[a-zA-Z]{2,4}(?:\?[\w]+\=[\w\-]+)?)?(?:\&[\w]+\=[\w\-]+)*)$";
                urlRegExpValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidUrlMessage;

                ContentPanel.Controls.Add( urlRegExpValidator );

                ValidatorCalloutExtender urlRegExpValCalloutExt = new ValidatorCalloutExtender();
                urlRegExpValCalloutExt.ID = urlRegExpValidator.ID + "_Ex";
                urlRegExpValCalloutExt.TargetControlID = urlRegExpValidator.ID;
                urlRegExpValCalloutExt.ErrorDescription =
                    global::Resources.ManageDirectoryStrings.InvalidUrlDescription;
                urlRegExpValCalloutExt.Width = new Unit( 250, UnitType.Pixel );

                ContentPanel.Controls.Add( urlRegExpValCalloutExt );
            }

            {
                Label urlDescriptionLabel = new Label();
                urlPanel.Controls.Add( urlDescriptionLabel );
                urlDescriptionLabel.Text =
                    global::Resources.ManageDirectoryStrings.LitigationHoldFeatureDialogUrlDescription;
                urlDescriptionLabel.CssClass = "helpTipLabel";
            }

            // Two rows, each a name cell and a value cell holding a label. The labels stay empty
            // here and are filled in OnPreRender from controlStateData.
            infoTablePanel = new Panel();
            ContentPanel.Controls.Add( infoTablePanel );
            infoTablePanel.CssClass = dialogPanelCssClass;

            {
                Table infoTable = new Table();
                infoTablePanel.Controls.Add( infoTable );
                infoTable.CssClass = infoTableCssClass;

                {
                    TableRow infoRow = new TableRow();
                    infoTable.Rows.Add( infoRow );

                    {
                        TableCell infoNameCell = new TableCell();
                        infoRow.Cells.Add( infoNameCell );
                        infoNameCell.Text = global::Resources.ManageDirectoryStrings.HoldDate;
                        infoNameCell.CssClass = propertyNameCellCssClass;
                    }

                    {
                        TableCell infoValueCell = new TableCell();
                        infoRow.Cells.Add( infoValueCell );
                        infoValueCell.CssClass = propertyValueCellCssClass;

                        holdDateLabel = new Label();
                        infoValueCell.Controls.Add( holdDateLabel );
                        holdDateLabel.CssClass = holdDateLabelCssClass;
                    }
                }

                {
                    TableRow infoRow = new TableRow();
                    infoTable.Rows.Add( infoRow );

                    {
                        TableCell infoNameCell = new TableCell();
                        infoRow.Cells.Add( infoNameCell );
                        infoNameCell.CssClass = propertyNameCellCssClass;
                        infoNameCell.Text = global::Resources.ManageDirectoryStrings.PutOnHoldBy;
                    }

                    {
                        TableCell infoValueCell = new TableCell();
                        infoRow.Cells.Add( infoValueCell );
                        infoValueCell.CssClass = propertyValueCellCssClass;

                        putOnHoldByLabel = new Label();
                        infoValueCell.Controls.Add( putOnHoldByLabel );
                        putOnHoldByLabel.CssClass = putOnHoldByLabelCssClass;
                    }
                }
            }
        }

        /// <summary>
        /// The visibility flag is applied here, late in the lifecycle, so the last value set
        /// through DurationDaysVisible wins. Labels are filled only when the info panel is shown
        /// and LoadData has supplied data.
        /// </summary>
        protected override void OnPreRender( EventArgs e )
        {
            base.OnPreRender( e );

            //This call forces ControlCollection.PreventAutoID since no ID important
            // data are created during child controls creation.
            EnsureChildControls();

            durationPanel.Visible = durationPanelVisible;

            if (infoTablePanel.Visible &&
                controlStateData != null)
            {
                // DateTime.MinValue means there is no start date, and the hold date label is left
                // empty. Otherwise "F" gives the full date with the long time pattern of the
                // current culture.
                if( controlStateData.StartDate != DateTime.MinValue )
                {
                    // Using current culture data to show datetime
                    holdDateLabel.Text =
                        controlStateData.StartDate.ToString( "F", System.Globalization.CultureInfo.CurrentCulture );
                }

                putOnHoldByLabel.Text = controlStateData.Owner;
            }
        }

        /// <summary>
        /// The base classes come first, then "exchangeDlg" and "litigationHoldFeatureDlg", which
        /// the CSS class constants above are scoped under.
        /// </summary>
        protected override void BuildCssClass( StringBuilder cssClassBuilder )
        {
            if( cssClassBuilder == null )
            {
                throw new ArgumentNullException( "cssClassBuilder" );
            }

            base.BuildCssClass( cssClassBuilder );

            HtmlUtils.AddCssClass( cssClassBuilder, "exchangeDlg" );

            HtmlUtils.AddCssClass( cssClassBuilder, defaultCssClass );
        }

        /// <summary>
        /// Puts the URL validator and the duration editor into the dialog's validation group so
        /// they are checked with the dialog's own submit. They are used directly, so child controls
        /// must already exist.
        /// </summary>
        protected override void UpdateValidationGroup()
        {
            base.UpdateValidationGroup();

            urlRegExpValidator.ValidationGroup = ValidationGroup;
            durationEditor.ValidationGroup = ValidationGroup;
        }

        /// <summary>
        /// Checks each of the three operations on its own. A missing operation disables its editor,
        /// and for the URL also its validator, so a disabled box cannot fail validation. The result
        /// is true if at least one setting stays editable. For example, if only the duration
        /// operation is allowed while DurationDaysVisible was set to false, the result is false.
        /// DurationDaysVisible must therefore be set before this call for the result to reflect it.
        /// </summary>
        public override bool ApplyAccessControlRestrictions( HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations )
        {
            if( allowedOperations == null )
            {
                throw new ArgumentNullException( "allowedOperations" );
            }

            bool isAnyParamSettingAllowed = false;

            EnsureChildControls();

            if( !allowedOperations.Contains( ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_DURATION ) )
            {
                durationEditor.Enabled = false;
            }
            else
            {
                isAnyParamSettingAllowed = durationPanelVisible;
            }

            if( !allowedOperations.Contains( ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_URL ) )
            {
                urlTextBox.Enabled = false;
                urlRegExpValidator.Enabled = false;
            }
            else
            {
                isAnyParamSettingAllowed = true;
            }

            if( !allowedOperations.Contains( ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_COMMENTS ) )
            {
                noteTextBox.Enabled = false;
            }
            else
            {
                isAnyParamSettingAllowed = true;
            }

            return isAnyParamSettingAllowed;
        }

        /// <summary>
        /// Null input throws ArgumentNullException. A feature that does not implement the
        /// litigation hold interface fails the cast with InvalidCastException.
        /// </summary>
        public override void LoadData( IAdmExchangeMailboxFeature feature )
        {
            if( feature == null )
            {
                throw new ArgumentNullException( "feature" );
            }

            IAdmExchangeMailboxLitigationHoldFeature litigationHoldFeature =
                (IAdmExchangeMailboxLitigationHoldFeature)feature;

            controlStateData = new ControlStateData( litigationHoldFeature );
        }

        /// <summary>
        /// Adds two client properties on top of the base ones: whether the service supports
        /// duration, and the nearest service's DNS host name for the current HTTP context.
        /// </summary>
        protected override void BuildScriptDescriptor( ScriptControlDescriptor descriptor )
        {
            if( descriptor == null )
            {
                throw new ArgumentNullException( "descriptor" );
            }

            base.BuildScriptDescriptor( descriptor );

            // Determines whether duration days parameter operations are 
            // supported by the server side component from the appropriate version.
            descriptor.AddProperty( "isDurationDaysSupported", IsDurationDaysSupported() );

            IAdmService nearestService =
                AdaxesServiceFactory.Instance.GetNearestService(
                    HttpContextImpl.GetCurrent( Context ) );

            descriptor.AddProperty( "serviceName", nearestService.DnsHostName );
        }

        /// <summary>
        /// Sets the visibility of the information panel.
        /// </summary>
        public bool InfoPanelVisible
        {
            set
            {
                //This call forces ControlCollection.PreventAutoID since no ID important
                // data are created during child controls creation.
                EnsureChildControls();
                // Applied to the panel at once, unlike the duration flag. OnPreRender later reads
                // this visibility to decide whether to fill the labels.
                infoTablePanel.Visible = value;
            }
        }

        /// <summary>
        /// Sets the visibility of the duration days panel.
        /// </summary>
        public bool DurationDaysVisible
        {
            set
            {
                //This call forces ControlCollection.PreventAutoID since no ID important
                // data are created during child controls creation.
                EnsureChildControls();
                // Only stores the flag; OnPreRender and ApplyAccessControlRestrictions read it.
                durationPanelVisible = value;
            }
        }

        /// <summary>
        /// Parses the nearest service's version string with System.Version and compares it to the
        /// minimum version that supports duration. Equal or higher gives true; for example, a
        /// service at exactly that version has CompareTo return 0. A malformed version string makes
        /// the Version constructor throw.
        /// </summary>
        private bool IsDurationDaysSupported()
        {
            bool result = false;

            IAdmService nearestService =
                AdaxesServiceFactory.Instance.GetNearestService(
                    HttpContextImpl.GetCurrent( Context ) );

            Version serviceVersion = new Version( nearestService.Version );

            if( serviceVersion.CompareTo( GlobalConstants.LitigationHoldDurationSupportedVersion ) >= 0 )
            {
                result = true;
            }

            return result;
        }
    }
}
