/*
 * Reads account tokens of a resolved user. It writes either all of the user's tokens or one token
 * selected by the Name parameter.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using Daldalio.Adaxes.AccessControl;
    using Daldalio.Adaxes.PowerShellModule.Directory;

    internal class GetAdmAccountTokenCommandExecutor : AccountTokenCommandExecutorBase<IGetAdmAccountTokenCommand>
    {
        public GetAdmAccountTokenCommandExecutor(IGetAdmAccountTokenCommand command)
            : base(command)
        {

        }

        protected override bool ShouldProcess(ADUser obj)
        {
            // Reading tokens changes nothing, so every resolved user is processed without a
            // confirmation check.
            return true;
        }

        protected override void ProcessRecordCore(IAccountTokenOps tokenOps)
        {
            // A null or empty Name selects all tokens. The array is enumerated, so each token
            // becomes a separate pipeline object.
            if (string.IsNullOrEmpty(Command.Name))
            {
                AccountToken[] tokens = tokenOps.GetAllTokens();
                Command.WriteObject(tokens, true);
            }
            else
            {
                AccountToken token = tokenOps.GetToken(Command.Name);
                // A single token is written without enumeration.
                Command.WriteObject(token, false);
            }
        }
    }

}
