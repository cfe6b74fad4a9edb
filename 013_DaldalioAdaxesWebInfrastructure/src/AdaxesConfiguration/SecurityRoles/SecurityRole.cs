/*
 * Wraps an Adaxes security role object, exposing its enabled state and its permissions,
 * assignments and parent roles. Each of the three collections is built from the adaptee on first
 * access and cached in a field, so every later access on the same instance returns the same
 * wrapper.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.SecurityRoles
{
    [ServiceRegistration(typeof(ISecurityRole))]
    public class SecurityRole
        : AdaxesConfigurationObject<IAdmRole>,
            ISecurityRole
    {
        /// <summary>
        /// Cache fields for the collection properties below; each stays null until its property is
        /// first read.
        /// </summary>
        private IDirectoryObjectCollection? permissions;
        private IDirectoryObjectCollection? assignments;
        private IDirectoryObjectCollection? parentRoles;

        public SecurityRole(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }


        /// <inheritdoc />
        public bool Enabled
        {
            get
            {
                // A role whose adm-Enabled value is missing reads as enabled, because a null from
                // GetPropertyValue falls back to true.
                return GetPropertyValue<bool?>("adm-Enabled") ?? true;
            }
            set
            {
                // The new value is handed to PutModification as a property modification rather
                // than set on the adaptee directly.
                var modification = new DirectoryPropertyModificationDto("adm-Enabled", value);
                PutModification(modification);
            }
        }

        public IDirectoryObjectCollection Permissions
        {
            get
            {
                return permissions ??= new DirectoryObjectCollection(Adaptee.Permissions, Context);
            }
        }

        public IDirectoryObjectCollection Assignments
        {
            get
            {
                return assignments ??= new DirectoryObjectCollection(Adaptee.Assignments, Context);
            }
        }

        public IDirectoryObjectCollection ParentRoles
        {
            get
            {
                return parentRoles ??= new DirectoryObjectCollection(Adaptee.ParentRoles, Context);
            }
        }
    }
}
