/*
 * Describes one permission entry on a recipient as read-only typed properties over a keyed
 * property collection. The constructor registers six keys: three with enum converters held in
 * static fields shared by every instance, and three with no converter. The getters convert stored
 * values to AccessControlType, an array of RecipientAccessRight,
 * ActiveDirectorySecurityInheritance, bool or string. There are no setters, so values reach
 * Properties only through code outside this class.
 */
using System.Security.AccessControl;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class RecipientPermissionPropertySet : PSPropertySet
    {
        private const string AccessControlTypeName = "AccessControlType";
        private const string AccessRightsName = "AccessRights";
        private const string IdentityName = @"Identity";
        private const string InheritanceTypeName = "InheritanceType";
        private const string IsInheritedName = "IsInherited";
        private const string TrusteeName = "Trustee";

        private static readonly EnumPSPropertyConverter AccessControlTypeConverter =
            new EnumPSPropertyConverter(typeof(AccessControlType));
        
        /// <summary>
        /// The extra true argument is passed to EnumPSPropertyConverter along with the enum type.
        /// The getter for this key reads a RecipientAccessRight array, not a single value.
        /// </summary>
        private static readonly EnumPSPropertyConverter AccessRightsConverter =
            new EnumPSPropertyConverter(typeof(RecipientAccessRight), true);
        
        private static readonly EnumPSPropertyConverter InheritanceTypeConverter =
            new EnumPSPropertyConverter(typeof(ActiveDirectorySecurityInheritance));

        public RecipientPermissionPropertySet()
        {
            Properties.Add(
                AccessControlTypeName,
                new PSProperty(AccessControlTypeName, AccessControlTypeConverter));
            Properties.Add(
                AccessRightsName,
                new PSProperty(AccessRightsName, AccessRightsConverter));
            // Identity is registered without a converter and, unlike the other keys, has no typed
            // getter; it is reachable only through Properties.
            Properties.Add(
                IdentityName,
                new PSProperty(IdentityName));
            Properties.Add(
                InheritanceTypeName,
                new PSProperty(InheritanceTypeName, InheritanceTypeConverter));
            Properties.Add(
                IsInheritedName,
                new PSProperty(IsInheritedName));
            Properties.Add(
                TrusteeName,
                new PSProperty(TrusteeName));
        }

        public AccessControlType AccessControlType
        {
            get { return Properties[AccessControlTypeName].GetValueAs<AccessControlType>(); }
        }

        public RecipientAccessRight[] AccessRights
        {
            get { return Properties[AccessRightsName].GetValueAs<RecipientAccessRight[]>(); }
        }

        public ActiveDirectorySecurityInheritance InheritanceType
        {
            get { return Properties[InheritanceTypeName].GetValueAs<ActiveDirectorySecurityInheritance>(); }
        }

        /// <summary>
        /// No converter is registered for this key, so the bool comes purely from
        /// GetValueAs&lt;bool&gt; on the stored value.
        /// </summary>
        public bool IsInherited
        {
            get { return Properties[IsInheritedName].GetValueAs<bool>(); }
        }

        public string Trustee
        {
            get { return Properties[TrusteeName].GetValueAs<string>(); }
        }
    }
}
