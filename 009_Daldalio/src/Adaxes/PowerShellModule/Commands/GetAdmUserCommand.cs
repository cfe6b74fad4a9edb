using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Gets one or more user objects.
    /// To get multiple user objects, use -Filter or -LdapFilter.
    /// To get a specific user object, use -Identity.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AdmUser", DefaultParameterSetName = "Filter")]
	public class GetAdmUserCommand : GetAdmObjectBaseCommand
	{
		
  		/// <summary>
  		/// The ADUser descriptor limits -Identity resolution to user objects; the rest of the
  		/// behavior is the shared base executor.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmObjectBaseCommandExecutor<IGetAdmObjectBaseCommand>(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(Daldalio.Adaxes.PowerShellModule.Directory.ADUser)), this);
		}
	}
}
