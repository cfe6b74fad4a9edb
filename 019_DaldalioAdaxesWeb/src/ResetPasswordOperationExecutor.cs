using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides the simple password reset operation, without any additional dialogs.
        /// Used in the <see cref="DirectoryGridView"/> to execute "reest password" action.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="ResetPasswordOperationExecutorDialog"/> as a confirmation dialog.
        /// </remarks>
        public class ResetPasswordOperationExecutor : BaseUserOperationExecutor
        {
            /// <summary>
            /// Kept for every user the run processes. The options come from the confirmation
            /// dialog.
            /// </summary>
            private readonly string newPassword;
            private readonly ResetPasswordOptions resetPasswordOptions;
            private bool isTemplateUsed;

            /// <summary>
            /// Initializes a new instance of the <see cref="ResetPasswordOperationExecutor"/> class.
            /// </summary>
            /// <param name="newPassword">The new password.</param>
            /// <param name="isTemplateUsed">True, if "password &amp; notification templates" were selected, false otherwise.</param>
            /// <param name="resetPasswordOptions">The <see cref="ResetPasswordOptions"/> object, constructed through the
            /// <see cref="ResetPasswordOperationExecutorDialog"/> confirmation dialog.</param>
            public ResetPasswordOperationExecutor(string newPassword, bool isTemplateUsed, ResetPasswordOptions resetPasswordOptions)
            {
                this.newPassword = newPassword;
                this.isTemplateUsed = isTemplateUsed;
                this.resetPasswordOptions = resetPasswordOptions;
            }

            public override string StatusMessage
            {
                get
                {
                    return Strings.ResettingPassword;
                }
            }

            protected override string OperationNameTemplate
            {
                get
                {
                    return Strings.ResetPasswordTemplate;
                }
            }

            /// <summary>
            /// Executes specified <paramref name="user"/>.
            /// </summary>
            /// <param name="user">The <see cref="IAdmUser"/>.</param>
            protected override OperationResult ExecuteUserOperation(IAdmUser user)
            {
                string passwordAndNotificationFileLocation;

                // The password manager takes the general directory interface, so the user is
                // passed as IAdmTop.
                IAdmTop objectToPassToTemplate = (IAdmTop)user;
                AdmObjectPasswordManager passwordMgr = new AdmObjectPasswordManager(this.View.Context);
                // The file location output is not used by this grid action.
                OperationResult result = passwordMgr.ResetPassword(objectToPassToTemplate, this.newPassword, this.resetPasswordOptions,
                    this.isTemplateUsed, out passwordAndNotificationFileLocation);

                return result;
            }
        }
    }
}
