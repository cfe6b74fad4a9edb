using System;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// Defines known validated writes GUIDs.
    /// </summary>
    internal static class ValidatedWrites
    {
        /// <summary>
        /// Contains the validated write GUID for the validated-DNS-host-name property.
        /// This allows you to assign a DNS address to an account, the address must be based on the value of the sAMAccountName property and of the domain name.
        /// </summary>
        public static readonly Guid ValidatedDnsHostName = new Guid("72e39547-7b18-11d1-adef-00c04fd8d5cd");
        
        /// <summary>
        /// Validated write to service principal name. 
        /// The Service Principal Name (SPN) is a multi-valued attribute. 
        /// An SPN is a representation of a directory object according to its network services where it can be found.
        /// </summary>
        public static readonly Guid ValidatedSpn = new Guid("f3a64788-5306-11d1-a9c5-0000f80367c1");
    }
}
