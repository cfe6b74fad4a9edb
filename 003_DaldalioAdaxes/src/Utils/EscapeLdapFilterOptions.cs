using System;

namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Defines escaping options for LDAP filter escaping together 
    /// with the LdapFilter.EscapeValue method.
    /// </summary>
    [Flags]
    public enum EscapeLdapFilterOptions {

        /// <summary>
        /// Escapes everything.
        /// </summary>
        None = 0,

        /// <summary>
        /// Skip '*' escaping.
        /// </summary>
        SkipAsterisk = 1,

        /// <summary>
        /// Skip '\' escaping.
        /// </summary>
        SkipBackSlash = 2
    }//enum
}//ns
