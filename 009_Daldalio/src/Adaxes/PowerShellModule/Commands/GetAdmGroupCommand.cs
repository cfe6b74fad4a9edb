using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Gets one or more group objects.
    /// To get multiple group objects, use -Filter or -LdapFilter.
    /// To get a specific group object, use -Identity.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AdmGroup", DefaultParameterSetName = "Filter")]
	public class GetAdmGroupCommand : GetAdmObjectBaseCommand
	{
		
  		/// <summary>
  		/// Resolving through the ADGroup descriptor limits -Identity to group objects; the shared
  		/// base executor supplies the rest of the behavior.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmObjectBaseCommandExecutor<IGetAdmObjectBaseCommand>(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(Daldalio.Adaxes.PowerShellModule.Directory.ADGroup)), this);
		}
	}
}
