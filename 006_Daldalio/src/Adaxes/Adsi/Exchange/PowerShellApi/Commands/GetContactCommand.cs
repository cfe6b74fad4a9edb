/*
 * Binds the generic Exchange get-object command to Get-Contact and the organizational-person
 * property set.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Represents "Get-Contact" command.
    /// </summary>
    internal class GetContactCommand : GetExchangeObjectCommand<OrgPersonPresentationObjectPropertySet> 
    {
		public override string Name { get { return "Get-Contact"; } }
	}
}
