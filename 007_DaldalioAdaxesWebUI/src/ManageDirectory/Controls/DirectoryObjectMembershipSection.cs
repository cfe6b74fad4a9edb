/*
 * Base for page sections that show a membership grid. When the section pane is populated, it
 * builds the child control through the abstract CreateMembershipInfoControl. It points the control
 * at the group-membership selection dialog and adds pane CSS classes. The membershipInfoControl
 * field is null until PopulateSectionPane runs. For that reason InitSection, MakeForPrintView and
 * the MembershipInfoControl property call EnsureChildControls before using it. On init it also
 * asks a Skeleton master page not to auto-update its info panel.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public abstract class DirectoryObjectMembershipSection: DirectoryObjectCustomSection
    {
        private const string cssClass = "membershipSection";

        private MembershipInfoControl membershipInfoControl;

        protected abstract MembershipInfoControl CreateMembershipInfoControl();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The 'as' cast means pages with any other master, or none, skip this setting without
            // error.
            Skeleton master = this.Page.Master as Skeleton;
            if (master != null)
            {
                master.DoNotAutoUpdateInfoPanel = true;
            }
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
        }

        protected override void PopulateSectionPane()
        {
            base.PopulateSectionPane();
            membershipInfoControl = CreateMembershipInfoControl();
            // A fixed ID keeps the child's client IDs, and with them its posted values, the same
            // across requests.
            membershipInfoControl.ID = "MICtrl";
            SectionPane.Controls.Add(membershipInfoControl);
            membershipInfoControl.AddDialogUrl = "~/SelectGroupMembershipObject.aspx";
            // AddCssClass appends to the control's existing classes, so the control's own default
            // panel classes are kept.
            membershipInfoControl.GridViewPanelCssClass =
                HtmlUtils.AddCssClass(membershipInfoControl.GridViewPanelCssClass, "pane-content");
            membershipInfoControl.FooterPanelCssClass =
                HtmlUtils.AddCssClass(membershipInfoControl.FooterPanelCssClass, "pane-footer");
        }

        public override void InitSection(DirectoryObjectInfo targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }
            EnsureChildControls();
            // The path is stored as a string in the control's view state and is later sent to the
            // add dialog as its path parameter.
            membershipInfoControl.TargetObjectPath = targetObject.Path.ToString();
        }

        public override void MakeForPrintView()
        {
            EnsureChildControls();
            membershipInfoControl.ForPrintView = true;
        }

        /// <summary>
        /// Subclasses use this property, not the field, from Configure, so the control exists even
        /// if Configure runs before the pane is built.
        /// </summary>
        protected MembershipInfoControl MembershipInfoControl
        {
            get
            {
                EnsureChildControls();
                return membershipInfoControl;
            }
        }

        public void HideAddRemoveButtons()
        {
            this.MembershipInfoControl.HideAddRemoveButtons();
        }
    }
}
