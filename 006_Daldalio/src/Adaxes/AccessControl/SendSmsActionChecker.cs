using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks access to the SMS gateway.
    /// </summary>
    public class SendSmsActionChecker : ExtendedRightCommandChecker
    {
        /// <inheritdoc/>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }


            return command.Action is IAdmSendSmsAction;
        }


        /// <inheritdoc/>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Uses the target's path for the extended-right check unless the target is a domain.
            var objectToSendSms = command.TargetObject.ObjectInfo.Path;

            // A domain target is checked against the SMS settings container instead of the domain
            // itself.
            if (objectToSendSms.PathType == AdsPathType.ServerRoot)
            {
                // check if user has the extended right to send out SMS
                // on "SMS Settings" in Adaxes container.

                objectToSendSms = BackendInfo.GetContainerPath("SmsSettings");
            }

            EnsureExtendedRightGranted(command, objectToSendSms, ExtendedRights.SendSms);
        }


        /// <inheritdoc/>
        protected override void Postprocess(ICommand command)
        {
        }
    }
}
