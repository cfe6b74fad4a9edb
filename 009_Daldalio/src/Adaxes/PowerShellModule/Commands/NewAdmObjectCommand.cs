/*
 * Defines the New-AdmObject cmdlet, which supplies a generic executor and a parameter set with
 * Description, DisplayName, Name, a mandatory Type and ProtectedFromAccidentalDeletion.
 * Description, DisplayName and ProtectedFromAccidentalDeletion read and write through the
 * inherited property store under their own names. Name and Type are held in fields instead.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet("New", "AdmObject", SupportsShouldProcess = true)]
    public class NewAdmObjectCommand : NewAdmObjectBaseCommand<ADObject>
	{
		protected override CommandExecutor CreateExecutor()
		{
			return new NewAdmObjectCommandExecutor(this);
		}

		protected override NewAdmObjectBaseParameterSet CreateDynamicParameters()
		{
			return new NewAdmObjectParameterSet();
		}
	}

	public class NewAdmObjectParameterSet : NewAdmObjectBaseParameterSet
	{

		[Parameter(
			 ValueFromPipelineByPropertyName = true)]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true
		)]
		public string DisplayName
		{
			get
			{
				return GetPropertyValue<string>("DisplayName");
			}
			set
			{
				SetPropertyValue("DisplayName", value);
			}
		}

		/// <summary>
		/// Redeclared only to attach Position 1 and pipeline binding by property name; the value
		/// still lives in the base class field.
		/// </summary>
		[Parameter(
			Position = 1,
			ValueFromPipelineByPropertyName = true
		)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		string type;

		/// <summary>
		/// Mandatory here, and kept in its own field rather than set through SetPropertyValue like
		/// the other properties.
		/// </summary>
		[Parameter(
			Mandatory = true,
			Position = 2,
			ValueFromPipelineByPropertyName = true
		)]
		public string Type
		{
			get 
			{ 
				return type; 
			}
			set 
			{ 
				type = value; 
			}
		}

		[Parameter(
			 ValueFromPipelineByPropertyName = true
		)]
		public bool? ProtectedFromAccidentalDeletion
		{
			get
			{
				return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion");
			}
			set
			{
				SetPropertyValue("ProtectedFromAccidentalDeletion", value);
			}
		}
	}
}
