namespace Daldalio.Adaxes.Service.RemoteExecution{

    /// <summary>
    /// These Identifiers are resolved at run-time. 
    /// Every (non-utility)Server API method, 
    /// that supports remote invocation, 
    /// should be assigned with one of this identifier values.
    /// Server API methods are assigned with this id values via 
    /// the DispatcherAttribute.
    /// </summary>
    public enum ServiceApiDispatcherId{

        ////  AdmDirectoryRoot  /////////////

        /// <summary>
        /// "The AdmDirectoryRoot root object" dispatcher id.
        /// </summary>
        DirectoryRoot = 0,

        /// <summary>
        /// Ids are grouped by root object: values from 0 for the directory root, from 100 for the
        /// configuration root, and from 1000 for search. A new id belongs in its group's range.
        /// Existing values must not change, because these numbers are assigned to methods through
        /// the dispatcher attribute and resolved at run time.
        /// </summary>
        DirectoryRootUsers = 1,
        ////  AdmConfigRoot  ///////////

        /// <summary>
        /// "The AdmConfigRoot - root security roles" dispatcher id.
        /// </summary>
        ConfigRootSecurityRoles   = 100,

        /// <summary>
        /// "The AdmConfigRoot - root business rules" dispatcher id.
        /// </summary>
        ConfigRootBusinessRules   = 101,

        /// <summary>
        /// "The AdmConfigRoot - root custom commands" dispatcher id.
        /// </summary>
        ConfigRootCustomCommands  = 102,

        /// <summary>
        /// "The AdmConfigRoot - managed domains" dispatcher id.
        /// </summary>
        ConfigRootManagedDomains = 103,

        /// <summary>
        /// "The AdmConfigRoot - Mail settings" dispatcher id.
        /// </summary>
        ConfigEmailSettings = 104,

        /// <summary>
        /// "The AdmConfigRoot - Licensing settings" dispatcher id.
        /// </summary>
        ConfigLicensingSettings = 105,

        /// <summary>
        /// "The AdmConfigRoot - Approval settings" dispatcher id.
        /// </summary>
        ConfigApprovalSettings = 106,

        /// <summary>
        /// "The AdmConfigRoot - Unmanaged accounts" dispatcher id.
        /// </summary>
        ConfigUnmanagedAccounts = 107,

        /// <summary>
        /// "The AdmConfigRoot - General settings" dispatcher id.
        /// </summary>
        ConfigAdmcSettings = 108,

        /// <summary>
        /// "The AdmConfigRoot - Document settings" dispatcher id.
        /// </summary>
        ConfigDocumentSettings = 109,
        
        /// <summary>
        /// "The AdmConfigRoot - Check for updates" dispatcher id.
        /// </summary>
        ConfigCheckForUpdates = 110,

        ////  AdmSearch  ///////////

        /// <summary>
        /// "The AdmSearch root object" dispatcher id.
        /// </summary>
        Search                    = 1000
    }//enum
}//ns
