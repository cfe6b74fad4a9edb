/*
 * Declares the New-AdmAccountToken cmdlet's parameters and exposes them to its executor through
 * the INewAdmAccountTokenCommand and IIdentityCommand interfaces. CreateExecutor hands each run to
 * NewAdmAccountTokenCommandExecutor. Values are kept by name through the base class's GetParameter
 * and SetParameter, so an unset parameter yields the given default.
 */
using System;
using System.Management.Automation;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// SupportsShouldProcess enables -WhatIf and -Confirm, which the executor's ShouldProcess call
    /// depends on.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "AdmAccountToken", SupportsShouldProcess = true)]
    public class NewAdmAccountTokenCommand : OperationReasonCommandBase, INewAdmAccountTokenCommand
    {
        /// <summary>
        /// Taking Identity from the pipeline by value means each piped object becomes one token
        /// request.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, Mandatory = true)]
        [ValidateNotNull]
        public object Identity
        {
            get { return GetParameter<object>("Identity", null); }
            set { SetParameter("Identity", value); }
        }

        object IIdentityCommand.Identity
        {
            get { return Identity; }
        }

        /// <summary>
        /// Name can also bind from a Name property on piped objects.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string Name
        {
            get { return GetParameter<string>("Name", null); }
            set { SetParameter("Name", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return GetParameter<string>("Description", null); }
            set { SetParameter("Description", value); }
        }

        /// <summary>
        /// Null means no expiry was given; the executor converts any value to UTC.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Nullable<DateTime> ExpiresAt
        {
            get { return GetParameter<Nullable<DateTime>>("ExpiresAt", null); }
            set { SetParameter("ExpiresAt", value); }
        }

        string IIdentityCommand.Partition
        {
            // No partition is ever supplied, so identity resolution gets none from this cmdlet.
            get { return null; }
        }

        string INewAdmAccountTokenCommand.Name
        {
            get { return Name; }
        }

        string INewAdmAccountTokenCommand.Description
        {
            get { return Description; }
        }

        Nullable<DateTime> INewAdmAccountTokenCommand.ExpiresAt
        {
            get { return ExpiresAt; }
        }

        protected override CommandExecutor CreateExecutor()
        {
            return new NewAdmAccountTokenCommandExecutor(this);
        }
    }
}
