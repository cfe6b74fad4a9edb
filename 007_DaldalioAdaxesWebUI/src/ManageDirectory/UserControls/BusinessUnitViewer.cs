/*
 * Displays a business unit and lists its members in a grid that searches the whole subtree.
 * Membership is turned into a search filter only on the first load; postbacks keep the grid's
 * earlier filter. When the unit has no members, the grid is pointed at the unit itself with a
 * filter that matches nothing. When there are more members than the grid's size limit, a warning
 * is shown on the page.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using System.Globalization;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Pages;
    using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
    using Daldalio.Adaxes.Web.Utils;

    using MessageType = Daldalio.Adaxes.MessageType;

    /// <summary>
    /// UI provides business unit viewer control.
    /// </summary>
    /// <devdoc>
    /// UI provides business unit viewer control.
    /// </devdoc>
    public class BusinessUnitViewer : DirectoryObjectViewer
    {
        protected SimpleDirectoryObjectHeader BusinessUnitHeader;

        protected DirectoryGridView Grid;

        protected override DirectoryObjectHeader Header
        {
            get
            {
                return this.BusinessUnitHeader;
            }
        }

        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get
            {
                // Returns null because this viewer has no details view of its own.
                return null;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.Grid.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // set search filter only during first load
            if (!this.IsPostBack)
            {
                // The grid's size limit serves both as the cap passed to the filter builder and as
                // the number quoted in the warning. For example, a limit of 500 with more members
                // than that produces a warning that shows 500.
                int maxDisplayedMembers = this.Grid.SizeLimit;
                bool hasMoreEntriesThanMaxDisplayed;
                this.Grid.SearchFilter = AdsiHelper.GetSearchFilterForBusinessUnitMembers(this.TargetObject.AdmObject, maxDisplayedMembers, out hasMoreEntriesThanMaxDisplayed);

                // if there are no members (empty filter was returned) - use a filter that matches no objects
                if (string.IsNullOrEmpty(this.Grid.SearchFilter))
                {
                    this.Grid.BaseObjectPath = this.TargetObject.Path.ToString();
                    // Negating (objectClass=*) gives a filter that no entry matches, so the grid
                    // shows an empty list under the unit's own path instead of searching with an
                    // empty filter.
                    this.Grid.SearchFilter = FilterBuilder.CreateNegation("(objectClass=*)");
                }
                else
                {
                    // set to null so it's not used when searching
                    this.Grid.BaseObjectPath = null;
                }

                if (hasMoreEntriesThanMaxDisplayed)
                {
                    string messageText = string.Format(
                        CultureInfo.CurrentCulture, 
                        global::Resources.Strings.BusnessUnitTooManyMembersTemplate, 
                        maxDisplayedMembers);

                    OperationResult warning = new OperationResult(messageText, OperationResultType.Warning);

                    // The detailed explanation is attached to the warning as an inner message of
                    // error type.
                    warning.InnerMessages.Add(new Message(MessageType.Error, global::Resources.Strings.BusnessUnitTooManyMembersDetais));

                    ((IPage)this.Page).DisplayResult(warning);
                }
            }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            this.Grid.MakeForPrintView();
            // In print view the grid also stops persisting its data, after the base viewer's own
            // print adjustments.
            this.Grid.PersistData = false;
        }
    }
}
