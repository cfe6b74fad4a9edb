using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Setting the useraccountcontrol flags of an account for pipeline input.
	/// </summary>
	/// <remarks>
	/// <para type="description">
	/// The <c>Set-AdmAccountControl</c> cmdlet sets the useraccountcontrol flags of an account obtained from the pipeline.
	/// </para>
	/// <!--Examples start-->
	/// <example>
	///     <para>
	///         This example sets the Enabled flag of the useraccountcontrol property of a user with the "User1" 
	///         distinguished name to True.
	///     </para>
	///     <code>C:\PS> Get-AdmObject "CN=User1,CN=Users,DC=pelago,DC=contoso,DC=com" |
	///  		 Set-AdmAccountControl -Enabled $True</code>
	/// </example>
	/// <!--Examples end-->
	/// <!--Inputs and Outputs start-->
	/// <inputTypes>
	///     <inputType>
	///         <inputDescription>
	///             This cmdlet is used to set the useraccountcontrol flags values for an account for a Get-AdmObject cmdlet. 
	///             The account may be a group, user, computer, or organizational unit that are objects of one or more
	///             Active Directory classes.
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
	[Cmdlet("Set", "AdmAccountControl",
	        SupportsShouldProcess = true)]
	public class SetAdmAccountControlCommand : SetAdmObjectPropertiesBaseCommand
	{
		#region Overrides of NewAdmObjectBaseCommand

		/// <summary>
		/// Shares the executor with Set-AdmAccountExpiration; only the dynamic parameter set
		/// differs.
		/// </summary>
		protected override CommandExecutor CreateExecutor()
		{
			return new SetAdmAccountPropertiesCommandExecutor(this);
		}

		/// <summary>
		/// The flags are supplied as dynamic parameters, so the set chosen here decides which
		/// properties can be written.
		/// </summary>
		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmAccountControlParameterSet();
		}

		#endregion

		#region Constructors

		public SetAdmAccountControlCommand()
		{
		}

		#endregion
	}
}
