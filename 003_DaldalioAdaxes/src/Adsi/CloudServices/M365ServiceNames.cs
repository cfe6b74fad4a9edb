/*
 * Holds string constants for the cloud-service identifiers declared in this namespace, one per
 * service, with no other members or logic. Every value comes from nameof, so each string is
 * exactly its own identifier, spelled and cased as written: SHAREPOINTWAC holds "SHAREPOINTWAC"
 * and MIP_S_Exchange holds "MIP_S_Exchange".
 */
namespace Daldalio.Adaxes.Adsi.CloudServices
{
    /// <summary>
    /// Static and internal, so the constants are read directly as M365ServiceNames members from
    /// within the same assembly and nothing is ever instantiated.
    /// </summary>
    internal static class
        M365ServiceNames
    {
        /// <summary>
        /// Renaming any constant below also changes its string value, because nameof yields the new
        /// identifier; stored data or text that matches the old spelling would no longer equal it.
        /// </summary>
        public const string SHAREPOINTWAC = nameof(SHAREPOINTWAC);
        public const string SHAREPOINTDESKLESS = nameof(SHAREPOINTDESKLESS);
        public const string SHAREPOINTENTERPRISE = nameof(SHAREPOINTENTERPRISE);
        public const string SHAREPOINTLITE = nameof(SHAREPOINTLITE);
        /// <summary>
        /// SHAREPOINTENTERPRISE is a prefix of this value, so a starts-with test on the shorter
        /// name also matches this one; the same holds for the other _MIDMARKET, _EDU, _ADDON and
        /// _P2 names.
        /// </summary>
        public const string SHAREPOINTENTERPRISE_MIDMARKET = nameof(SHAREPOINTENTERPRISE_MIDMARKET);
        public const string SHAREPOINTSTANDARD = nameof(SHAREPOINTSTANDARD);
        public const string SHAREPOINTSTANDARD_EDU = nameof(SHAREPOINTSTANDARD_EDU);
        public const string EXCHANGE_L_STANDARD = nameof(EXCHANGE_L_STANDARD);
        public const string EXCHANGE_S_STANDARD_MIDMARKET = nameof(EXCHANGE_S_STANDARD_MIDMARKET);
        public const string EXCHANGE_S_STANDARD = nameof(EXCHANGE_S_STANDARD);
        public const string EXCHANGE_S_DESKLESS = nameof(EXCHANGE_S_DESKLESS);
        public const string EXCHANGE_S_ENTERPRISE = nameof(EXCHANGE_S_ENTERPRISE);
        public const string EXCHANGE_S_ARCHIVE = nameof(EXCHANGE_S_ARCHIVE);
        public const string EXCHANGE_S_FOUNDATION = nameof(EXCHANGE_S_FOUNDATION);
        public const string EXCHANGEONLINE_MULTIGEO = nameof(EXCHANGEONLINE_MULTIGEO);
        /// <summary>
        /// The digits and unit belong to the identifier, so the value is the literal text
        /// EXCHANGE_STORAGE_50GB, not a quantity.
        /// </summary>
        public const string EXCHANGE_STORAGE_50GB = nameof(EXCHANGE_STORAGE_50GB);
        public const string MCOLITE = nameof(MCOLITE);
        public const string MCOSTANDARD_MIDMARKET = nameof(MCOSTANDARD_MIDMARKET);
        public const string MCOSTANDARD = nameof(MCOSTANDARD);
        public const string YAMMER_ENTERPRISE = nameof(YAMMER_ENTERPRISE);
        public const string EOP_ENTERPRISE = nameof(EOP_ENTERPRISE);
        public const string INTUNE_O365 = nameof(INTUNE_O365);
        public const string ATP_ENTERPRISE = nameof(ATP_ENTERPRISE);
        public const string LOCKBOX_ENTERPRISE = nameof(LOCKBOX_ENTERPRISE);
        public const string EXCHANGE_ANALYTICS = nameof(EXCHANGE_ANALYTICS);
        public const string MCOEV = nameof(MCOEV);
        public const string MCOMEETADV = nameof(MCOMEETADV);
        public const string RMS_S_ENTERPRISE = nameof(RMS_S_ENTERPRISE);
        public const string RMS_S_PREMIUM = nameof(RMS_S_PREMIUM);
        /// <summary>
        /// RMS_S_PREMIUM is a prefix of this value, so only an exact comparison tells the two
        /// apart.
        /// </summary>
        public const string RMS_S_PREMIUM2 = nameof(RMS_S_PREMIUM2);
        public const string SHAREPOINT_PROJECT = nameof(SHAREPOINT_PROJECT);
        public const string THREAT_INTELLIGENCE = nameof(THREAT_INTELLIGENCE);
        /// <summary>
        /// Mixed case survives into the value here and in MIP_S_Exchange, so a case-sensitive
        /// comparison must use this exact casing.
        /// </summary>
        public const string O365_SB_Relationship_Management = nameof(O365_SB_Relationship_Management);
        public const string MICROSOFTBOOKINGS = nameof(MICROSOFTBOOKINGS);
        public const string AAD_PREMIUM = nameof(AAD_PREMIUM);
        public const string AAD_PREMIUM_P2 = nameof(AAD_PREMIUM_P2);
        public const string VISIOONLINE = nameof(VISIOONLINE);
        public const string ONEDRIVE_BASIC = nameof(ONEDRIVE_BASIC);
        public const string ONEDRIVESTANDARD = nameof(ONEDRIVESTANDARD);
        public const string ONEDRIVEENTERPRISE = nameof(ONEDRIVEENTERPRISE);
        public const string EXCHANGE_S_ARCHIVE_ADDON = nameof(EXCHANGE_S_ARCHIVE_ADDON);
        public const string INTUNE_SMBIZ = nameof(INTUNE_SMBIZ);
        public const string INTUNE_A = nameof(INTUNE_A);
        public const string MIP_S_Exchange = nameof(MIP_S_Exchange);
    }
}
