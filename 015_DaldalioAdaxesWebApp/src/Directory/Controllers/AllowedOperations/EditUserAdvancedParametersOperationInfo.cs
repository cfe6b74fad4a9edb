/*
 * Carries the modifyUserAdvancedParams operation with six read-only flags, each telling whether
 * one group of advanced user settings may be changed. The flags are fixed at construction and only
 * read afterwards.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class EditUserAdvancedParametersOperationInfo : DirectoryObjectOperationInfo
    {
        private readonly bool canChangeUserParameters;
        private readonly bool canChangeRemoteAccessPermission;
        private readonly bool canChangeCallerId;
        private readonly bool canChangeCallbackOptions;
        private readonly bool canChangeStaticIP;
        private readonly bool canChangeStaticRoutes;

        /// <summary>
        /// The flags are stored exactly as computed by the caller. In the controller, a flag that
        /// covers several attributes is true only when every one of them is allowed.
        /// </summary>
        public EditUserAdvancedParametersOperationInfo(
            bool canChangeUserParameters,
            bool canChangeRemoteAccessPermission,
            bool canChangeCallerId,
            bool canChangeCallbackOptions,
            bool canChangeStaticIP,
            bool canChangeStaticRoutes)
            : base(ModifyUserAdvancedParams)
        {
            this.canChangeUserParameters = canChangeUserParameters;
            this.canChangeRemoteAccessPermission = canChangeRemoteAccessPermission;
            this.canChangeCallerId = canChangeCallerId;
            this.canChangeCallbackOptions = canChangeCallbackOptions;
            this.canChangeStaticIP = canChangeStaticIP;
            this.canChangeStaticRoutes = canChangeStaticRoutes;
        }

        public bool CanChangeUserParameters
        {
            get { return canChangeUserParameters; }
        }

        public bool CanChangeRemoteAccessPermission
        {
            get { return canChangeRemoteAccessPermission; }
        }

        /// <summary>
        /// The controller sets this only when both msNPCallingStationID and
        /// msNPSavedCallingStationID are modifiable.
        /// </summary>
        public bool CanChangeCallerId
        {
            get { return canChangeCallerId; }
        }

        public bool CanChangeCallbackOptions
        {
            // The controller requires three attributes for this flag: msRADIUSCallbackNumber,
            // msRASSavedCallbackNumber and msRADIUSServiceType.
            get { return canChangeCallbackOptions; }
        }

        public bool CanChangeStaticIP
        {
            get { return canChangeStaticIP; }
        }

        public bool CanChangeStaticRoutes
        {
            get { return canChangeStaticRoutes; }
        }
    }
}
