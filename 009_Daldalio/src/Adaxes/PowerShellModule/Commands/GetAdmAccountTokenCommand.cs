/*
 * Provides the Get-AdmAccountToken cmdlet. It exposes Identity and Name to its executor through
 * explicit interface members backed by BaseCommand's parameter storage.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;

    [Cmdlet(VerbsCommon.Get, "AdmAccountToken")]
    public class GetAdmAccountTokenCommand : BaseCommand, IGetAdmAccountTokenCommand
    {
        #region IGetAdmAccountTokenCommand members
        
        object IIdentityCommand.Identity
        {
            get { return Identity; }
        }

        string IIdentityCommand.Partition
        {
            // This command has no partition parameter, so identity resolution always receives null
            // here.
            get { return null; }
        }

        string IGetAdmAccountTokenCommand.Name
        {
            get { return Name; }
        }

        #endregion

        protected override CommandExecutor CreateExecutor()
        {
            return new GetAdmAccountTokenCommandExecutor(this);
        }

        /// <summary>
        /// Identity is mandatory, binds from pipeline input and rejects null. The executor runs
        /// once for each piped value.
        /// </summary>
        [ValidateNotNull]
        [Parameter(ValueFromPipeline=true, Position=0, Mandatory=true)]
        public object Identity
        {
            get { return GetParameter<object>("Identity", null); }
            set { SetParameter("Identity", value); }
        }

        [Parameter]
        public string Name
        {
            get { return GetParameter<string>("Name", null); }
            set { SetParameter("Name", value); }
        }
    }
}
