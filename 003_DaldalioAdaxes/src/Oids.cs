namespace Daldalio.Adaxes
{
    /// <summary>
    /// Identifies object identifiers and prefixes reserved by Daldalio LTD, used
    /// in Active Directory. 
    /// See http://www.openldap.org/faq/index.cgi?file=1037 for details
    /// </summary>
    public static class Oids
    {
        /// <summary>
        /// The "Daldalio" name in object identifier (OID) specification. 
        /// The root of private OIDs supplied by InterNIC
        /// </summary>
        public const string Daldalio = "1.3.6.1.4.1.15741";

        /// <summary>
        /// Object identifier of the Adaxes project. Might be used as a prefix for
        /// the @type attribute of different objects possible in the Adaxes
        /// managed environment
        /// </summary>
        public const string DaldalioAdaxesProject = "1.3.6.1.4.1.15741.2";

        /// <summary>
        /// OID prefix for attributes defined in the Active Directory schema by Daldalio
        /// </summary>
        public const string DaldalioAdaxesAttributeTypes = "1.3.6.1.4.1.15741.2.1";

        /// <summary>
        /// OID prefix for object classes defined in the Active Directory schema by Daldalio
        /// </summary>
        public const string DaldalioAdaxesObjectTypes = "1.3.6.1.4.1.15741.2.2";

        /// <summary>
        /// OID prefix for AzureAD object types defined in the Active Directory schema by Daldalio
        /// </summary>
        public const string DaldalioAdaxesAzureADObjectTypes = "1.3.6.1.4.1.15741.2.6";

        /// <summary>
        /// OID prefix for object classes/attributes defined in the Active Directory schema by Daldalio
        /// </summary>
        public const string DaldalioAdaxesAzureADAttributes = "1.3.6.1.4.1.15741.2.5";

        /// <summary>
        /// Object identifier for the Adaxes service object in AD
        /// </summary>
        public const string AdaxesService = DaldalioAdaxesProject + ".3.1";

        
        /// <summary>
        /// Object identifier for the Web UI service object in AD
        /// </summary>
        public const string WebUIService = DaldalioAdaxesProject + ".3.2";

        /// <summary>
        /// Object identifier for the SelfServiceClient  in AD
        /// </summary>
        public const string SelfServiceClient = DaldalioAdaxesProject + ".3.3";

        /// <summary>
        /// Object identifier for Exchange attributes 
        /// https://www.alvestrand.no/objectid/
        /// </summary>
        public const string MsExchAttributesPrefix = "1.2.840.113556.1.4.7000.102";

        /// <summary>
        /// Object identifier for Exchange RecipientTypeDetails attribute 
        /// https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxotext/54e22868-35d2-4bef-bf1a-f9c2969a62d9
        /// https://www.alvestrand.no/objectid/
        /// </summary>
        public const string MsExchRecipientTypeDetails = MsExchAttributesPrefix + ".50855"; // MsExchRecipientTypeDetails

        /// <summary>
        /// Represents OID for the 'top' object class
        /// </summary>
        public const string Top = "2.5.6.0";

        /// <summary>
        /// Represents OID for the 'person' object class
        /// </summary>
        public const string Person= "2.5.6.6";

        /// <summary>
        /// Represents OID for the 'organizationalUnit' object class
        /// </summary>
        public const string OrganizationalUnit = "2.5.6.5";

        /// <summary>
        /// Represents OID for the 'organizationalPerson' object class
        /// </summary>
        public const string OrganizationalPerson = "2.5.6.7";

        /// <summary>
        /// Represents OID for the 'device' object class
        /// </summary>
        public const string Device = "2.5.6.14";


        /// <summary>
        /// Represents OID for the 'leaf' object class
        /// </summary>
        public const string Leaf = "1.2.840.113556.1.5.20";

        /// <summary>
        /// Represents OID for the 'container' object class
        /// </summary>
        public const string Container = "1.2.840.113556.1.3.23";

        /// <summary>
        /// Represents OID for the 'group' object class
        /// </summary>
        public const string Group = "1.2.840.113556.1.5.8";

        /// <summary>
        /// Represents OID for the 'user' object class
        /// </summary>
        public const string User = "1.2.840.113556.1.5.9";

        /// <summary>
        /// Represents OID for the 'computer' object class
        /// </summary>
        public const string Computer = "1.2.840.113556.1.3.30"; 

        /// <summary>
        /// Represents OID for the 'connectionPoint' object class
        /// </summary>
        public const string ConnectionPoint = "1.2.840.113556.1.5.14"; 

        /// <summary>
        /// Represents OID for the 'printQueue' object class
        /// </summary>
        public const string PrintQueue = "1.2.840.113556.1.5.23";

        /// <summary>
        /// Represents OID for the 'builtinDomain' object class
        /// </summary>
        public const string BuiltinDomain = "1.2.840.113556.1.5.4";

        /// <summary>
        /// Represents OID for the 'domain' object class
        /// </summary>
        public const string Domain = "1.2.840.113556.1.5.66";

        /// <summary>
        /// Represents OID for the 'domainDNS' object class
        /// </summary>
        public const string DomainDns = "1.2.840.113556.1.5.67"; 

        /// <summary>
        /// Represents OID for the 'contact' object class
        /// </summary>
        public const string Contact = "1.2.840.113556.1.5.15";

        /// <summary>
        /// Represents OID for the 'msDS-Device' object class
        /// </summary>
        public const string MsDsDevice = "1.2.840.113556.1.5.286"; 
        
        #region Adaxes object classes

        /// <summary>
        /// Represents OID for the 'ADMTop' object class
        /// </summary>
        public const string AdmTop = "1.3.6.1.4.1.15741.2.2.28";

        /// <summary>
        /// Represents OID for the 'ADMGroup' object class
        /// </summary>
        public const string AdmGroup = "1.3.6.1.4.1.15741.2.2.44";


        /// <summary>
        /// Represents OID for the 'ADMRoomMailbox' object class
        /// </summary>
        public const string AdmRoomMailbox = DaldalioAdaxesProject + ".4.1"; // Management of lectures, conference rooms and other location resoures mailboxes

        /// <summary>
        /// Represents OID for the 'ADMEquipmentMailbox' object class
        /// </summary>
        public const string AdmEquipmentMailbox = DaldalioAdaxesProject + ".4.2"; // Management of projectors, laptops and similar protable equipment mailboxes

        /// <summary>
        /// Represents OID for the 'ADMLinkedMailbox' object class
        /// </summary>
        public const string AdmLinkedMailbox = DaldalioAdaxesProject + ".4.4"; // Management of directory users connect to Exchange resource forests mailboxes

        /// <summary>
        /// Represents OID for the 'ADMSharedMailbox' object class
        /// </summary>
        public const string AdmPublicFolderMailbox = DaldalioAdaxesProject + ".4.5"; // Management of shared mailboxes

        /// <summary>
        /// Represents OID for the 'ADMSystemMailbox' object class
        /// </summary>
        public const string AdmSystemMailbox = DaldalioAdaxesProject + ".4.6"; // Management of system notification mailboxes

        /// <summary>
        /// Represents OID for the 'ADMResourceMailboxExtendingObject' object class
        /// </summary>
        public const string AdmResourceMailboxExtendingObject = DaldalioAdaxesObjectTypes + ".130";

        #endregion

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string CN = "2.5.4.3";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string SN = "2.5.4.4";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string C = "2.5.4.6";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string L = "2.5.4.7";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string St = "2.5.4.8";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string OU = "2.5.4.11";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string Title = "2.5.4.12";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string Description = "2.5.4.13";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string PostalCode = "2.5.4.17";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string PhysicalDeliveryOfficeName = "2.5.4.19";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string TelephoneNumber = "2.5.4.20";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string Member = "2.5.4.31";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string Owner = "2.5.4.32";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string GivenName = "2.5.4.42";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string DistinguishedName = "2.5.4.49";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string OtherTelephone = "1.2.840.113556.1.2.18";

        /// <summary>
        /// Object identifier http://www.alvestrand.no/objectid/top.html
        /// </summary>
        public const string MemberOf = "1.2.840.113556.1.2.102";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string FacsimileTelephoneNumber = "2.5.4.23";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string OtherFacsimileTelephoneNumber = "1.2.840.113556.1.4.646";


        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Photo = "0.9.2342.19200300.100.1.7";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string DC = "0.9.2342.19200300.100.1.25";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Mobile = "0.9.2342.19200300.100.1.41";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string HomePhone = "0.9.2342.19200300.100.1.20";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Pager = "0.9.2342.19200300.100.1.42";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string TelephoneAssistant = "1.2.840.113556.1.2.79";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Name = "1.2.840.113556.1.4.1"; // displays "Full Name" in AD UC; not displayed in UC 2003

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string IPPhone = "1.2.840.113556.1.4.721";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string ObjectGuid = "1.2.840.113556.1.4.2"; 

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Mail = "0.9.2342.19200300.100.1.3"; // displays "E-mail Address" in AD UC; works in AD UC and Exchange UC 5.5

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string DisplayName = "1.2.840.113556.1.2.13"; // displays "Display Name" in AD UC 2003

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string UserAccountControl = "1.2.840.113556.1.4.8";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string PwdLastSet = "1.2.840.113556.1.4.96";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string LockoutTime = "1.2.840.113556.1.4.662";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string SamAccountName = "1.2.840.113556.1.4.221";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string UserPrincipalName = "1.2.840.113556.1.4.656";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string MailNickname = "1.2.840.113556.1.2.447";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string PersonalTitle = "1.2.840.113556.1.2.615";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Company = "1.2.840.113556.1.2.146";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Department = "1.2.840.113556.1.2.141";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string Co = "1.2.840.113556.1.2.131";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string StreetAddress = "1.2.840.113556.1.2.256";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string HomeDrive = "1.2.840.113556.1.4.45";

        /// <summary>
        /// Object identifier http://opalsoft.net/adreport/guide/attributes.htm?
        /// </summary>
        public const string WhenCreated = "1.2.840.113556.1.2.2";


        #region Adaxes attributes

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string EmployeeId = "1.2.840.113556.1.4.35"; // employeeID in AD

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string Division = "1.2.840.113556.1.4.261";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string EmployeeType = "1.2.840.113556.1.2.613";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string WwwHomePage = "1.2.840.113556.1.2.464";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string OtherMailbox = "1.2.840.113556.1.4.651";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string Manager = "0.9.2342.19200300.100.1.10";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string MsDsPreferredDataLocation = "1.2.840.113556.1.4.2366";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string PreferredLanguage = "2.16.840.1.113730.3.1.39";

        /// <summary>
        /// Object identifier
        /// </summary>
        public const string ProxyAddresses = "1.2.840.113556.1.2.210";

        /// <summary>
        /// Object identifier 
        /// https://docs.microsoft.com/en-ca/openspecs/windows_protocols/ms-oxocfg/e28b8fa9-7dcd-45cf-9ba9-645cda074779
        /// </summary>
        public const string MsExchHideFromAddressLists = "1.2.840.113556.1.4.7000.102.73";

        #endregion

        /// <summary>
        /// Object identifier for the password property of the native AD user account
        /// </summary>
        public const string UnicodePwd = "1.2.840.113556.1.4.90";

        /// <summary>
        /// Object identifier for the photo property of the native AD user account
        /// </summary>
        public const string ThumbnailPhoto = "2.16.840.1.113730.3.1.35";

        /// <summary>
        /// Object identifier for the native AD security group type
        /// </summary>
        public const string GroupType = "1.2.840.113556.1.4.750";

        #region Azure AD -specific objects

        /// <summary>
        /// Desription:     msDS-isEnabled
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsIsEnabled = "1.2.840.113556.1.4.2248";

        /// <summary>
        /// Desription:     altSecurityIdentities
        /// Object class:   msDS-Device
        /// </summary>
        public const string AltSecurityIdentities = "1.2.840.113556.1.4.867";
        /// <summary>
        /// Desription:     msDS-DeviceID
        /// Object class:   msDS-Device
        /// </summary>

        public const string MsDsDeviceId = "1.2.840.113556.1.4.2252";
        /// <summary>
        /// Desription:     msDS-ApproximateLastLogonTimeStamp
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsApproximateLastLogonTimeStamp = "1.2.840.113556.1.4.2262";

        /// <summary>
        /// Desription:     msDS-IsCompliant
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsIsCompliant = "1.2.840.113556.1.4.2314";

        /// <summary>
        /// Desription:     msDS-IsManaged
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsIsManaged = "1.2.840.113556.1.4.2270";

        /// <summary>
        /// Description:    msDS-DeviceOSType
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsDeviceOsType = "1.2.840.113556.1.4.2249";

        /// <summary>
        /// Description:    msDS-DeviceOSVersion
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsDeviceOsVersion = "1.2.840.113556.1.4.2250";
        /// <summary>
        /// Description:    msDS-DeviceTrustType
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsDeviceTrustType = "1.2.840.113556.1.4.2325";
        /// <summary>
        /// Description:    msDS-RegisteredOwner
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsRegisteredOwner = "1.2.840.113556.1.4.2258";

        /// <summary>
        /// Description:    msDS-RegisteredUsers
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsRegisteredUsers = "1.2.840.113556.1.4.2263";

        /// <summary>
        /// Description:    msDS-AadObjectId
        /// Object class:   msDS-Device
        /// </summary>
        public const string MsDsAadObjectId = "1.2.840.113556.1.6.54.2.3";

        #endregion
    }
}
