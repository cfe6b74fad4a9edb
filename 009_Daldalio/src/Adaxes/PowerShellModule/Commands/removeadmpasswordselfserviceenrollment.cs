/*
 * Defines the Remove-AdmPasswordSelfServiceEnrollment cmdlet, which stores Identity, Partition and
 * PassThru with SetParameter and reads them back with GetParameter. CreateExecutor hands the
 * cmdlet itself to a RemoveAdmPasswordSelfServiceEnrollmentExecutor, and the values are exposed
 * through the explicit IIdentityCommand and IRemoveAdmPasswordSelfServiceEnrollment members.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Remove, "AdmPasswordSelfServiceEnrollment", SupportsShouldProcess = true)]
    public class RemoveAdmPasswordSelfServiceEnrollment: BaseCommand, IRemoveAdmPasswordSelfServiceEnrollment
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new RemoveAdmPasswordSelfServiceEnrollmentExecutor(this);
        }

        /// <summary>
        /// Identity comes from the pipeline or as the first positional argument, so piped objects
        /// bind here one at a time.
        /// </summary>
        [Parameter(ParameterSetName = "Identity", Position = 0, ValueFromPipeline = true, Mandatory = true)]
        [ValidateNotNull]
        public object Identity
        {
            get { return GetParameter<object>("Identity", null); }
            set
            {
                SetParameter("Identity", value);
            }
        }

        /// <summary>
        /// Partition belongs to the Identity set, while PassThru names no set and binds together
        /// with it.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        [ValidateNotNullOrEmpty]
        public string Partition
        {
            get { return GetParameter<string>("Partition", null); }
            set
            {
                SetParameter("Partition", value);
            }
        }

        object IIdentityCommand.Identity
        {
            get { return Identity; }
        }

        string IIdentityCommand.Partition
        {
            get { return Partition; }
        }

        [Parameter]
        [ValidateNotNull]
        public SwitchParameter PassThru
        {
            get { return GetParameter<SwitchParameter>("PassThru", new SwitchParameter(false)); }
            set
            {
                SetParameter("PassThru", value);
            }
        }

        /// <summary>
        /// The bool cast is true only when -PassThru was supplied.
        /// </summary>
        bool IRemoveAdmPasswordSelfServiceEnrollment.PassThru
        {
            get { return (bool) PassThru; }
        }
    }
}
