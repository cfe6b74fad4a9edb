/*
 * Creates an account token for a user chosen by the base class. It first confirms through
 * ShouldProcess with the user's ADS path, then creates the token with the command's name,
 * description and optional expiry. It warns the caller to store the token and writes the token as
 * one object.
 */
using System.Management.Automation;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Resources;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    internal class NewAdmAccountTokenCommandExecutor : AccountTokenCommandExecutorBase<INewAdmAccountTokenCommand>
    {
        public NewAdmAccountTokenCommandExecutor(INewAdmAccountTokenCommand command) : base(command)
        {
        }

        protected override bool ShouldProcess(ADUser obj)
        {
            return Command.ShouldProcess(obj.AdsPath.Path, "Create account token");
        }

        protected override void ProcessRecordCore(IAccountTokenOps tokenOps)
        {
            var token = tokenOps.CreateToken(Command.Name, Command.Description,
                Command.ExpiresAt == null ? null : (System.DateTime?)Command.ExpiresAt.Value.ToUniversalTime());

            Command.WriteWarning(Strings.WarningStoreAccountToken);
            Command.WriteObject(token, false);
        }
    }
}
