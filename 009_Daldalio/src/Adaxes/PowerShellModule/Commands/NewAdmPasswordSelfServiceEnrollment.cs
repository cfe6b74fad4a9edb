/*
 * Defines the New-AdmPasswordSelfServiceEnrollment cmdlet, whose parameters are held in the base
 * command's parameter store under their own names. The explicit interface members forward to the
 * public parameters, so the executor built in CreateExecutor can read them through the interface
 * type.
 */
using System;
using System.Management.Automation;
using System.Collections;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	[Cmdlet(
		 VerbsCommon.New, "AdmPasswordSelfServiceEnrollment",
		 SupportsShouldProcess = true)]
	public class NewAdmPasswordSelfServiceEnrollment : BaseCommand, INewAdmPasswordSelfServiceEnrollment
	{
		#region INewAdmPasswordSelfServiceEnrollment

		/// <summary>
		/// Each explicit member forwards to the public getter, so the interface and the cmdlet read
		/// the same stored value.
		/// </summary>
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

		IDictionary INewAdmPasswordSelfServiceEnrollment.QuestionsAndAnswers
		{
			get { return QuestionsAndAnswers; }
		}

		bool INewAdmPasswordSelfServiceEnrollment.PassThru
		{
			get
			{
				return PassThru;
			}
		}

		#endregion

		protected override CommandExecutor CreateExecutor()
		{
			return new NewAdmPasswordSelfServiceEnrollmentExecutor(this);
		}

		#region Parameters

		/// <summary>
		/// Mandatory, first positional and bound from the pipeline, so each piped object is taken
		/// as Identity.
		/// </summary>
		[Parameter(ParameterSetName = "Identity",
			Position = 0,
			Mandatory = true,
			ValueFromPipeline = true)]
		[ValidateNotNull()]		
		public Object Identity
		{
			get
			{
				return GetParameter<object>("Identity", null);
			}
			set
			{
				SetParameter<object>("Identity", value);
			}
		}

		[Parameter(
			ParameterSetName = "Identity"
		)]
		[ValidateNotNullOrEmpty()]
		public string Partition
		{
			get
			{
				return GetParameter<string>("Partition", null);
			}
			set
			{
				SetParameter<string>("Partition", value);
			}
		}

		[Parameter(Mandatory = true)]
		[ValidateNotNull()]
		public Hashtable QuestionsAndAnswers
		{
			get
			{
				return GetParameter<Hashtable>("QuestionsAndAnswers", null);
			}
			set
			{
				SetParameter<Hashtable>("QuestionsAndAnswers", value);
			}
		}

		[Parameter]
		[ValidateNotNull()]
		public SwitchParameter PassThru
		{
			get
			{
				// When PassThru is not given, the getter returns a false switch rather than
				// relying on the store's default.
				return GetParameter<SwitchParameter>("PassThru", new SwitchParameter(false));
			}
			set
			{
				SetParameter<SwitchParameter>("PassThru", value);
			}
		}
        
		#endregion Parameters
	}
}
