using System;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Configurator.AccessControl
{
    /// <summary>
    /// The three checks run in order and stop at the first that grants; the outcome is kept in
    /// Result.
    /// </summary>
    public class CheckModifyConfigurationPermissionOperation : Web.Common.AccessControl.IPrincipalContextOperation
    {
        private readonly Web.Common.Core.IAdaxesServiceProvider adaxesServiceProvider;
        private bool result;

        public CheckModifyConfigurationPermissionOperation(
            Web.Common.Core.IAdaxesServiceProvider adaxesServiceProvider)
        {
            this.adaxesServiceProvider = adaxesServiceProvider;
        }

        /// <summary>
        /// Must run before Result is read, since Result is false until then. A failure to open the
        /// container throws and leaves Result unchanged.
        /// </summary>
        public void Execute(object authenticationData)
        {
            var service = adaxesServiceProvider.GetNearestService();

            var configContainerPath = service.GetWellKnowObjectPath("WebUIConfigurationContainer");

            //open webui configuration container
            IAdmTop configContainer;
            var logonSession = authenticationData as IAdmLogonSession;
            if (logonSession != null)
                configContainer = service.OpenObject(configContainerPath, logonSession, false);
            else
            {
                // Anything that is not a logon session is cast to NetworkCredential; an unrelated
                // type yields null credentials rather than an exception.
                var cred = authenticationData as NetworkCredential;
                configContainer = service.OpenObject(configContainerPath, cred, false);
            }

            //It is not obvious that anyone who can create  
            //a new configuration in the configuration 
            //container, can also modify the settings of 
            //the passed container, but it is more correct 
            //from the Lorverio implementation point of view 
            //(need to use CanPerformOperation in connection 
            //with certain configuration).
            if (IsConfigurationsContainerCanBeModified(configContainer))
            {
                result = true;
                return;
            }

            //Checks if user has enough permissions to 
            //change the common sign in page settings
            if (IsCommonSignInCanBeModified(configContainer))
            {
                result = true;
                return;
            }

            //Checks if user has enough permissions to read 
            //(indirect criterion of permissions to 
            //a configuration) or to change WebUIType 
            //configurations
            if (IsWebUITypeConfigurationCanBeModified(configContainer))
            {
                result = true;
                return;
            }

            // Reached only when none of the three checks grants permission.
            result = false;
        }

        /// <summary>
        /// Only the synchronous Execute is supported.
        /// </summary>
        public Task ExecuteAsync(object authenticationData)
        {
            throw new NotSupportedException();
        }

        public bool Result
        {
            get { return result; }
        }

        private bool IsConfigurationsContainerCanBeModified(IAdmTop configContainer)
        {
            var allowedOpInfo = (IAdmAllowedOperationsInfo)configContainer;
            // Any single creatable type, deletability or modifiable property counts as permission
            // to change the settings.
            if (((string[])allowedOpInfo.ObjectTypesAllowedToCreate).Length != 0)
                return true;
            if (allowedOpInfo.CanBeDeleted(true))
                return true;
            if (((string[])allowedOpInfo.PropertiesAllowedToModify).Length != 0)
                return true;
            return false;
        }

        private bool IsCommonSignInCanBeModified(IAdmTop configContainer)
        {
            var commonSignInAllowedOpInfo = (IAdmAllowedOperationsInfo)((IAdmWebUIConfigurationContainer)configContainer).GetCommonSignInPage();
            // A missing common sign-in page means this grant is unavailable, and the third check
            // still runs.
            if (commonSignInAllowedOpInfo == null)
                return false;

            if (((string[])commonSignInAllowedOpInfo.PropertiesAllowedToModify).Length != 0)
                return true;

            return false;
        }

        private bool IsWebUITypeConfigurationCanBeModified(IAdmTop configContainer)
        {
            var webUITypes = ((IAdmWebUIConfigurationContainer)configContainer).GetWebUITypes();
            if (webUITypes.Length == 0)
                return false;

            // Only the first entry returned by GetWebUITypes is checked; a user with rights only
            // on a later entry is denied.
            var allowedOpInfo = (IAdmAllowedOperationsInfo)webUITypes[0];
            if (allowedOpInfo == null)
                return false;

            // Either form of CanBeDeleted counts, whereas the container check only asks with true.
            if (allowedOpInfo.CanBeDeleted(true) || allowedOpInfo.CanBeDeleted(false))
                return true;

            if (((string[])allowedOpInfo.PropertiesAllowedToModify).Length != 0)
                return true;

            return false;
        }
    }
}
