/*
 * Base for reading configuration objects: ObjectIdentity accepts any object and, when it is not
 * null, is sent as the Identity parameter in its ToString form; otherwise no Identity is sent.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal abstract class GetConfigurationObjectCommandBase<T> : GetPowerShellCommand<T> where T : ConfigurationObjectPropertySet, new()
	{
		private object objectIdentity;
		public object ObjectIdentity
		{
			get { return objectIdentity; }
			set { objectIdentity = value; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			if (objectIdentity != null)
				psCommand.AddParameter("Identity", objectIdentity.ToString());
		}
	}
}
