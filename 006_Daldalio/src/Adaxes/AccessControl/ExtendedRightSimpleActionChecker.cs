using System;
using System.Collections.Generic;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Ldap;
using Iads = Daldalio.Adaxes.Interop.Adsi;
using IadsExchange = Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for simple commands represented by types that have defined mapping to a certain access right.
    /// </summary>
    public class ExtendedRightSimpleActionChecker : ExtendedRightCommandChecker
    {
        /// <summary>
        /// Actions are matched by IsInstanceOfType, so any action implementing a listed interface
        /// uses that right. The first match in enumeration order wins.
        /// </summary>
        private static readonly Dictionary<Guid, Type> extendedRights2ActionTypesMap = new Dictionary<Guid, Type>
        {
            {ExtendedRights.ArchiveHomeDirectory, typeof(Iads.IAdmArchiveHomeDirectoryAction)},
            {ExtendedRights.ExportMailbox, typeof(IadsExchange.IAdmExportExchangeMailboxAction)},
            {ExtendedRights.ResetMultifactorAuthentication, typeof(Iads.IAdmResetMfaAction)},
        };

        /// <summary>
        /// These operations have no dedicated action type. They are recognized by operation name
        /// through IsOperationOfType.
        /// </summary>
        private static readonly Dictionary<Guid, string> extendedRights2OperationNameMap = new Dictionary<Guid, string>
        {
            {ExtendedRights.UserChangePassword, "confirm password"},
            {ExtendedRights.RevokeSignInSessions, "revoke sign in sessions"}
        };

        /// <summary>
        /// Determines whether checker can check the specified command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        /// <returns>
        /// <b>true</b> if checker can check the specified command; otherwise, <b>false</b>.
        /// </returns>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // The type map is checked before the name map. Preprocess uses the same order so that
            // it checks the right whose match CanCheck found.
            foreach (var item in extendedRights2ActionTypesMap)
            {
                if (item.Value.IsInstanceOfType(command.Action))
                    return true;
            }

            foreach (var operation in extendedRights2OperationNameMap)
            {
                if (((Iads.IAdmAction)command.Action).IsOperationOfType((Iads.IAdmTop)command.TargetObject, operation.Value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Checks if there are enough credentials to execute command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            foreach (var item in extendedRights2ActionTypesMap)
            {
                if (item.Value.IsInstanceOfType(command.Action))
                {
                    EnsureExtendedRightGranted(command, item.Key);
                    return;
                }
            }

            foreach (var operation in extendedRights2OperationNameMap)
            {
                if (((Iads.IAdmAction)command.Action).IsOperationOfType((Iads.IAdmTop)command.TargetObject, operation.Value))
                {
                    EnsureExtendedRightGranted(command, operation.Key);
                    return;
                }
            }

            // An action matching neither map is denied.
            FailCommandWithAccessDenied(command);
        }
    }
}
