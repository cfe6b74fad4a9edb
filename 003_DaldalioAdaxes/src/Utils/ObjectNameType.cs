namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Defines the object name format.
    /// </summary>
    public enum ObjectNameType {
        /// <summary>
        /// Represents the RFC 1779 distinguished name format, 
        /// for example “CN=John Smith,OU=Executives,DC=DomA,DC=contoso,DC=local”.
        /// </summary>
        Rfc1779 = 1,
        /// <summary>
        /// Represents the canonical name format, 
        /// for example “DomA.contoso.local/Executives/John Smith”.
        /// </summary>
        Canonical = 2,
        /// <summary>
        /// Represents the object name format historically used by Windows NT, 
        /// for example “DomA\John Smith”.
        /// </summary>
        NT4 = 3,
        /// <summary>
        /// Represents the display name format.
        /// </summary>
        Display = 4,
        /// <summary>
        /// Represents the domain simple name format.
        /// </summary>
        DomainSimple = 5,
        /// <summary>
        /// Represents the enterprise simple name format.
        /// </summary>
        EnterpriseSimple = 6,
        /// <summary>
        /// Represents the name format based on the object's GUID.
        /// </summary>
        Guid = 7,
        /// <summary>
        /// Unknown, UserPrincipalName, ServicePrincipalName and SidOrSidHistoryName have no
        /// descriptions here; their values are fixed by their explicit numbers.
        /// </summary>
        Unknown = 8,
        UserPrincipalName = 9,
        /// <summary>
        /// Represents the extended canonical name format.
        /// </summary>
        CanonicalEx = 10,
        /// <summary>
        /// The values run from 1 to 12 with no member for 0. So default(ObjectNameType), or a field
        /// that was never set, holds 0, which is not a named member, and Enum.IsDefined returns
        /// false for it.
        /// </summary>
        ServicePrincipalName = 11,
        SidOrSidHistoryName = 12
    }//enum
}//ns
