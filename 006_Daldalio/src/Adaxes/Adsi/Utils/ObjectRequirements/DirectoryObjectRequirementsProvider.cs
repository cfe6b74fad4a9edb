using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Remoting;
using Daldalio.Remoting;
using IAdmDirectoryObjectRequirementsFactory = Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements.IAdmDirectoryObjectRequirementsFactory;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
    /// <summary>
    /// Provides instances of <see cref="IAdmDirectoryObjectRequirementsFactory"/>.
    /// </summary>
    public class DirectoryObjectRequirementsProvider : MarshalByRefObjectBase, IRemoteObjectProvider<IAdmDirectoryObjectRequirementsFactory>
    {
        /// <summary>
        /// Remoting system behavior override.
        /// </summary>
        /// <remarks>See MSDN and .NET Remoting documentation..</remarks> 
        public override object InitializeLifetimeService()
        {
            // Returning null gives this remoting object an unlimited lifetime, so it is never
            // collected while remote clients hold it.
            return null;
        }

        /// <summary>
        /// Gets an implementation of <see cref="IAdmDirectoryObjectRequirementsFactory"/> interface.
        /// </summary>
        public static AdmDirectoryObjectRequirementsFactory Instance { get; } = new AdmDirectoryObjectRequirementsFactory();

        #region Implementation of IRemoteObjectProvider<IAdmDirectoryObjectRequirementsFactory>

        /// <summary>
        /// Gets an instance of <see cref="IAdmDirectoryObjectRequirementsFactory"/> instance that can be used to create <see cref="IAdmDirectoryObjectRequirements"/> implementations.
        /// </summary>
        public IAdmDirectoryObjectRequirementsFactory GetInstance()
        {
            // Every caller gets the same shared factory.
            return Instance;
        }

        #endregion
    }
}
