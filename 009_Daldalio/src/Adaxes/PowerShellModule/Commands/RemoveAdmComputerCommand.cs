/*
 * Defines the cmdlet that deletes computer objects, passing the ADComputer type descriptor to the
 * shared removal executor. Partition is offered as an optional parameter that cannot be empty.
 * Recursive is fixed: reading it always returns Present, and setting it throws
 * NotSupportedException.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	[Cmdlet(VerbsCommon.Remove, AdmConstants.AdmComputerNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class RemoveAdmComputerCommand : RemoveAdmObjectBaseCommand
	{
		#region Overidden methods

		protected override CommandExecutor CreateExecutor()
		{
			return new RemoveAdmObjectBaseCommandExecutor(Directory.TypeDescriptors.ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADComputer)), this);
		}

		#endregion Overidden methods

		#region Parameters

		#region Partition

		[Parameter]
		[ValidateNotNullOrEmpty]
		public override string Partition
		{
			get { return base.Partition; }
			set { base.Partition = value; }
		}

		#endregion Partition

		#region Recursive

		/// <summary>
		/// Neither this override nor the base property has a Parameter attribute, so Recursive is
		/// not a cmdlet parameter here and reads always return Present.
		/// </summary>
		public override SwitchParameter Recursive
		{
			get
			{
				return SwitchParameter.Present;
			}

			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion Recursive

		#endregion Parameters
	}
}
