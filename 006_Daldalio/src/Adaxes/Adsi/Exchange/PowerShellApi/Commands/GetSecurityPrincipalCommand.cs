/*
 * Binds the generic Exchange get-object command to Get-SecurityPrincipal and the extended
 * security-principal property set.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Represents "Get-SecurityPrincipal" command.
    /// </summary>
    internal class GetSecurityPrincipalCommand : GetExchangeObjectCommand<ExtendedSecurityPrincipalPropertySet> 
    {
		public override string Name { get { return "Get-SecurityPrincipal"; } }
    }
}
