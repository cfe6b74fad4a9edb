/*
 * Declares the dynamic parameters that New-AdmGroup adds to the base set. Each value is stored by
 * name through GetPropertyValue and SetPropertyValue, so readers must use the same key string.
 * Most parameters bind by pipeline property name in every parameter set. ManagedByList, Email,
 * MailNickname, Visibility and RequireSenderAuthenticationEnabled belong only to the "Identity"
 * set and do not bind from the pipeline.
 */
using System.Management.Automation;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Represents a set of parameters that is added by Lorverio to the PowerShell command
    /// 'New-AdmGroup'.
    /// </summary>
    public class NewAdmGroupParameterSet : NewAdmObjectBaseParameterSet
    {
        /// <summary>
        /// The override only adds attributes: position 1 makes the second positional argument bind
        /// to Name, and storage stays in the base property.
        /// </summary>
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        public override string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// On a nullable enum, ValidateNotNull rejects an explicit $null, while leaving the
        /// parameter out still leaves the value null.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public ADGroupScope? GroupScope
        {
            get { return GetPropertyValue<ADGroupScope?>("GroupScope"); }
            set { SetPropertyValue("GroupScope", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string DisplayName
        {
            get { return GetPropertyValue<string>("DisplayName"); }
            set { SetPropertyValue("DisplayName", value); }
        }
        
        /// <summary>
        /// Being nullable, this keeps "not given" apart from an explicit $false.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ProtectedFromAccidentalDeletion
        {
            get { return GetPropertyValue<bool?>("ProtectedFromAccidentalDeletion"); }
            set { SetPropertyValue("ProtectedFromAccidentalDeletion", value); }
        }

        /// <summary>
        /// Like GroupScope, an explicit $null is refused but omission leaves null.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public ADGroupCategory? GroupCategory
        {
            get { return GetPropertyValue<ADGroupCategory?>("GroupCategory"); }
            set { SetPropertyValue("GroupCategory", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string HomePage
        {
            get { return GetPropertyValue<string>("HomePage"); }
            set { SetPropertyValue("HomePage", value); }
        }

        /// <summary>
        /// Typed as object, so PowerShell stores the bound value without converting it to any
        /// identity type.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public object ManagedBy
        {
            get { return GetPropertyValue<object>("ManagedBy"); }
            set { SetPropertyValue("ManagedBy", value); }
        }
        
        /// <summary>
        /// Only available in the "Identity" parameter set and not bound from pipeline properties.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public string[] ManagedByList
        {
            get { return GetPropertyValue<string[]>("ManagedByList"); }
            set { SetPropertyValue("ManagedByList", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string SamAccountName
        {
            get { return GetPropertyValue<string>("SamAccountName"); }
            set { SetPropertyValue("SamAccountName", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string Email
        {
            get { return GetPropertyValue<string>("Email"); }
            set { SetPropertyValue("Email", value); }
        }

        [Parameter(ParameterSetName = "Identity")]
        public string MailNickname
        {
            get { return GetPropertyValue<string>("MailNickname"); }
            set { SetPropertyValue("MailNickname", value); }
        }

        /// <summary>
        /// Non-nullable, so this getter's result cannot show whether Visibility was supplied.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public GroupVisibility Visibility
        {
            get { return GetPropertyValue<GroupVisibility>("Visibility"); }
            set { SetPropertyValue("Visibility", value); }
        }

        /// <summary>
        /// Also non-nullable: a false result looks the same whether the switch was unset or set to
        /// $false.
        /// </summary>
        [Parameter(ParameterSetName = "Identity")]
        public bool RequireSenderAuthenticationEnabled
        {
            get { return GetPropertyValue<bool>("RequireSenderAuthenticationEnabled"); }
            set { SetPropertyValue("RequireSenderAuthenticationEnabled", value); }
        }
    }
}
