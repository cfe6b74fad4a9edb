using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	/// <summary>
	/// Setting the expiration date of a user whose distinguished name is obtained from the pipeline.
	/// </summary>
	/// <remarks>
	/// <para type="description">
	/// The <c>Set-AdmAccountExpiration</c> cmdlet sets the expiration date of a user whose distinguished name is obtained from the pipeline.
	/// </para>
	/// <!--Examples start-->
	/// <example>
	///     <para>
	///         This example sets the expiration date two months after the current date for a user object with the 
	///         "jsmith" name.
	///     </para>
	///     <code>C:\PS> Get-AdmGroupMember Contoso_Pal_Users | where {$_.Name -eq "jsmith"} | 
	/// 		Set-AdmAccountExpiration -DateTime 2015-05-20</code>
	/// </example>
	/// <!--Examples end-->
	/// <!--Inputs and Outputs start-->
	/// <inputTypes>
	///     <inputType>
	///         <inputDescription>
	///             This cmdlet is used to set the expiration date for a user object for a Get-AdmObject cmdlet.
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
	[Cmdlet("Set", "AdmAccountExpiration",
	        SupportsShouldProcess = true)]
	public class SetAdmAccountExpirationCommand : SetAdmObjectPropertiesBaseCommand
	{
		#region Overrides of NewAdmObjectBaseCommand

		/// <summary>
		/// Same executor as Set-AdmAccountControl; the expiration date arrives as an ordinary
		/// property from the parameter set.
		/// </summary>
		protected override CommandExecutor CreateExecutor()
		{
			return new SetAdmAccountPropertiesCommandExecutor(this);
		}

		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmAccountExpirationParameterSet();
		}

		#endregion

		#region Constructors

		public SetAdmAccountExpirationCommand()
		{
		}

		#endregion
	}
}
