/*
 * Builds the editor for a recipient's Exchange message moderation settings: a checkbox that turns
 * moderation on, a list of moderators, a list of senders who skip moderation, and three radio
 * buttons that pick the moderation notification type. The outer editor places one nested
 * MessageApprovalControl inside its ContentPanel. The presenter made in CreatePresenter reaches
 * that control's parts through explicit interface members, and each of these builds the child tree
 * on demand and then delegates. Flags set by the presenter are kept in view state and applied at
 * pre-render, where they disable the list boxes and radio buttons. Recipient changes and Exchange
 * version changes are passed down to the two list boxes as their target object, LDAP filter name
 * and forest scope.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class MessageApprovalExchangeParametersEditor : ExchangeParametersEditor,
        MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor
    {
        #region Inner Classes

        /// <summary>
        /// The attributes tie this server control to the client component
        /// "Daldalio.Adaxes.MessageApprovalControl" and to the script file that defines it.
        /// Properties marked [ClientProperty] below are handed to that component.
        /// </summary>
        [ClientScriptComponentType( "Daldalio.Adaxes.MessageApprovalControl" )]
        [ClientScriptReference( ScriptFilePath = "~/ClientSide/ManageDirectory/MessageApprovalControl.js" )]
        public class MessageApprovalControl : ScriptControlBase, INamingContainer
        {
            /// <summary>
            /// Root class for the control. Each part-specific class below is built by appending a
            /// suffix to it, so "msgApprovalCtrl" plus "-enableModCBox" gives
            /// "msgApprovalCtrl-enableModCBox".
            /// </summary>
            private const string DefaultCssClass = "msgApprovalCtrl";
            private const string EnableModerationCheckBoxCssClass = DefaultCssClass + "-enableModCBox";
            private const string ModeratorsListBoxCssClass = DefaultCssClass + "-moderatorsLBox";
            private const string BypassModerationsListBoxCssClass = DefaultCssClass + "-bypassModerationsLBox";
            private const string SeparatorPanelCssClass = DefaultCssClass + "-separatorPnl";
            private const string ModeratorsListPanelCssClass = DefaultCssClass + "-moderatorsPnl";
            private const string BypassListPanelCssClass = DefaultCssClass + "-bypassPnl";
            private const string NotificationsPanelCssClass = DefaultCssClass + "-notifyPnl";
            private const string SendNotificationEditorCssClass = DefaultCssClass + "-sendNotificationEditor";

            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Div; }
            }

            /// <summary>
            /// The fields are filled only by CreateChildControls and its helpers. Every public
            /// accessor calls EnsureChildControls first, so none of them returns null.
            /// </summary>
            private CheckBox moderationCheckBox;
            private Panel moderatorsPanel, bypassModerationPanel, notificationPanel;
            private SelectDirectoryObjectListBox moderatorsListBox, bypassModerationListBox;
            private RadioButton allSendersRadioButton, sendersInOrgRadioButton, dontNotifyRadioButton;

            /// <summary>
            /// Holds the last value passed to the Notification setter. The getter falls back to it
            /// when none of the three radio buttons is checked.
            /// </summary>
            private ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM notification;

            /// <summary>
            /// Children are added in render order: checkbox, separator, moderators panel, bypass
            /// panel, notification panel. Each helper also fills the matching list box or radio
            /// button fields.
            /// </summary>
            protected override void CreateChildControls()
            {
                moderationCheckBox = new CheckBox();
                Controls.Add( moderationCheckBox );
                moderationCheckBox.Text = global::Resources.ManageDirectoryStrings.MessagesToGroupApprovedByModerator;
                moderationCheckBox.CssClass = "checkbox " + EnableModerationCheckBoxCssClass;
                moderationCheckBox.PersistEnabledState = true;

                Panel separatorPanel = new Panel();
                Controls.Add( separatorPanel );
                separatorPanel.CssClass = "separatorPanel " + SeparatorPanelCssClass;

                moderatorsPanel = new Panel();
                Controls.Add( moderatorsPanel );
                moderatorsPanel.CssClass = ModeratorsListPanelCssClass;

                AddModeratorsListBox( moderatorsPanel );

                bypassModerationPanel = new Panel();
                Controls.Add( bypassModerationPanel );
                bypassModerationPanel.CssClass = BypassListPanelCssClass;

                AddDontApprovalListBox( bypassModerationPanel );

                notificationPanel = new Panel();
                Controls.Add( notificationPanel );
                notificationPanel.CssClass = NotificationsPanelCssClass;

                AddNotificationControl( notificationPanel );
            }

            /// <summary>
            /// Runs the base class logic first and then appends "msgApprovalCtrl", so the root div
            /// carries the inherited classes plus this one.
            /// </summary>
            protected override void BuildCssClass( StringBuilder cssClassBuilder )
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException( "cssClassBuilder" );
                }

                base.BuildCssClass( cssClassBuilder );

                HtmlUtils.AddCssClass( cssClassBuilder, DefaultCssClass );
            }

            /// <summary>
            /// Both modification flags read false when never set, so a list box stays enabled only
            /// if the presenter sets its flag to true. NotificationEnabled reads true by default.
            /// The radio buttons are disabled when either notification modification is off or
            /// notifications are off. Enabled is changed here, before base.OnPreRender, so the
            /// state is in place before the base pre-render step runs.
            /// </summary>
            protected override void OnPreRender( EventArgs e )
            {
                if (!ModerationModificationEnabled)
                {
                    moderatorsListBox.Enabled = false;
                }

                if (!BypassModerationModificationEnabled)
                {
                    bypassModerationListBox.Enabled = false;
                }

                if (!NotificationModificationEnabled || !NotificationEnabled)
                {
                    allSendersRadioButton.Enabled = false;
                    sendersInOrgRadioButton.Enabled = false;
                    dontNotifyRadioButton.Enabled = false;
                }

                base.OnPreRender( e );
            }

            /// <summary>
            /// Read and written through ViewStateAccessor, so the value survives postbacks. It
            /// reads false until it is set.
            /// </summary>
            [ClientProperty]
            [ClientPropertyName( "moderationModificationEnabled" )]
            public bool ModerationModificationEnabled
            {
                get { return ViewStateAccessor.GetValue( "moderationModificationEnabled", false ); }
                set { ViewStateAccessor.SetValue( "moderationModificationEnabled", value ); }
            }

            [ClientProperty]
            [ClientPropertyName( "bypassModerationModificationEnabled" )]
            public bool BypassModerationModificationEnabled
            {
                get { return ViewStateAccessor.GetValue( "bypassModerationModificationEnabled", false ); }
                set { ViewStateAccessor.SetValue( "bypassModerationModificationEnabled", value ); }
            }

            [ClientProperty]
            [ClientPropertyName( "notificationModificationEnabled" )]
            public bool NotificationModificationEnabled
            {
                get { return ViewStateAccessor.GetValue( "notificationModificationEnabled", false ); }
                set { ViewStateAccessor.SetValue( "notificationModificationEnabled", value ); }
            }

            #region Controls

            /// <summary>
            /// Exposes the moderation checkbox after making sure the children exist. The presenter
            /// reaches it through the outer editor's interface member.
            /// </summary>
            public CheckBox ModerationCheckBox
            {
                get
                {
                    EnsureChildControls();
                    return moderationCheckBox;
                }
            }

            public Panel ModeratorsPanel
            {
                get
                {
                    EnsureChildControls();
                    return moderatorsPanel;
                }
            }

            public Panel BypassModerationPanel
            {
                get
                {
                    EnsureChildControls();
                    return bypassModerationPanel;
                }
            }

            public Panel NotificationPanel
            {
                get
                {
                    EnsureChildControls();
                    return notificationPanel;
                }
            }

            public SelectDirectoryObjectListBox ModeratorsListBox
            {
                get
                {
                    EnsureChildControls();
                    return moderatorsListBox;
                }
            }

            public SelectDirectoryObjectListBox BypassModerationListBox
            {
                get
                {
                    EnsureChildControls();
                    return bypassModerationListBox;
                }
            }

            /// <summary>
            /// The getter tests the buttons in a fixed order (all senders, senders in organisation,
            /// don't notify), and the first one checked decides the result. If none is checked, it
            /// returns the stored field.
            /// </summary>
            public ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM Notification
            {
                get
                {
                    EnsureChildControls();

                    if (allSendersRadioButton.Checked)
                    {
                        return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
                    }
                    if (sendersInOrgRadioButton.Checked)
                    {
                        return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL;
                    }
                    if (dontNotifyRadioButton.Checked)
                    {
                        // The "don't notify" button maps to ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER; the getter and
                        // the setter must keep this pairing in step, or a saved value would come
                        // back as a different button.
                        return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER;
                    }
                    return notification;
                }
                set
                {
                    EnsureChildControls();

                    // The value is stored before the switch, so a value outside the three cases is
                    // still remembered for the getter. In that case the radio buttons keep their
                    // current state.
                    notification = value;                    

                    switch (value)
                    {
                        case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS:
                            // Checking one button is enough here because all three share one
                            // GroupName (see AddRadioButton), and the browser renders them as a
                            // single choice.
                            allSendersRadioButton.Checked = true;
                            break;

                        case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL:
                            sendersInOrgRadioButton.Checked = true;
                            break;

                        case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER:
                            dontNotifyRadioButton.Checked = true;
                            break;
                    }
                }
            }

            /// <summary>
            /// Unlike the modification flags, this reads true by default, so the radio buttons are
            /// disabled only when it is set to false or NotificationModificationEnabled is false.
            /// </summary>
            public bool NotificationEnabled
            {
                get { return ViewStateAccessor.GetValue( "notificationEnabled", true ); }
                set { ViewStateAccessor.SetValue( "notificationEnabled", value ); }
            }

            #endregion Controls

            #region Controls' Definition

            /// <summary>
            /// Only ADM_EXCHANGE_ONLINE takes the first branch; every other version takes the
            /// second. The second branch sets the same filter names and forest scope that the
            /// Add…ListBox helpers set at creation, so a later call with an on-premises version
            /// undoes an earlier Online call.
            /// </summary>
            public void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
            {
                EnsureChildControls();

                if (exchangeVersion ==
                    ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                {
                    // For Exchange Online, both list boxes switch to different filter names and
                    // stop limiting the search to the current forest.
                    moderatorsListBox.LdapFilter = "allpersonsfiltername";
                    moderatorsListBox.SearchOnlyInCurrentForest = false;

                    bypassModerationListBox.LdapFilter = "o365mailrecipientsinexchange";
                    bypassModerationListBox.SearchOnlyInCurrentForest = false;
                }
                else
                {
                    moderatorsListBox.LdapFilter = "personmailrecipientmailenabledfiltername";
                    moderatorsListBox.SearchOnlyInCurrentForest = true;

                    bypassModerationListBox.LdapFilter = "mailrecipientsinexchange";
                    bypassModerationListBox.SearchOnlyInCurrentForest = true;
                }
            }

            /// <summary>
            /// Builds the title panel and the moderators list box inside the given panel and
            /// assigns moderatorsListBox. Its settings are the defaults that
            /// ApplyExchangeVersionRestrictions later overwrites.
            /// </summary>
            private void AddModeratorsListBox( Panel panel )
            {
                Panel title = CreateTitlePanel( global::Resources.ManageDirectoryStrings.Moderators, false );
                panel.Controls.Add( title );

                moderatorsListBox = new SelectDirectoryObjectListBox {ID = "ModeratorsLB"};
                panel.Controls.Add( moderatorsListBox );
                moderatorsListBox.CssClass = ModeratorsListBoxCssClass;
                // The picker page path is resolved relative to this control, so it works wherever
                // the control is placed on the site.
                moderatorsListBox.DialogPage = ResolveClientUrl( "~/SelectObject.aspx" );
                moderatorsListBox.DialogMultipleSelection = true;
                moderatorsListBox.DialogFooterPanelVisible = true;
                moderatorsListBox.SearchOnlyInCurrentForest = true;
                moderatorsListBox.LdapFilter = "personmailrecipientmailenabledfiltername";
                moderatorsListBox.DialogTitle = global::Resources.ManageDirectoryStrings.SelectModeratorCaption;
                moderatorsListBox.PageControlTitle = global::Resources.ManageDirectoryStrings.SelectModeratorTitle;

                // Extra directory attributes fetched for each selected item, along with its name.
                moderatorsListBox.AdditionalProperties = new[]
                {
                    "objectGuid",
                    "mail",
                    "userPrincipalName"
                };

                // The table is 520 by 120 with a header. The name column gets the "Moderator"
                // title, and an extra "parent" column is added below.
                moderatorsListBox.TableWidth = 520;
                moderatorsListBox.TableHeight = 120;
                moderatorsListBox.ShowHeader = true;
                moderatorsListBox.EmptyListMessage = global::Resources.ManageDirectoryStrings.NoModeratorSelected;
                moderatorsListBox.ItemNameColumnTitle = global::Resources.ManageDirectoryStrings.Moderator;

                ListBoxColumn parent = new ListBoxColumn( "parent", global::Resources.ManageDirectoryStrings.Parent, 1 );
                moderatorsListBox.Columns.Add( parent );
            }

            /// <summary>
            /// Mirrors AddModeratorsListBox for the senders who skip moderation, with a different
            /// ID, filter name and captions. The title also gets a tip.
            /// </summary>
            private void AddDontApprovalListBox( Panel panel )
            {
                TitlePanel title = CreateTitlePanel( global::Resources.ManageDirectoryStrings.TrustedSenders, false );
                panel.Controls.Add( title );
                // The tip wraps the description in parentheses, so a description "text" shows as
                // "(text)". The current culture is used for formatting.
                title.Tip =
                    String.Format( CultureInfo.CurrentCulture,
                                   "({0})",
                                   global::Resources.ManageDirectoryStrings.TrustedSendersDescription );

                // The ID gives this list box a stable name within the control's naming container,
                // so its posted state maps back to it across requests.
                bypassModerationListBox = new SelectDirectoryObjectListBox { ID = "DontApprovLB" };
                panel.Controls.Add( bypassModerationListBox );
                bypassModerationListBox.CssClass = BypassModerationsListBoxCssClass;
                bypassModerationListBox.DialogPage = ResolveClientUrl( "~/SelectObject.aspx" );
                bypassModerationListBox.DialogMultipleSelection = true;
                bypassModerationListBox.DialogFooterPanelVisible = true;
                bypassModerationListBox.SearchOnlyInCurrentForest = true;
                bypassModerationListBox.LdapFilter = "mailrecipientsinexchange";
                bypassModerationListBox.DialogTitle = global::Resources.ManageDirectoryStrings.SelectSenderCaption;
                bypassModerationListBox.PageControlTitle = global::Resources.ManageDirectoryStrings.SelectSenderTitle;

                bypassModerationListBox.AdditionalProperties = new[]
                {
                    "objectGuid",
                    "mail",
                    "userPrincipalName"
                };

                bypassModerationListBox.TableWidth = 520;
                bypassModerationListBox.TableHeight = 120;
                bypassModerationListBox.ShowHeader = true;
                bypassModerationListBox.ItemNameColumnTitle = global::Resources.ManageDirectoryStrings.Sender;

                ListBoxColumn parent = new ListBoxColumn( "parent", global::Resources.ManageDirectoryStrings.Parent, 1 );
                bypassModerationListBox.Columns.Add( parent );
            }
         

            /// <summary>
            /// Builds a titled container with ID "NotifyCtrl" holding the three notification radio
            /// buttons. Each button is wrapped in its own panel by AddRadioButton.
            /// </summary>
            private void AddNotificationControl( Panel panel )
            {
                Panel title = CreateTitlePanel( global::Resources.ManageDirectoryStrings.Notifications, true );
                panel.Controls.Add( title );

                Panel container = new Panel { ID = "NotifyCtrl" };
                panel.Controls.Add( container );
                container.CssClass = SendNotificationEditorCssClass;

                allSendersRadioButton = new RadioButton {ID = "notifyAllRB"};
                AddRadioButton( container, allSendersRadioButton, global::Resources.ManageDirectoryStrings.NotifyAllSenders );

                sendersInOrgRadioButton = new RadioButton {ID = "notifyInOrgRB"};
                AddRadioButton( container,
                                sendersInOrgRadioButton,
                                global::Resources.ManageDirectoryStrings.NotifySendersInOrganisation );

                dontNotifyRadioButton = new RadioButton {ID = "dontNotifyRB"};
                AddRadioButton( container, dontNotifyRadioButton, global::Resources.ManageDirectoryStrings.DontNotify );
            }

            /// <summary>
            /// Wraps the button in its own panel and adds it to the container. Its GroupName is the
            /// control's UniqueID, so the three buttons form one group and do not join the groups
            /// of another instance on the page.
            /// </summary>
            private void AddRadioButton( Panel container, RadioButton radioButton, string title )
            {
                Panel radioButtonContainer = new Panel();
                container.Controls.Add( radioButtonContainer );

                radioButtonContainer.Controls.Add( radioButton );

                radioButton.GroupName = UniqueID;
                radioButton.Text = title;
                radioButton.CssClass = "radioBtn";
            }

            #endregion Controls' Definition

        }

        #endregion

        /// <summary>
        /// Root CSS class for the outer editor, appended after the base classes in BuildCssClass.
        /// </summary>
        private const string DefaultCssClass = "msgApprovalEditor";

        /// <summary>
        /// Created in CreateChildControls. Every member that uses it calls EnsureChildControls
        /// first.
        /// </summary>
        private MessageApprovalControl msgApprovalControl;

        #region Base Class Overrides      

        /// <summary>
        /// Passes this editor to the presenter, which then drives the controls through the
        /// _IMessageApprovalExchangeParametersEditor members below.
        /// </summary>
        protected override IPresenter CreatePresenter()
        {
            return new MessageApprovalExchangeParametersEditorPresenter( this );
        }

        /// <summary>
        /// The base handling runs first. Both list boxes are then pointed at the recipient's
        /// directory object. EnsureChildControls is needed because this can run before the child
        /// tree exists.
        /// </summary>
        protected override void NotifyRecipientChanged()
        {
            base.NotifyRecipientChanged();

            EnsureChildControls();

            msgApprovalControl.ModeratorsListBox.TargetObject = Recipient.DirectoryObject;
            msgApprovalControl.BypassModerationListBox.TargetObject = Recipient.DirectoryObject;
        }

        /// <summary>
        /// Applies the base restrictions first, then passes the same version on to the nested
        /// control's list boxes.
        /// </summary>
        public override void ApplyExchangeVersionRestrictions( ADM_EXCHANGE_VERSION exchangeVersion )
        {
            base.ApplyExchangeVersionRestrictions( exchangeVersion );

            EnsureChildControls();
            msgApprovalControl.ApplyExchangeVersionRestrictions( exchangeVersion );
        }

        /// <summary>
        /// The base children are created first, and the approval control is then added into
        /// ContentPanel.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            
            msgApprovalControl = new MessageApprovalControl();
            ContentPanel.Controls.Add( msgApprovalControl );
        }

        /// <summary>
        /// The same pattern as the inner control: a null check, then the base classes, then
        /// "msgApprovalEditor".
        /// </summary>
        protected override void BuildCssClass( StringBuilder cssClassBuilder )
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException( "cssClassBuilder" );
            }

            base.BuildCssClass( cssClassBuilder );

            HtmlUtils.AddCssClass( cssClassBuilder, DefaultCssClass );
        }

        #endregion

        #region Implementation of _IMessageApprovalExchangeParametersEditor Only

        /// <summary>
        /// Each explicit member below builds the child tree on demand and then delegates to the
        /// nested control. The presenter therefore sees only the interfaces (ICheckBox, IPanel,
        /// ISelectDirectoryObjectListBox), not the concrete controls.
        /// </summary>
        ICheckBox MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.ModerationCheckBox
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.ModerationCheckBox;
            }
        }

        IPanel MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.ModeratorsPanel
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.ModeratorsPanel;
            }
        }

        IPanel MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.
            BypassModerationPanel
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.BypassModerationPanel;
            }
        }

        IPanel MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.NotificationPanel
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.NotificationPanel;
            }
        }

        ISelectDirectoryObjectListBox MessageApprovalExchangeParametersEditorPresenter.
            _IMessageApprovalExchangeParametersEditor.ModeratorsListBox
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.ModeratorsListBox;
            }
        }

        ISelectDirectoryObjectListBox MessageApprovalExchangeParametersEditorPresenter.
            _IMessageApprovalExchangeParametersEditor.BypassModerationListBox
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.BypassModerationListBox;
            }
        }

        /// <summary>
        /// Passes the value straight through to MessageApprovalControl.Notification, so the
        /// radio-button mapping and the fallback to the stored value apply unchanged.
        /// </summary>
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM MessageApprovalExchangeParametersEditorPresenter.
            _IMessageApprovalExchangeParametersEditor.Notification
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.Notification;
            }
            set
            {
                EnsureChildControls();
                msgApprovalControl.Notification = value;
            }
        }

        /// <summary>
        /// The flag is stored in the nested control's view state and takes effect only at that
        /// control's OnPreRender.
        /// </summary>
        bool MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.
            ModerationModificationEnabled
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.ModerationModificationEnabled;
            }
            set
            {
                EnsureChildControls();
                msgApprovalControl.ModerationModificationEnabled = value;
            }
        }

        bool MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.
            BypassModerationModificationEnabled
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.BypassModerationModificationEnabled;
            }
            set
            {
                EnsureChildControls();
                msgApprovalControl.BypassModerationModificationEnabled = value;
            }
        }

        bool MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.
            NotificationModificationEnabled
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.NotificationModificationEnabled;
            }
            set
            {
                EnsureChildControls();
                msgApprovalControl.NotificationModificationEnabled = value;
            }
        }

        /// <summary>
        /// Setting this to false disables all three notification radio buttons at pre-render,
        /// whatever NotificationModificationEnabled says.
        /// </summary>
        bool MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor.NotificationEnabled
        {
            get
            {
                EnsureChildControls();
                return msgApprovalControl.NotificationEnabled;
            }
            set
            {
                EnsureChildControls();
                msgApprovalControl.NotificationEnabled = value;
            }
        }      

        #endregion
    }
}
