using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Concrete implementation of command executor class for 'New-AdmGroup' cmdlet.
    /// </summary>
    internal class NewAdmGroupCommandExecutor : NewAdmObjectBaseCommandExecutor
    {
        /// <summary>
        /// Fixes the created object's type descriptor to ADGroup.
        /// </summary>
        public NewAdmGroupCommandExecutor(INewAdmObjectBaseCommand command) :
            base(ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup)), command)
        {
        }

        /// <summary>
        /// Returns the default users container, or null when the server is a Global Catalog.
        /// </summary>
        protected override string GetDefaultParentContainerPath()
        {
            // With a Global Catalog server there is no default container, so the parent must come
            // from Path.
            return Connection.IsServerGlobalCatalog ? null : base.DefaultUsersContainerDN;
        }
    }
}
