namespace Daldalio.Adaxes.Web.Home
{
    using System;

    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.Search;

    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

    /// <summary>
    /// Represents an operation for group membership manage menu available in the Adaxes web interface. 
    /// </summary>
    public class ManageGroupMembershipHomeAction : HomeAction
    {
        #region variables

        private GroupSelectionInfo groupSelection;
        private bool allowEditing;
        private string ldapFilter;
        private SearchObjectTypes objectTypes;
        private MemberFilterSelection filterSelection;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageGroupMembershipHomeAction"/> class with the specified id, name and group selection info.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="groupSelection">The group selection.</param>
        public ManageGroupMembershipHomeAction(Guid id, string name, GroupSelectionInfo groupSelection)
            : base(id, name)
        {
            // This constructor leaves editing off, the LDAP filter null and the object types and
            // filter selection at their defaults.
            if (groupSelection == null)
            {
                throw new ArgumentNullException("groupSelection");
            }

            this.groupSelection = groupSelection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageGroupMembershipHomeAction"/> class with the specified home action element and context.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        public ManageGroupMembershipHomeAction(ManageGroupMembershipHomeActionElement actionElement, IHttpContext context)
            : base(actionElement)
        {
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.groupSelection = new GroupSelectionInfo(actionElement.GroupSelectionInfo, context);
            // Parameters is read without a null check, so a missing element throws
            // NullReferenceException here.
            this.allowEditing = actionElement.Parameters.AllowEditing;
            this.ldapFilter = actionElement.Parameters.LdapFilter;
            this.objectTypes = actionElement.Parameters.ObjectType;
            this.filterSelection = actionElement.Parameters.FilterSelection;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the confirmation message when clicking this action's link.
        /// </summary>
        public override string HomePageLinkConfirmation
        {
            // Membership management never asks for confirmation on the link, since clicking only
            // opens the management control.
            get { return null; }
        }

        /// <summary>
        /// Gets the path to the action-specific home action UI control.
        /// </summary>
        public override string ControlPath
        {
            get
            {
                return "~/Home/UserControls/ManageGroupMembershipHomeActionControl.ascx";
            }
        }

        /// <summary>
        /// Gets the action's group selection.
        /// </summary>
        public GroupSelectionInfo GroupSelection
        {
            get { return this.groupSelection; }
        }

        /// <summary>
        /// Gets a value indicating whether the group membership manage pages are allowed.
        /// </summary>
        public bool AllowEditing
        {
            get { return this.allowEditing; }
        }

        /// <summary>
        /// Gets the LDAP filter.
        /// </summary>
        public string LdapFilter
        {
            get { return this.ldapFilter; }
        }

        /// <summary>
        /// Gets the LDAP object types.
        /// </summary>
        public SearchObjectTypes ObjectTypes
        {
            get { return this.objectTypes; }
        }

        /// <summary>
        /// Gets the default filter for group membership manage pages.
        /// </summary>
        public MemberFilterSelection FilterSelection
        {
            get { return this.filterSelection; }
        }
        #endregion
    }
}
