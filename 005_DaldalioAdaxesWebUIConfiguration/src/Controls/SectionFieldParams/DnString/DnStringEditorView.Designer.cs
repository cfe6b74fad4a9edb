using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Properties.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    partial class DnStringEditorView
    {
        private IContainer components;

        #region Win Forms item components

        private Panel containerPanel;
        private CheckBox specificDnChk;
        private Panel specificDnPanel;
        private ViewExamplesLinkButton specificDnExamplesLink;
        private TextBoxWithDnValueRef specificDnTBox;
        private Label specificDnLabel;
        private CheckBox objectTypesChk;
        private Panel objectTypesPanel;

        private CheckBox ldapFilterChk;
        private Panel ldapFilterPanel;
        private ViewExamplesLinkButton filterExamplesLink;
        private TextBoxWithValueRef ldapFilterTbox;
        private Label filterLabel;

        private CheckBox allowPendingDisplayCheckBox;
        private Label allowPendingDisplayLabel;

        private ToolTip toolTip;
        private BindingSource bs;
        private Label promptLabel;
        private TableLayoutPanel objectTypesLayout;
        private Panel panel3;
        private Panel panel2;
        private Panel panel1;
        private CheckBox securityChk;
        private CheckBox distributionChk;
        private Panel knownObjectTypesPanel;
        private CheckBox computersChk;
        private CheckBox contactsChk;
        private CheckBox usersChk;
        private CheckBox groupsChk;
        private CheckBox usersEnabledChk;
        private CheckBox usersDisabledChk;
        private TextBox objectTypesTBox;
        private LinkLabel moreObjTypesLink;

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( DnStringEditorView ) );
            this.toolTip = new ToolTip( this.components );
            this.containerPanel = new Panel();
            this.objectTypesPanel = new Panel();
            this.moreObjTypesLink = new LinkLabel();
            this.objectTypesTBox = new TextBox();
            this.objectTypesLayout = new TableLayoutPanel();
            this.panel3 = new Panel();
            this.computersChk = new CheckBox();
            this.panel2 = new Panel();
            this.contactsChk = new CheckBox();
            this.panel1 = new Panel();
            this.groupsChk = new CheckBox();
            this.securityChk = new CheckBox();
            this.distributionChk = new CheckBox();
            this.knownObjectTypesPanel = new Panel();
            this.usersChk = new CheckBox();
            this.usersEnabledChk = new CheckBox();
            this.usersDisabledChk = new CheckBox();
            this.ldapFilterChk = new CheckBox();
            this.ldapFilterPanel = new Panel();
            this.filterExamplesLink = new ViewExamplesLinkButton();
            this.ldapFilterTbox = new TextBoxWithValueRef( this.components );
            this.filterLabel = new Label();
            this.allowPendingDisplayCheckBox = new CheckBox();
            this.allowPendingDisplayLabel = new Label();
            this.objectTypesChk = new CheckBox();
            this.specificDnPanel = new Panel();
            this.specificDnExamplesLink = new ViewExamplesLinkButton();
            this.specificDnTBox = new TextBoxWithDnValueRef( this.components );
            this.specificDnLabel = new Label();
            this.specificDnChk = new CheckBox();
            this.promptLabel = new Label();
            this.bs = new BindingSource( this.components );
            this.containerPanel.SuspendLayout();
            this.objectTypesPanel.SuspendLayout();
            this.objectTypesLayout.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.knownObjectTypesPanel.SuspendLayout();
            this.ldapFilterPanel.SuspendLayout();
            this.specificDnPanel.SuspendLayout();
            ((ISupportInitialize)this.bs).BeginInit();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            resources.ApplyResources( this.containerPanel, "containerPanel" );
            this.containerPanel.Controls.Add( this.objectTypesPanel );
            this.containerPanel.Controls.Add( this.ldapFilterChk );
            this.containerPanel.Controls.Add( this.ldapFilterPanel );
            this.containerPanel.Controls.Add( this.allowPendingDisplayCheckBox );
            this.containerPanel.Controls.Add( this.allowPendingDisplayLabel );
            this.containerPanel.Controls.Add( this.objectTypesChk );
            this.containerPanel.Controls.Add( this.specificDnPanel );
            this.containerPanel.Controls.Add( this.specificDnChk );
            this.containerPanel.Name = "containerPanel";
            this.toolTip.SetToolTip( this.containerPanel, resources.GetString( "containerPanel.ToolTip" ) );
            // 
            // objectTypesPanel
            // 
            resources.ApplyResources( this.objectTypesPanel, "objectTypesPanel" );
            this.objectTypesPanel.Controls.Add( this.moreObjTypesLink );
            this.objectTypesPanel.Controls.Add( this.objectTypesTBox );
            this.objectTypesPanel.Controls.Add( this.objectTypesLayout );
            this.objectTypesPanel.Name = "objectTypesPanel";
            this.toolTip.SetToolTip( this.objectTypesPanel, resources.GetString( "objectTypesPanel.ToolTip" ) );
            // 
            // moreObjTypesLink
            // 
            resources.ApplyResources( this.moreObjTypesLink, "moreObjTypesLink" );
            this.moreObjTypesLink.LinkColor = Color.FromArgb( 100, 139, 203 );
            this.moreObjTypesLink.Name = "moreObjTypesLink";
            this.moreObjTypesLink.TabStop = true;
            this.toolTip.SetToolTip( this.moreObjTypesLink, resources.GetString( "moreObjTypesLink.ToolTip" ) );
            this.moreObjTypesLink.VisitedLinkColor = Color.FromArgb( 100, 139, 203 );
            this.moreObjTypesLink.LinkClicked += new LinkLabelLinkClickedEventHandler( this.moreObjTypesLink_LinkClicked );
            // 
            // objectTypesTBox
            // 
            resources.ApplyResources( this.objectTypesTBox, "objectTypesTBox" );
            this.objectTypesTBox.BorderStyle = BorderStyle.None;
            this.objectTypesTBox.CausesValidation = false;
            this.objectTypesTBox.Cursor = Cursors.Default;
            this.objectTypesTBox.ForeColor = SystemColors.GrayText;
            this.objectTypesTBox.Name = "objectTypesTBox";
            this.objectTypesTBox.ReadOnly = true;
            this.objectTypesTBox.TabStop = false;
            this.toolTip.SetToolTip( this.objectTypesTBox, resources.GetString( "objectTypesTBox.ToolTip" ) );
            this.objectTypesTBox.Enter += new EventHandler( this.objectTypesTBox_Enter );
            // 
            // objectTypesLayout
            // 
            resources.ApplyResources( this.objectTypesLayout, "objectTypesLayout" );
            this.objectTypesLayout.Controls.Add( this.panel3, 3, 0 );
            this.objectTypesLayout.Controls.Add( this.panel2, 2, 0 );
            this.objectTypesLayout.Controls.Add( this.panel1, 1, 0 );
            this.objectTypesLayout.Controls.Add( this.knownObjectTypesPanel, 0, 0 );
            this.objectTypesLayout.Name = "objectTypesLayout";
            this.toolTip.SetToolTip( this.objectTypesLayout, resources.GetString( "objectTypesLayout.ToolTip" ) );
            // 
            // panel3
            // 
            resources.ApplyResources( this.panel3, "panel3" );
            this.panel3.Controls.Add( this.computersChk );
            this.panel3.Name = "panel3";
            this.toolTip.SetToolTip( this.panel3, resources.GetString( "panel3.ToolTip" ) );
            // 
            // computersChk
            // 
            resources.ApplyResources( this.computersChk, "computersChk" );
            this.computersChk.Name = "computersChk";
            this.toolTip.SetToolTip( this.computersChk, resources.GetString( "computersChk.ToolTip" ) );
            this.computersChk.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            resources.ApplyResources( this.panel2, "panel2" );
            this.panel2.Controls.Add( this.contactsChk );
            this.panel2.Name = "panel2";
            this.toolTip.SetToolTip( this.panel2, resources.GetString( "panel2.ToolTip" ) );
            // 
            // contactsChk
            // 
            resources.ApplyResources( this.contactsChk, "contactsChk" );
            this.contactsChk.Name = "contactsChk";
            this.toolTip.SetToolTip( this.contactsChk, resources.GetString( "contactsChk.ToolTip" ) );
            this.contactsChk.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources( this.panel1, "panel1" );
            this.panel1.Controls.Add( this.groupsChk );
            this.panel1.Controls.Add( this.securityChk );
            this.panel1.Controls.Add( this.distributionChk );
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip( this.panel1, resources.GetString( "panel1.ToolTip" ) );
            // 
            // groupsChk
            // 
            resources.ApplyResources( this.groupsChk, "groupsChk" );
            this.groupsChk.Name = "groupsChk";
            this.toolTip.SetToolTip( this.groupsChk, resources.GetString( "groupsChk.ToolTip" ) );
            this.groupsChk.UseVisualStyleBackColor = true;
            // 
            // securityChk
            // 
            resources.ApplyResources( this.securityChk, "securityChk" );
            this.securityChk.Name = "securityChk";
            this.toolTip.SetToolTip( this.securityChk, resources.GetString( "securityChk.ToolTip" ) );
            this.securityChk.UseVisualStyleBackColor = true;
            // 
            // distributionChk
            // 
            resources.ApplyResources( this.distributionChk, "distributionChk" );
            this.distributionChk.Name = "distributionChk";
            this.toolTip.SetToolTip( this.distributionChk, resources.GetString( "distributionChk.ToolTip" ) );
            this.distributionChk.UseVisualStyleBackColor = true;
            // 
            // knownObjectTypesPanel
            // 
            resources.ApplyResources( this.knownObjectTypesPanel, "knownObjectTypesPanel" );
            this.knownObjectTypesPanel.Controls.Add( this.usersChk );
            this.knownObjectTypesPanel.Controls.Add( this.usersEnabledChk );
            this.knownObjectTypesPanel.Controls.Add( this.usersDisabledChk );
            this.knownObjectTypesPanel.Name = "knownObjectTypesPanel";
            this.toolTip.SetToolTip( this.knownObjectTypesPanel, resources.GetString( "knownObjectTypesPanel.ToolTip" ) );
            // 
            // usersChk
            // 
            resources.ApplyResources( this.usersChk, "usersChk" );
            this.usersChk.Name = "usersChk";
            this.toolTip.SetToolTip( this.usersChk, resources.GetString( "usersChk.ToolTip" ) );
            this.usersChk.UseVisualStyleBackColor = true;
            // 
            // usersEnabledChk
            // 
            resources.ApplyResources( this.usersEnabledChk, "usersEnabledChk" );
            this.usersEnabledChk.Name = "usersEnabledChk";
            this.toolTip.SetToolTip( this.usersEnabledChk, resources.GetString( "usersEnabledChk.ToolTip" ) );
            this.usersEnabledChk.UseVisualStyleBackColor = true;
            // 
            // usersDisabledChk
            // 
            resources.ApplyResources( this.usersDisabledChk, "usersDisabledChk" );
            this.usersDisabledChk.Name = "usersDisabledChk";
            this.toolTip.SetToolTip( this.usersDisabledChk, resources.GetString( "usersDisabledChk.ToolTip" ) );
            this.usersDisabledChk.UseVisualStyleBackColor = true;
            // 
            // ldapFilterChk
            // 
            resources.ApplyResources( this.ldapFilterChk, "ldapFilterChk" );
            this.ldapFilterChk.Name = "ldapFilterChk";
            this.toolTip.SetToolTip( this.ldapFilterChk, resources.GetString( "ldapFilterChk.ToolTip" ) );
            this.ldapFilterChk.UseVisualStyleBackColor = true;
            // 
            // ldapFilterPanel
            // 
            resources.ApplyResources( this.ldapFilterPanel, "ldapFilterPanel" );
            this.ldapFilterPanel.Controls.Add( this.filterExamplesLink );
            this.ldapFilterPanel.Controls.Add( this.ldapFilterTbox );
            this.ldapFilterPanel.Controls.Add( this.filterLabel );
            this.ldapFilterPanel.Name = "ldapFilterPanel";
            this.toolTip.SetToolTip( this.ldapFilterPanel, resources.GetString( "ldapFilterPanel.ToolTip" ) );
            // 
            // filterExamplesLink
            // 
            resources.ApplyResources( this.filterExamplesLink, "filterExamplesLink" );
            this.filterExamplesLink.LinkColor = Color.FromArgb( 100, 139, 203 );
            this.filterExamplesLink.Name = "filterExamplesLink";
            this.filterExamplesLink.TabStop = true;
            this.toolTip.SetToolTip( this.filterExamplesLink, resources.GetString( "filterExamplesLink.ToolTip" ) );
            // 
            // ldapFilterTbox
            // 
            resources.ApplyResources( this.ldapFilterTbox, "ldapFilterTbox" );
            this.ldapFilterTbox.Name = "ldapFilterTbox";
            this.ldapFilterTbox.ServiceSchema = null;
            this.toolTip.SetToolTip( this.ldapFilterTbox, resources.GetString( "ldapFilterTbox.ToolTip" ) );
            // 
            // filterLabel
            // 
            resources.ApplyResources( this.filterLabel, "filterLabel" );
            this.filterLabel.Name = "filterLabel";
            this.toolTip.SetToolTip( this.filterLabel, resources.GetString( "filterLabel.ToolTip" ) );
            // 
            // allowPendingDisplayCheckBox
            // 
            resources.ApplyResources( this.allowPendingDisplayCheckBox, "allowPendingDisplayCheckBox" );
            this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
            this.toolTip.SetToolTip( this.allowPendingDisplayCheckBox, resources.GetString( "allowPendingDisplayCheckBox.ToolTip" ) );
            this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowPendingDisplayLabel
            // 
            resources.ApplyResources( this.allowPendingDisplayLabel, "allowPendingDisplayLabel" );
            this.allowPendingDisplayLabel.ForeColor = SystemColors.GrayText;
            this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
            this.toolTip.SetToolTip( this.allowPendingDisplayLabel, resources.GetString( "allowPendingDisplayLabel.ToolTip" ) );
            // 
            // objectTypesChk
            // 
            resources.ApplyResources( this.objectTypesChk, "objectTypesChk" );
            this.objectTypesChk.Name = "objectTypesChk";
            this.toolTip.SetToolTip( this.objectTypesChk, resources.GetString( "objectTypesChk.ToolTip" ) );
            this.objectTypesChk.UseVisualStyleBackColor = true;
            // 
            // specificDnPanel
            // 
            resources.ApplyResources( this.specificDnPanel, "specificDnPanel" );
            this.specificDnPanel.Controls.Add( this.specificDnExamplesLink );
            this.specificDnPanel.Controls.Add( this.specificDnTBox );
            this.specificDnPanel.Controls.Add( this.specificDnLabel );
            this.specificDnPanel.Name = "specificDnPanel";
            this.toolTip.SetToolTip( this.specificDnPanel, resources.GetString( "specificDnPanel.ToolTip" ) );
            // 
            // specificDnExamplesLink
            // 
            resources.ApplyResources( this.specificDnExamplesLink, "specificDnExamplesLink" );
            this.specificDnExamplesLink.LinkColor = Color.FromArgb( 100, 139, 203 );
            this.specificDnExamplesLink.Name = "specificDnExamplesLink";
            this.specificDnExamplesLink.TabStop = true;
            this.toolTip.SetToolTip( this.specificDnExamplesLink, resources.GetString( "specificDnExamplesLink.ToolTip" ) );
            // 
            // specificDnTBox
            // 
            resources.ApplyResources( this.specificDnTBox, "specificDnTBox" );
            this.specificDnTBox.Name = "specificDnTBox";
            this.specificDnTBox.ServiceSchema = null;
            this.toolTip.SetToolTip( this.specificDnTBox, resources.GetString( "specificDnTBox.ToolTip" ) );
            // 
            // specificDnLabel
            // 
            resources.ApplyResources( this.specificDnLabel, "specificDnLabel" );
            this.specificDnLabel.Name = "specificDnLabel";
            this.toolTip.SetToolTip( this.specificDnLabel, resources.GetString( "specificDnLabel.ToolTip" ) );
            // 
            // specificDnChk
            // 
            resources.ApplyResources( this.specificDnChk, "specificDnChk" );
            this.specificDnChk.Name = "specificDnChk";
            this.toolTip.SetToolTip( this.specificDnChk, resources.GetString( "specificDnChk.ToolTip" ) );
            this.specificDnChk.UseVisualStyleBackColor = true;
            // 
            // promptLabel
            // 
            resources.ApplyResources( this.promptLabel, "promptLabel" );
            this.promptLabel.Name = "promptLabel";
            this.toolTip.SetToolTip( this.promptLabel, resources.GetString( "promptLabel.ToolTip" ) );
            // 
            // bs
            // 
            this.bs.AllowNew = false;
            // 
            // DnStringEditorView
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add( this.containerPanel );
            this.Controls.Add( this.promptLabel );
            this.Name = "DnStringEditorView";
            this.toolTip.SetToolTip( this, resources.GetString( "$this.ToolTip" ) );
            this.containerPanel.ResumeLayout( false );
            this.containerPanel.PerformLayout();
            this.objectTypesPanel.ResumeLayout( false );
            this.objectTypesPanel.PerformLayout();
            this.objectTypesLayout.ResumeLayout( false );
            this.panel3.ResumeLayout( false );
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout( false );
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout( false );
            this.panel1.PerformLayout();
            this.knownObjectTypesPanel.ResumeLayout( false );
            this.knownObjectTypesPanel.PerformLayout();
            this.ldapFilterPanel.ResumeLayout( false );
            this.ldapFilterPanel.PerformLayout();
            this.specificDnPanel.ResumeLayout( false );
            this.specificDnPanel.PerformLayout();
            ((ISupportInitialize)this.bs).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", MessageId = "System.EventArgs", Justification = "\"resizer\" parameters should not be removed either works or not for designer generated code", Scope = "member", Target = "Daldalio.Adaxes.Web.UI.Configuration.UserInterface.Controls.SectionFieldParams.DnString.DnStringEditorView.moreObjTypesLink_LinkClicked(System.Object,System.Windows.Forms.LinkLabelLinkClickedEventArgs):System.Void" )]
        private void moreObjTypesLink_LinkClicked( object sender, LinkLabelLinkClickedEventArgs arg )
        {
            using( var dialog = new SelectObjectTypesDialog() )
            {
                var objTypes = DataFactory.GetObjectTypes( this.propertyName );
                if( objTypes.Length < 1 )
                    objTypes = defaultTypes.ToArray();

                var data = new DialogData
                {
                    AdmService = WebInterfaceConfigurationManager.Instance.GetService( this.presenter.ConfigurationType, e => { } ),
                    ConfigType = this.presenter.ConfigurationType,
                    DefaultObjectTypes = objTypes,
                    ExcludeObjectTypes = excludeTypes,
                    SelectedObjectTypes = this.presenter.Model.ObjectTypes
                };
                dialog.SetData( data );
                dialog.AllowEmptySelection = true;

                var result = dialog.ShowDialog( this );
                if( result != DialogResult.OK )
                    return;

                this.presenter.Model.ObjectTypes = dialog.GetData();
            }
        }

        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", MessageId = "System.EventArgs", Justification = "\"resizer\" parameters should not be removed either works or not for designer generated code", Scope = "member", Target = "Daldalio.Adaxes.Web.UI.Configuration.UserInterface.Controls.SectionFieldParams.DnString.DnStringEditorView.objectTypesTBox_Enter(System.Object,System.EventArgs):System.Void" )]
        private void objectTypesTBox_Enter( object sender, EventArgs e )
        {
            this.objectTypesTBox.HideCaret();
        }
    }
}
