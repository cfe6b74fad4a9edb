namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;
    
    /// <summary>
    /// Represents user disabling operation executor.
    /// </summary>
    public class DisableUserOperationExecutor : BaseUserOperationExecutor
    {
        #region Public Properties

        /// <summary>
        /// Gets a message that will be displayed on the progress page during processing the row data items.
        /// </summary>
        public override string StatusMessage
        {
            get { return Strings.DisablingAccounts; }
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the operation name template.
        /// </summary>
        protected override string OperationNameTemplate
        {
            get { return Strings.DisableTemplate; }
        }

        /// <summary>
        /// Gets a value indicating whether operation allowed to be performed on the computer object.
        /// If true then can.
        /// </summary>
        protected override bool CanBeExecutedOnComputer
        {
            // Computer rows are accepted as well, not only users.
            get { return true; }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Executes the user operation on the user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>Result of the operation.</returns>
        protected override OperationResult ExecuteUserOperation(IAdmUser user)
        {
            string message;
            // The user is passed through its IAdmTop view; the output message is ignored and only
            // the returned result counts.
            return AdsiHelper.DisableAccount((IAdmTop)user, out message);
        }
        #endregion
    }
}
