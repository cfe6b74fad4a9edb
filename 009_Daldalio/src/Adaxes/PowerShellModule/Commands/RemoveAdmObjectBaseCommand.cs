/*
 * Holds the Identity, Partition and Recursive values used by the removal cmdlets, stored through
 * GetParameter and SetParameter, and exposes them through the interfaces the executors read. Only
 * Identity is a cmdlet parameter at this level: it is mandatory, non-null, at position 0 and
 * accepted from the pipeline. Subclasses make Partition and Recursive parameters by overriding
 * them with attributes.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	public abstract class RemoveAdmObjectBaseCommand : OperationReasonCommandBase, IRemoveAdmObjectBaseCommand
	{
		object IIdentityCommand.Identity
		{
			get { return Identity; }
		}

		string IIdentityCommand.Partition
		{
			get { return Partition; }
		}

		bool IRemoveAdmObjectBaseCommand.Recursive
		{
			get { return Recursive; }
		}

		#region Parameters

		#region Identity

		[Parameter(ValueFromPipeline = true, Mandatory = true, Position = 0)]
		[ValidateNotNull]
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter("Identity", value); }
		}

		#endregion Identity

		#region Partition

		public virtual string Partition
		{
			get { return GetParameter<string>("Partition", null); }
			set { SetParameter("Partition", value); }
		}

		#endregion Partition

		#region Recursive

		public virtual SwitchParameter Recursive
		{
			// Reads as not present until something sets it.
			get { return GetParameter("Recursive", new SwitchParameter(false)); }
			set { SetParameter("Recursive", value); }
		}

		#endregion Recursive

		#endregion Parameters
	}
}
