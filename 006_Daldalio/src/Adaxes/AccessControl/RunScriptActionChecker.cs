/*
 * Restricts commands whose action is a run-script action: CanCheck selects only those commands,
 * and Preprocess has the base checker require the RunScript extended right on the configuration
 * container. Postprocess does nothing.
 */
using System;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks that the right to run scripts is granted for script actions.
    /// </summary>
    public class RunScriptActionChecker : ExtendedRightCommandChecker
    {
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
                    throw new ArgumentNullException(nameof(command));
            // Any other action type is left to other checkers.
            return command.Action is IAdmRunScriptAction;
        }

        protected override void Postprocess(ICommand command)
        {
        }

        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // The path checked is the configuration container from BackendInfo, not a path taken
            // from the command.
            EnsureExtendedRightGranted(command,
                BackendInfo.Instance.ConfigurationContainerPath, ExtendedRights.RunScript);
        }
    }
}
