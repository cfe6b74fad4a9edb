/*
 * Defines sign-in conditions for the web interface and a holder that lets the XML serializer read
 * and write any one of them. Each condition shown compares the signed-in user from an access token
 * with a configured object reference: group membership, the user's own identity, or the container
 * the user sits in. IsConditionMet returns true when the match result agrees with the IsOperator
 * setting, so an unresolved reference or a missing user counts as no match. References loaded from
 * XML are handed to the deserialization context for resolution. XML elements of unrecognized kinds
 * are kept as unknown conditions that never match.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
    /// <summary>
    /// Wraps one condition so that its XML element name selects the concrete class. The
    /// parameterless constructor leaves the instance null until the serializer sets one of the two
    /// properties below.
    /// </summary>
    public class AdmWebUISignInConditionHolder
    {
        private AdmWebUISignInCondition instance;


        public AdmWebUISignInConditionHolder() { }

        public AdmWebUISignInConditionHolder(AdmWebUISignInCondition instance)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");

            this.instance = instance;
        }


        [XmlIgnore]
        public AdmWebUISignInCondition Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Each listed class maps to its own element name. The getter yields null for unknown
        /// conditions, so the serializer writes them through UknownElements instead. The setter
        /// ignores null, so it cannot erase an instance that is already set.
        /// </summary>
        [XmlElement(typeof(AdmWebUISignInGroupMemberCondition), ElementName = "groupMember", Namespace = "http://daldalio.com/adaxes")]
        [XmlElement(typeof(AdmWebUISignInBusinessUnitCondition), ElementName = "businessUnit", Namespace = "http://daldalio.com/adaxes")]
        [XmlElement(typeof(AdmWebUISignInAttrOperatorValueCondition), ElementName = "attrOperatorValue", Namespace = "http://daldalio.com/adaxes")]
        [XmlElement(typeof(AdmWebUISignInIsUserCondition), ElementName = "isUser", Namespace = "http://daldalio.com/adaxes")]
        [XmlElement(typeof(AdmWebUISignInLocationCondition), ElementName = "location", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUISignInCondition SupportedCondition
        {
            get
            {
                return instance is AdmWebUISignInUnknownCondition ? null : instance;
            }
            set
            {
                if (value != null)
                    instance = value;
            }
        }

        /// <summary>
        /// Receives any element that matches none of the names above. Only the first element is
        /// kept, wrapped as an unknown condition. On write, the stored XmlElement is returned
        /// unchanged, so it round-trips.
        /// </summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] UknownElements
        {
            get
            {
                AdmWebUISignInUnknownCondition unknownCondition = instance as AdmWebUISignInUnknownCondition;
                return unknownCondition == null ? null : new System.Xml.XmlElement[] { unknownCondition.XmlElement };
            }
            set
            {
                if (value != null && value.Length > 0)
                    instance = AdmWebUISignInUnknownCondition.Create(value[0]);
            }
        }
    }

    /// <summary>
    /// Matches when the signed-in user is a member of the configured group, counting only direct
    /// membership or also nested membership depending on CheckDirectMembersOnly.
    /// </summary>
    public class AdmWebUISignInGroupMemberCondition : AdmWebUISignInCondition, IAdmWebUISignInGroupMemberCondition
    {
        private ADM_ISOPERATOR_ENUM isOperator;
        private AdmObjectReference group;
        private bool checkDirectMembersOnly;


        [XmlIgnore]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
            set { this.isOperator = value; }
        }

        [XmlAttribute("checkDirectMembersOnly")]
        public bool CheckDirectMembersOnly
        {
            get { return this.checkDirectMembersOnly; }
            set { this.checkDirectMembersOnly = value; }
        }

        [XmlIgnore]
        public IAdmObjectReference Group
        {
            get { return this.group; }
            // A non-null value is converted to the concrete reference type; null clears the group.
            set { this.group = (value == null) ? null : AdmObjectReference.ToAdmObjectReference(value); }
        }

        /// <summary>
        /// Queues the group reference for resolution after loading; an empty reference is skipped.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            base.AfterDeserialization(context);

            if (group != null)
                context.AddAdmObjectReferencesToResolve(group);
        }


        #region AdmWebUISignInCondition Overrides

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUP_MEMBER; }
        }

        internal override bool IsConditionMet(AccessToken accessToken)
        {
            if (accessToken == null)
                throw new ArgumentNullException("accessToken");


            IAdmObject user = accessToken.GetUser();
            // Chooses the direct-membership attribute or the full-membership attribute according
            // to the flag. With no user, the list stays null.
            object[] memberOfGuids = (user == null) ? null :
                AdsiHelper.GetAttributeValues<object>(user, checkDirectMembersOnly ? "adm-DirectMemberOfGuid" : "adm-MemberOfGuid");

            byte[] groupGuid = GetGroupGuid();

            // With no usable group GUID or no membership list, nothing can match, so the result is
            // true only for ISNOT. Example: IsOperator ISNOT with an empty group reference gives
            // true, while IS gives false.
            if (groupGuid == null)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            if (memberOfGuids == null)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            // Each value is taken as a GUID byte array and compared by content. The first match
            // returns true for IS; finishing without a match returns true for ISNOT.
            foreach (byte[] guid in memberOfGuids)
                if (ByteArrayComparer.Default.Compare(guid, groupGuid) == 0)
                    return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;

            return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        #endregion


        #region XML Serialization

        [XmlAttribute("isOperator")]
        public int IsOperatorInternal
        {
            get { return (int)this.isOperator; }
            set { this.isOperator = (ADM_ISOPERATOR_ENUM)value; }
        }

        [XmlElement("groupReference", Namespace = "http://daldalio.com/adaxes")]
        public string GroupReferenceInternal
        {
            // An unset group is written as an empty string, and the setter turns an empty or null
            // string back into no group, so the two round-trip.
            get { return (group == null) ? string.Empty : group.Serialize(); }
            set
            {
                if (string.IsNullOrEmpty(value))
                    group = null;
                else
                    group = new AdmObjectReference(value);
            }
        }

        #endregion


        #region Helpers

        /// <summary>
        /// Converts the reference's GUID to the byte layout of Guid.ToByteArray, the form that the
        /// membership values are compared against. A reference with no GUID yields null.
        /// </summary>
        private byte[] GetGroupGuid()
        {
            if (group == null)
                return null;

            System.Guid? guid = AdmObjectReference.ExtractObjectGuid(group);

            return guid.HasValue ? guid.Value.ToByteArray() : null;
        }

        #endregion
    }


    /// <summary>
    /// Matches when the signed-in user is the one configured user, compared by object GUID.
    /// </summary>
    public class AdmWebUISignInIsUserCondition : AdmWebUISignInCondition, IAdmWebUISignInIsUserCondition
    {
        private ADM_ISOPERATOR_ENUM isOperator;
        private AdmObjectReference user;


        [XmlIgnore]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
            set { this.isOperator = value; }
        }

        [XmlIgnore]
        public IAdmObjectReference User
        {
            get { return this.user; }
            set { this.user = (value == null) ? null : AdmObjectReference.ToAdmObjectReference(value); }
        }


        #region AdmWebUISignInCondition Overrides

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_IS_USER; }
        }

        /// <summary>
        /// A token with no user, or a configured reference that yields no GUID, ends in the ISNOT
        /// result.
        /// </summary>
        internal override bool IsConditionMet(AccessToken accessToken)
        {
            if (accessToken == null)
                throw new ArgumentNullException("accessToken");

            IAdmObject user = accessToken.GetUser();

            if (user == null)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            System.Guid? guid = GetUserGuid();

            if (!guid.HasValue)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            // Compares the configured GUID with the user's GUID: equal gives true only for IS, and
            // different gives true only for ISNOT.
            return (guid == user.ObjectInfo.ObjectGuid) ? IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS : IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            base.AfterDeserialization(context);

            if (user != null)
                context.AddAdmObjectReferencesToResolve(user);
        }

        #endregion


        #region XML Serialization

        [XmlAttribute("isOperator")]
        public int IsOperatorInternal
        {
            get { return (int)this.isOperator; }
            set { this.isOperator = (ADM_ISOPERATOR_ENUM)value; }
        }

        [XmlElement("user", Namespace = "http://daldalio.com/adaxes")]
        public string UserInternal
        {
            get { return (user == null) ? string.Empty : user.Serialize(); }
            set
            {
                if (string.IsNullOrEmpty(value))
                    user = null;
                else
                    user = new AdmObjectReference(value);
            }
        }

        #endregion


        #region Helpers

        private System.Guid? GetUserGuid()
        {
            return (user == null) ? null : AdmObjectReference.ExtractObjectGuid(user);
        }

        #endregion
    }

    /// <summary>
    /// Matches when the signed-in user lies under the configured container. With OneLevel set, only
    /// the first ancestor GUID is checked; otherwise any ancestor GUID can match.
    /// </summary>
    public class AdmWebUISignInLocationCondition : AdmWebUISignInCondition, IAdmWebUISignInLocationCondition
    {
        private ADM_ISOPERATOR_ENUM isOperator;
        private AdmObjectReference container;
        private bool oneLevel;


        [XmlIgnore]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get { return this.isOperator; }
            set { this.isOperator = value; }
        }

        [XmlIgnore]
        public IAdmObjectReference Container
        {
            get { return this.container; }
            set { this.container = (value == null) ? null : AdmObjectReference.ToAdmObjectReference(value); }
        }

        [XmlAttribute("oneLevel")]
        public bool OneLevel
        {
            get { return this.oneLevel; }
            set { this.oneLevel = value; }
        }


        #region AdmWebUISignInCondition Overrides

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION; }
        }

        /// <summary>
        /// Checks the user, then the container GUID, then the ancestors; if any of them is missing,
        /// the result is true only for ISNOT.
        /// </summary>
        internal override bool IsConditionMet(AccessToken accessToken)
        {
            if (accessToken == null)
                throw new ArgumentNullException("accessToken");


            IAdmObject user = accessToken.GetUser();

            if (user == null)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            byte[] containerGuid = GetContainerGuid();

            if (containerGuid == null)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;

            // A user whose ancestor list is null or empty matches nothing.
            object[] parentGuids = AdsiHelper.GetAttributeValues<object>(user, "adm-AncestorsGuid");

            if (parentGuids == null || parentGuids.Length == 0)
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;


            // Only the first ancestor entry is compared, so the result depends on which ancestor
            // the attribute lists first.
            if (oneLevel)
            {
                byte[] parentGuid = (byte[])parentGuids[0];

                if (ByteArrayComparer.Default.Equals(parentGuid, containerGuid))
                    return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
                else
                    return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }
            else
            {
                // Scans all ancestors. For example, with ancestors [A, B] and container B, the
                // loop returns true for IS on the second entry.
                foreach (byte[] parentGuid in parentGuids)
                {
                    if (ByteArrayComparer.Default.Equals(parentGuid, containerGuid))
                        return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
                }

                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }
        }

        /// <summary>
        /// Queues the container reference for resolution; an unset container adds nothing.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            base.AfterDeserialization(context);

            if (container != null)
                context.AddAdmObjectReferencesToResolve(container);
        }

        #endregion


        #region XML Serialization

        [XmlAttribute("isOperator")]
        public int IsOperatorInternal
        {
            get { return (int)this.isOperator; }
            set { this.isOperator = (ADM_ISOPERATOR_ENUM)value; }
        }

        [XmlElement("container", Namespace = "http://daldalio.com/adaxes")]
        public string ContainerInternal
        {
            get { return (container == null) ? string.Empty : container.Serialize(); }
            set
            {
                if (string.IsNullOrEmpty(value))
                    container = null;
                else
                    container = new AdmObjectReference(value);
            }
        }

        #endregion


        #region Helpers
        /// <summary>
        /// Uses the same conversion as the group lookup: the reference GUID is turned into bytes so
        /// it can be compared with ancestor values by content.
        /// </summary>
        private byte[] GetContainerGuid()
        {
            if (container == null)
                return null;

            System.Guid? guid = AdmObjectReference.ExtractObjectGuid(container);

            return guid.HasValue ? guid.Value.ToByteArray() : null;
        }

        #endregion
    }

    /// <summary>
    /// Stands in for a condition whose XML element was not recognized, keeping the element so it
    /// can be written back as it was read.
    /// </summary>
    internal class AdmWebUISignInUnknownCondition : AdmWebUISignInCondition
    {
        private System.Xml.XmlElement xmlElement;


        public AdmWebUISignInUnknownCondition(System.Xml.XmlElement xmlElement)
        {
            this.xmlElement = xmlElement;
        }


        #region AdmWebUISignInCondition Overrides

        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_UNKNOWN; }
        }

        /// <summary>
        /// An unrecognized condition is never met, whatever the operator.
        /// </summary>
        internal override bool IsConditionMet(AccessToken accessToken)
        {
            return false;
        }

        #endregion


        public System.Xml.XmlElement XmlElement
        {
            get { return this.xmlElement; }
        }


        public static AdmWebUISignInUnknownCondition Create(System.Xml.XmlElement xmlElement)
        {
            System.Guid id;
            // Reads the id from the attribute named by IdAttrName; a missing or malformed value
            // falls back to Guid.Empty instead of failing.
            if (!System.Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out id))
                id = System.Guid.Empty;

            return new AdmWebUISignInUnknownCondition(xmlElement) { IdInternal = id };
        }
    }
}
