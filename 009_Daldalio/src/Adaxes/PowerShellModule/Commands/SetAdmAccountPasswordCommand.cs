using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Setting the password for a user whose distinguished name is obtained from the pipeline.
	/// </summary>
	/// <remarks>
	/// <para type="description">
	/// The <c>Set-AdmAccountPassword</c> cmdlet sets the password for a user whose distinguished name is obtained from the pipeline.
	/// </para>
	/// <!--Examples start-->
	/// <example>
	///     <para>
	///         This example sets the password for the user "jsmith" to "Pal@tial12" and sets the option to change the password at next logon.
	///     </para>
	///     <code>C:\PS> Get-AdmGroupMember Contoso_Pal_Users | where {$_.Name -eq "jsmith"} | 
	/// 		Set-AdmAccountPassword -Reset -NewPassword "Pal@tial12"</code>
	/// </example>
	/// <!--Examples end-->
	/// <!--Inputs and Outputs start-->
	/// <inputTypes>
	///     <inputType>
	///         <inputDescription>
	///             This cmdlet is used to set the password for a user whose distinguished name is obtained from the pipeline.
	///         </inputDescription>
	///     </inputType>
	/// </inputTypes>
	/// <returnValues>
	///     <returnValue>
	///         <returnDescription>
	///             This cmdlet does not return a value.
	///         </returnDescription>
	///     </returnValue>
	/// </returnValues>
	/// <!--Inputs and Outputs end-->
	/// </remarks>
	[Cmdlet("Set", "AdmAccountPassword",
	        SupportsShouldProcess = true)]
	public class SetAdmAccountPasswordCommand : SetAdmObjectPropertiesBaseCommand
	{
		#region Overrides of NewAdmObjectBaseCommand

		/// <summary>
		/// Uses a password-specific executor, unlike the other account setters which share one.
		/// </summary>
		protected override CommandExecutor CreateExecutor()
		{
			return new SetAdmAccountPasswordCommandExecutor(this);
		}

		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmAccountPasswordParameterSet();
		}

		#endregion
	}
}
