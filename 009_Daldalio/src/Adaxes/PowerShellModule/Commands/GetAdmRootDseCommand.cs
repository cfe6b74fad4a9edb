using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Gets the root directory service entry (DSE) object.
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "AdmRootDSE")]
	public class GetAdmRootDseCommand : BaseCommand, IGetAdmRootDseCommand
	{
   		
					
		System.Collections.Generic.IList<string> IGetAdmRootDseCommand.Properties
		{
			get
			{
				return Properties;
			}
		}
			
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmRootDseCommandExecutor(this);
		}

		/// <summary>
		/// Specifies the properties of the output object to retrieve from AD. Use this parameter to retrieve properties not included in the default set.
		/// Used for the 'GetAdmRootDseCommand' command.
		/// Type: System.String[]
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]
		[Alias("Property")]		
		public virtual string[] Properties
		{
			get { return GetParameter<string[]>("Properties", null); }
			set { SetParameter<string[]>("Properties", value); }
		}
	}

    /// <summary>
    /// Writes the root DSE only once per pipeline, in BeginProcessing. Pipeline input produces
    /// nothing more.
    /// </summary>
    internal class GetAdmRootDseCommandExecutor : BaseCommandExecutor<IGetAdmRootDseCommand>
    {
        public GetAdmRootDseCommandExecutor(IGetAdmRootDseCommand command) : base(command) {}

		public override void BeginProcessing()
        {
			// Properties may be null, in which case FetchRootDse is asked for no extra properties.
			ADRootDse adRootDse = Connection.FetchRootDse(Command.Properties);
			Command.WriteObject(adRootDse, false);
		}

		public override void ProcessRecord()
		{
		}

		public override void EndProcessing()
        {
        }
    }
}
