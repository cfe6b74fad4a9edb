namespace Daldalio.Adaxes.Web.Home
{
    using System;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents an operation for deleting objects available in Adaxes web interface.
    /// </summary>
    public class DeleteObjectHomeAction : TargetObjectSimpleHomeAction
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteObjectHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to use some of the configured Adaxes schema objects because of insufficient access rights.</exception>
        public DeleteObjectHomeAction(TargetObjectHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteObjectHomeAction"/> class with the specified 
        /// id, name and target selection info.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        internal DeleteObjectHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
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
                    return Strings.SelectObjectsToDelete;
                }
                else
                {
                    return Strings.SelectObjectToDelete;
                }
            }
        }
        #endregion

        #region methods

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

            // The textual result of the delete is not used; callers get only the OperationResult.
            string result;
            return AdsiHelper.DeleteObject(targetObject, out result);
        }
        #endregion
    }
}
