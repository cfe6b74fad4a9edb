using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Gets one or more computer objects.
    /// To get multiple computer objects, use -Filter or -LdapFilter.
    /// To get a specific computer object, use -Identity.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AdmComputer", DefaultParameterSetName = "Filter")]
	public class GetAdmComputerCommand : GetAdmObjectBaseCommand
	{
		
  		/// <summary>
  		/// The type descriptor fixes the object class that -Identity resolves to; swapping it
  		/// changes which objects this cmdlet can return.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmObjectBaseCommandExecutor<IGetAdmObjectBaseCommand>(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(Daldalio.Adaxes.PowerShellModule.Directory.ADComputer)), this);
		}
	}
}
