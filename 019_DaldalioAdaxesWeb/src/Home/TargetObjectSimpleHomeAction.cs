namespace Daldalio.Adaxes.Web.Home
{
    using System;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;

    /// <summary>
    /// Represents a base home page action that operates with one requested in advance object.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public abstract class TargetObjectSimpleHomeAction : TargetObjectHomeAction
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetObjectSimpleHomeAction"/> class with the specified id, name and target selection info.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        protected TargetObjectSimpleHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
            : base(id, name, targetObjectSelectionInfo)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetObjectSimpleHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        protected TargetObjectSimpleHomeAction(TargetObjectHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        { }
        #endregion

        #region properties

        /// <summary>
        /// Gets the confirmation message when clicking this action's link.
        /// </summary>
        public override string HomePageLinkConfirmation
        {
            get
            {
                // The confirmation goes on the link only when the target is auto-selected, because
                // then the click itself runs the operation.
                if (this.TargetObjectSelectionInfo.IsObjectAutoSelected)
                {
                    return this.Confirmation;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the path to this home action's UI operation performing control.
        /// </summary>
        public override string ControlPath
        {
            get
            {
                return "~/Home/UserControls/TargetObjectSimpleHomeActionControl.ascx";
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Executes the action's operation.
        /// </summary>
        /// <param name="targetObject">The target object, e.g. the target object for copy object home action, 
        /// new parent object for move object home action, etc.</param>
        /// <returns>An <see cref="OperationResult"/> that represents the result of the operation.</returns>
        public abstract OperationResult Execute(IAdmTop targetObject);
        #endregion
    }
}
