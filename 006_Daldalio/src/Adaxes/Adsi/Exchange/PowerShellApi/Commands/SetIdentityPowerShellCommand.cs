/*
 * Base for Set- cmdlets that target an identity. The base command's parameters are added first,
 * then those of a property set of type T, which is created on first access and reused afterwards.
 * Results returned by the cmdlet are ignored.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;
using System.Management.Automation;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class SetIdentityPowerShellCommand<T> : IdentityPowerShellCommand
where T : PSPropertySet
{
T propertySet;

	protected abstract T CreateEmptyPropertySet();

	public override void ProcessResult(IList<PSObject> results)
	{
	}

	protected override void AddPSCommandParameters(PSCommand psCommand)
	{
		base.AddPSCommandParameters(psCommand);

		PropertySet.ToPSCommandParameters(psCommand);
	}

	public T PropertySet
	{
		get
		{
			return propertySet
				??= CreateEmptyPropertySet();
		}
	}
}
