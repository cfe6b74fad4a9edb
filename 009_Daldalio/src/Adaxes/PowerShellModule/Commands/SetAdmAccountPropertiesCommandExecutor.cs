/*
 * Adapts the generic property-setting executor to accounts by supplying the ADAccount type
 * descriptor, which the base class uses to resolve and handle the target object.
 */
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.PowerShellModule.Commands 
{
    internal class SetAdmAccountPropertiesCommandExecutor : SetAdmObjectPropertiesBaseCommandExecutor<ISetAdmObjectPropertiesBaseCommand>
    {
        public SetAdmAccountPropertiesCommandExecutor(ISetAdmObjectPropertiesBaseCommand command)
            :base(command)
        {
        }

        /// <summary>
        /// Looked up on every read and cast to ADObjectTypeDescriptor. The password executor
        /// inherits it.
        /// </summary>
        protected override ADObjectTypeDescriptor ObjectTypeDescriptor
        {
            get { return (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADAccount)); }
        }
    }
}
