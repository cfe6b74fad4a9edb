namespace Daldalio.Adaxes.Web.Home
{
    using System;
    using System.Text;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents an operation for enabling users' accounts available in Adaxes web interface.
    /// </summary>
    public class EnableAccountHomeAction : TargetObjectSimpleHomeAction
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableAccountHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to use some of the configured Adaxes schema objects because of insufficient access rights.</exception>
        public EnableAccountHomeAction(EnableAccountHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableAccountHomeAction"/> class with the specified 
        /// id, name and target selection info.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        internal EnableAccountHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
            : base(id, name, targetObjectSelectionInfo)
        { }
        #endregion

        #region properties

        /// <summary>
        /// Gets the title of the action-specific home action UI control.
        /// </summary>
        public override string SelectTargetObjectControlTitle
        {
            get
            {
                if (this.AllowMultipleSelection)
                {
                    return Strings.SelectUsersToEnable;
                }
                else
                {
                    return Strings.SelectUserToEnable;
                }
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets this action's LDAP filter for searching objects while selecting the target objects.
        /// </summary>
        /// <returns>A string containing an LDAP filter.</returns>
        protected override string GetActionSpecificSearchObjectFilter()
        {
            StringBuilder filter = new StringBuilder();
            // Matches user accounts whose userAccountControl has the ACCOUNTDISABLE bit set, so
            // only disabled accounts are offered for enabling.
            filter.Append("(&");
            filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", Daldalio.Adaxes.Interop.SAM_OBJECTS.SAM_USER_OBJECT));
            filter.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", (int)Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE));
            filter.Append(")");

            return filter.ToString();
        }

        /// <summary>
        /// Executes the action's operation.
        /// </summary>
        /// <param name="targetObject">The target object on which the operation is to be performed.</param>
        /// <returns>An <see cref="OperationResult"/> that represents the result of the operation.</returns>
        public override OperationResult Execute(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The text output of the call is ignored; only the OperationResult is returned.
            string result;
            return AdsiHelper.EnableAccount(targetObject, out result);
        }
        #endregion
    }
}
