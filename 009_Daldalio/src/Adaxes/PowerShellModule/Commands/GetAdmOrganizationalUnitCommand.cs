using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Gets one or more organizational unit (OU) objects.
    /// To get multiple organizational unit objects, use -Filter or -LdapFilter.
    /// To get a specific organizational unit object, use -Identity.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AdmOrganizationalUnit", DefaultParameterSetName = "Filter")]
	public class GetAdmOrganizationalUnitCommand : GetAdmObjectBaseCommand
	{
		
  		/// <summary>
  		/// The ADOrganizationalUnit descriptor limits -Identity resolution to OU objects;
  		/// everything else comes from the shared base executor.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmObjectBaseCommandExecutor<IGetAdmObjectBaseCommand>(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(Daldalio.Adaxes.PowerShellModule.Directory.ADOrganizationalUnit)), this);
		}
	}
}
