/*
 * Generic base for cmdlets that create directory objects. It holds Instance, PassThru and Path,
 * plus a per-cmdlet dynamic parameter set, and exposes them to executors through
 * INewAdmObjectBaseCommand. PowerShell fetches the dynamic set through IDynamicParameters before
 * binding. The lazily created set is reused, so bound values and OtherAttributes reach the
 * executor in the same object.
 */
using System.Collections;
using System.Management.Automation;

using Daldalio.Adaxes.PowerShellModule.Directory;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Base class for commands that create directory objects with dynamic parameters.
    /// </summary>
    public abstract class NewAdmObjectBaseCommand<T> : OperationReasonCommandBase, IDynamicParameters, INewAdmObjectBaseCommand
        where T : ADEntity
    {
        /// <summary>
        /// Typing Instance as T means only an entity of the command's own kind binds.
        /// </summary>
        [Parameter]
        [ValidateNotNull]
        public T Instance
        {
            get { return GetParameter<T>("Instance", null); }
            set { SetParameter("Instance", value); }
        }

        [Parameter]
        [ValidateNotNull]
        public SwitchParameter PassThru
        {
            // If the switch is absent, the getter returns a false SwitchParameter.
            get { return GetParameter("PassThru", new SwitchParameter(false)); }
            set { SetParameter("PassThru", value); }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string Path
        {
            get { return GetParameter<string>("Path", null); }
            set { SetParameter("Path", value); }
        }

        private NewAdmObjectBaseParameterSet dynamicParameters;
        protected NewAdmObjectBaseParameterSet DynamicParameters
        {
            // Creation happens once; without caching, each access would build a new empty set and
            // lose the values PowerShell bound.
            get { return dynamicParameters ?? (dynamicParameters = CreateDynamicParameters()); }
        }

        protected abstract NewAdmObjectBaseParameterSet CreateDynamicParameters();

        public object GetDynamicParameters()
        {
            return DynamicParameters;
        }

        ADEntity INewAdmObjectBaseCommand.Instance
        {
            get { return Instance; }
        }

        NewAdmObjectBaseParameterSet INewAdmObjectBaseCommand.DynamicParameters
        {
            get { return DynamicParameters; }
        }

        Hashtable INewAdmObjectBaseCommand.OtherAttributes
        {
            get { return DynamicParameters.OtherAttributes; }
        }

        bool INewAdmObjectBaseCommand.PassThru
        {
            get { return PassThru; }
        }

        string INewAdmObjectBaseCommand.Path
        {
            get { return Path; }
        }
    }
}
