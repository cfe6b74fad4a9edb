namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

    /// <summary>
    /// Executor of New-AdmObject: the class of the new object comes from -Type.
    /// </summary>
    internal class NewAdmObjectCommandExecutor : NewAdmObjectBaseCommandExecutor
    {
        public NewAdmObjectCommandExecutor(INewAdmObjectBaseCommand command)
            : base(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADObject)), command)
        {
        }

        protected override string GetNewObjectType()
        {
            return ((NewAdmObjectParameterSet)Command.DynamicParameters).Type;
        }
    }
}
