using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Gets one or more objects.
    /// To get multiple objects, use -Filter or -LdapFilter.
    /// To get a specific object, use -Identity.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AdmObject", DefaultParameterSetName = "Filter")]
	public class GetAdmObjectCommand : GetAdmObjectBaseCommand
	{
		
  		/// <summary>
  		/// Uses the generic ADObject descriptor, so -Identity can resolve to an object of any
  		/// class.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new GetAdmObjectBaseCommandExecutor<IGetAdmObjectBaseCommand>(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(Daldalio.Adaxes.PowerShellModule.Directory.ADObject)), this);
		}
	}
}
