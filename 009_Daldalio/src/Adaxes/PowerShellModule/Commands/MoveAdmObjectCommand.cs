using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Moves the specified object to the specified target organizational unit (OU).
    /// </summary>
    [Cmdlet(VerbsCommon.Move, "AdmObject", SupportsShouldProcess=true)]
	public class MoveAdmObjectCommand : OperationReasonCommandBase, IMoveAdmObjectCommand
	{
   		
		object IIdentityCommand.Identity
		{
			get
			{
				return Identity;
			}
		}

        string IIdentityCommand.Partition
        {
            get
            {
                return Partition;
            }
        }
		
		string IMoveAdmObjectCommand.TargetPath
		{
			get
			{
				return TargetPath;
			}
		}
					
		string IMoveAdmObjectCommand.TargetServer
		{
			get
			{
				return TargetServer;
			}
		}
		
		bool IMoveAdmObjectCommand.PassThru
		{
			get
			{
				return PassThru;
			}
		}
						
  		/// <summary>
  		/// Moving is done by MoveAdmObjectCommandExecutor. SupportsShouldProcess allows -WhatIf and
  		/// -Confirm on this cmdlet.
  		/// </summary>
  		protected override CommandExecutor CreateExecutor()
  		{
			return new MoveAdmObjectCommandExecutor(this);
		}

		/// <summary>
		/// The identity (DN, GUID, object SID, distinguished name, pre-Windows 2000 logon name, or user principal name) of the object to be moved.
		/// Required for the 'MoveAdmObjectCommand' command.
		/// Type: object
		/// </summary>
		[Parameter(ValueFromPipeline = true, Mandatory = true, Position = 0)]
		[ValidateNotNull]		
		public object Identity
		{
			get { return GetParameter<object>("Identity", null); }
			set { SetParameter<object>("Identity", value); }
		}

		/// <summary>
		/// Partition in which to lookup the object by identity.
		/// Used for the 'MoveAdmObjectCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]		
		public string Partition
		{
			get { return GetParameter<string>("Partition", null); }
			set { SetParameter<string>("Partition", value); }
		}

		/// <summary>
		/// The new parent container for the specified object. This parameter can have either of the following values:
		/// 
		/// - The Distinguished Name (DN) of the new parent container or organizational unit (OU).
		/// 
		/// - The relative distinguished name (RDN) of the new parent container or OU.
		/// Required for the 'MoveAdmObjectCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter(Mandatory = true, Position = 1)]
		[ValidateNotNullOrEmpty]		
		public string TargetPath
		{
			// Accepts either a DN or an RDN, so values are passed on as given and not parsed here.
			get { return GetParameter<string>("TargetPath", null); }
			set { SetParameter<string>("TargetPath", value); }
		}

		/// <summary>
		/// The name of the server. If specified and the target server has an Adaxes Core deployed, then place operation will be requested on the corresponding Adaxes Core.
		/// Used for the 'MoveAdmObjectCommand' command.
		/// Type: System.String
		/// </summary>
		[Parameter]
		[ValidateNotNullOrEmpty]		
		public string TargetServer
		{
			get { return GetParameter<string>("TargetServer", null); }
			set { SetParameter<string>("TargetServer", value); }
		}

		/// <summary>
		/// If set, then the cmdlet returns the operation result in the form of object.
		/// Used for the 'MoveAdmObjectCommand' command.
		/// Type: System.Management.Automation.SwitchParameter
		/// </summary>
		[Parameter]
		public SwitchParameter PassThru
		{
			// Unless this switch is set, no object is written to the pipeline after the move.
			get { return GetParameter<SwitchParameter>("PassThru", new SwitchParameter(false)); }
			set { SetParameter<SwitchParameter>("PassThru", value); }
		}
	}
}
