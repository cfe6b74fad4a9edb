/*
 * Describes one Exchange mobile device as a plain data object that XmlSerializer reads and writes
 * through public properties. Enum, reference and nullable fields are marked XmlIgnore and instead
 * travel through companion Serialized properties that map them to integers or strings. DateTime
 * setters stamp values as UTC, and separate read-only properties convert them to local time.
 * Access state and wipe status follow a pending-change pattern: a nullable field holds an
 * uncommitted value, a LastCommitted field holds the stored one, and the public getter prefers the
 * pending value. HasModifications reports whether anything is pending, and the Reset methods
 * discard pending changes.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Resources = Daldalio.Adaxes.Adsi.Resources;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Public, with public read/write properties, because XmlSerializer handles only public
    /// members. Serializable also lets runtime serialization copy the private fields.
    /// </summary>
    [Serializable]
    public class AdmExchangeMobileDevice : IAdmExchangeMobileDevice
    {
        #region Fields

        private  String                    identity;
        private  String                    deviceId;
        private  String                    deviceType;
        private  String                    deviceFriendlyName;
        private  String                    deviceModel;
        private  String                    devicePhoneNumber;
        private  String                    deviceMobileOperator;
        private  String                    deviceImei;
        private  String                    deviceOS;
        private  String                    deviceOSLanguage;
        private  String                    deviceUserAgent;
        /// <summary>
        /// Kept as the concrete AdmObjectReference so the serialized accessor can call Serialize on
        /// it; the public property exposes it only as the interface.
        /// </summary>
        private  AdmObjectReference        devicePolicyApplied;

        private  ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM
                                           devicePolicyApplicationStatus;
        private  DateTime                  lastPolicyUpdateTimeUtc;

        private  String                    clientType;
        private  String                    clientVersion;

        /// <summary>
        /// Pending access state. Null means no uncommitted change, and DeviceAccessState then falls
        /// back to deviceAccessStateLastCommitted.
        /// </summary>
        private  ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM?
                                           deviceAccessState = null;
        private  ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM
                                           deviceAccessStateLastCommitted;
        private  ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM
                                           deviceAccessStateReason;
        /// <summary>
        /// Pending wipe status, null when nothing awaits commit. It follows the same pattern as
        /// deviceAccessState, with wipeStatusLastCommitted as the fallback.
        /// </summary>
        private  ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM?
                                           wipeStatus                   = null;
        private  ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM
                                           wipeStatusLastCommitted;
        /// <summary>
        /// Counts as a pending modification on its own in HasModifications, independent of the two
        /// nullable fields.
        /// </summary>
        private  Boolean                   isWaitingForDeletion;

        private  DateTime                  firstSyncTimeUtc;
        private  DateTime                  lastSuccessSyncUtc;
        private  Int32                     numberOfFoldersSynced;
        #endregion

        #region Constants
        /// <summary>
        /// Integer written in place of a null pending access state or wipe status; reading it back
        /// restores null.
        /// </summary>
        private  const  Int32  NullValueSerialized   = -1;
        #endregion

        #region Serialization properties

        [XmlAttribute("deviceId")]
        public
        String
        DeviceId
        {
            get
            {
                return  deviceId;
            }
            set
            {
                deviceId = value;
            }
        }

        [XmlAttribute("deviceType")]
        public
        String
        DeviceType
        {
            get 
            {
                return  deviceType;
            }
            set
            {
                deviceType = value;
            }
        }

        [XmlAttribute("deviceFriendlyName")]
        public
        String
        DeviceFriendlyName
        {
            get
            {
                return  deviceFriendlyName;
            }
            set
            {
                deviceFriendlyName = value;
            }
        }

        [XmlAttribute("deviceModel")]
        public
        String
        DeviceModel
        {
            get
            {
                return  deviceModel;
            }
            set
            {
                deviceModel = value;
            }
        }

        [XmlAttribute("devicePhoneNumber")]
        public
        String
        DevicePhoneNumber
        {
            get
            {
                return  devicePhoneNumber;
            }
            set
            {
                devicePhoneNumber = value;
            }
        }

        [XmlAttribute("deviceMobileOperator")]
        public
        String
        DeviceMobileOperator
        {
            get
            {
                return  deviceMobileOperator;
            }
            set
            {
                deviceMobileOperator = value;
            }
        }

        [XmlAttribute("deviceImei")]
        public
        String
        DeviceImei
        {
            get
            {
                return  deviceImei;
            }
            set
            {
                deviceImei = value;
            }
        }

        [XmlAttribute("deviceOS")]
        public
        String
        DeviceOS
        {
            get
            {
                return  deviceOS;
            }
            set
            {
                deviceOS = value;
            }
        }

        [XmlAttribute("deviceOSLanguage")]
        public
        String
        DeviceOSLanguage
        {
            get
            {
                return  deviceOSLanguage;
            }
            set
            {
                deviceOSLanguage = value;
            }
        }

        [XmlAttribute("deviceUserAgent")]
        public
        String
        DeviceUserAgent
        {
            get
            {
                return  deviceUserAgent;
            }
            set
            {
                deviceUserAgent = value;
            }
        }

        /// <summary>
        /// Hidden from XML because XmlSerializer cannot serialize an interface-typed property;
        /// DevicePolicyAppliedSerialized carries the value instead.
        /// </summary>
        [XmlIgnore]
        public
        IAdmObjectReference
        DevicePolicyApplied
        {
            get
            {
                return  devicePolicyApplied;
            }
            set
            {
                // Converts any IAdmObjectReference to the concrete type through
                // ToAdmObjectReference before storing it.
                devicePolicyApplied = AdmObjectReference.ToAdmObjectReference(value);
            }
        }

        [XmlAttribute("devicePolicyApplied")]
        public
        String
        DevicePolicyAppliedSerialized
        {
            get
            {
                // A null reference is returned as a null string, which XmlSerializer leaves out of
                // the output rather than writing an empty attribute.
                if  ( devicePolicyApplied == null )
                {
                    return  null;
                }

                return  devicePolicyApplied.Serialize();
            }
            set
            {
                // Null and empty are both read as no policy, so a missing or blank attribute
                // leaves devicePolicyApplied null; any other text goes to the AdmObjectReference
                // constructor.
                if  ( String.IsNullOrEmpty(value) )
                {
                    devicePolicyApplied = null;
                }
                else
                {
                    devicePolicyApplied = new AdmObjectReference(value);
                }
            }
        }

        /// <summary>
        /// Enum value kept out of XML; DevicePolicyApplicationStatusSerialized carries it as an
        /// integer.
        /// </summary>
        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM
        DevicePolicyApplicationStatus
        {
            get
            {
                return  devicePolicyApplicationStatus;
            }
            set
            {
                devicePolicyApplicationStatus = value;
            }
        }

        [XmlAttribute("lastPolicyUpdateTimeUtc")]
        public
        DateTime
        LastPolicyUpdateTimeUtc
        {
            get
            {
                return  lastPolicyUpdateTimeUtc;
            }
            set
            {
                // SpecifyKind only relabels the value as UTC and does not shift the clock time. A
                // deserialized time with an unspecified kind is therefore taken to be UTC already,
                // and LastPolicyUpdateTime converts it for display.
                lastPolicyUpdateTimeUtc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
        }

        [XmlIgnore]
        public
        DateTime
        LastPolicyUpdateTime
        {
            get
            {
                // Read-only local view. ToLocalTime shifts the value by the machine's current time
                // zone, so the result depends on where the code runs.
                return  lastPolicyUpdateTimeUtc.ToLocalTime();
            }
        }

        [XmlAttribute("devicePolicyApplicationStatus")]
        public
        Int32
        DevicePolicyApplicationStatusSerialized
        {
            get
            {
                return  (Int32)devicePolicyApplicationStatus;
            }
            set
            {
                // Casts any integer back to the enum without a range check, unlike the
                // DeviceAccessState and WipeStatus setters, which validate.
                devicePolicyApplicationStatus = (ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM)value;
            }
        }

        [XmlAttribute("clientType")]
        public
        String
        ClientType
        {
            get
            {
                return  clientType;
            }
            set
            {
                clientType = value;
            }
        }

        [XmlAttribute("clientVersion")]
        public
        String
        ClientVersion
        {
            get
            {
                return  clientVersion;
            }
            set
            {
                clientVersion = value;
            }
        }

        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM
        DeviceAccessState
        {
            get
            {
                // The pending value wins; without one, the last committed state is returned, so
                // callers always see the effective state.
                if  ( deviceAccessState.HasValue )
                {
                    return  deviceAccessState.Value;
                }
                else
                {
                    return  deviceAccessStateLastCommitted;
                }
            }
            set
            {
                // Setting the committed value clears the pending change instead of recording it,
                // so undoing a change by hand leaves no pending access state. This comparison runs
                // before validation, so the committed value is accepted even if it lies outside
                // the allowed set.
                if  ( value == deviceAccessStateLastCommitted )
                {
                    deviceAccessState = null;
                }
                else
                {
                    // Only ALLOWED and BLOCKED may be set as a change. Any other state makes
                    // EnsurePropertyValueIsValid throw ArgumentException and leaves the pending
                    // value untouched.
                    EnsurePropertyValueIsValid(
                        value,
                        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_ALLOWED,
                        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_BLOCKED
                    );

                    deviceAccessState = value;
                }
            }
        }

        [XmlAttribute("deviceAccessState")]
        public
        Int32
        DeviceAccessStateSerialized
        {
            get
            {
                // Writes -1 when no change is pending. For example, a pending BLOCKED is written
                // as BLOCKED's underlying integer.
                if  ( deviceAccessState.HasValue )
                {
                    return  (Int32)deviceAccessState.Value;
                }
                else
                {
                    return  NullValueSerialized;
                }
            }
            set
            {
                // Restores the pending value exactly as written, with no comparison against the
                // committed value and no validation, so an XML round trip reproduces the same
                // pending state.
                if  ( value == NullValueSerialized )
                {
                    deviceAccessState = null;
                }
                else
                {
                    deviceAccessState = (ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM)value;
                }
            }
        }

        /// <summary>
        /// Reset all changes that were made to the device access state.
        /// </summary>
        public void ResetDeviceAccessState()
        {
            // Clears only the pending field and leaves deviceAccessStateLastCommitted untouched,
            // so DeviceAccessState reverts to the committed state.
            deviceAccessState = null;
        }

        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM
        DeviceAccessStateLastCommitted
        {
            get
            {
                return  deviceAccessStateLastCommitted;
            }
            set
            {
                deviceAccessStateLastCommitted = value;
            }
        }

        /// <summary>
        /// The committed state is always written as its integer and read back by a plain cast; it
        /// has no null marker.
        /// </summary>
        [XmlAttribute("deviceAccessStateLastCommitted")]
        public
        Int32
        DeviceAccessStateLastCommittedSerialized
        {
            get
            {
                return  (Int32)deviceAccessStateLastCommitted;
            }
            set
            {
                deviceAccessStateLastCommitted = (ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM)value;
            }
        }

        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM
        DeviceAccessStateReason
        {
            get
            {
                return  deviceAccessStateReason;
            }
            set
            {
                deviceAccessStateReason = value;
            }
        }

        [XmlAttribute("deviceAccessStateReason")]
        public
        Int32
        DeviceAccessStateReasonSerialized
        {
            get
            {
                return  (Int32)deviceAccessStateReason;
            }
            set
            {
                deviceAccessStateReason = (ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM)value;
            }
        }

        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM
        WipeStatus
        {
            get
            {
                // Same fallback as DeviceAccessState: the pending wipe status if one is set,
                // otherwise the committed one.
                if  ( wipeStatus.HasValue )
                {
                    return  wipeStatus.Value;
                }
                else
                {
                    return  wipeStatusLastCommitted;
                }
            }
            set
            {
                if  ( value == wipeStatusLastCommitted )
                {
                    wipeStatus = null;
                }
                else
                {
                    // OK, ACCOUNTWIPEPENDING and WIPEPENDING are the only values allowed as a
                    // change; any other value throws before wipeStatus is touched. A value equal
                    // to wipeStatusLastCommitted was already handled above and clears the pending
                    // change.
                    EnsurePropertyValueIsValid(
                        value,
                        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_OK,
                        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPEPENDING,
                        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_WIPEPENDING
                    );

                    wipeStatus = value;
                }
            }
        }

        [XmlAttribute("wipeStatus")]
        public
        Int32
        WipeStatusSerialized
        {
            get
            {
                if  ( wipeStatus.HasValue )
                {
                    return  (Int32)wipeStatus.Value;
                }
                else
                {
                    return  NullValueSerialized;
                }
            }
            set
            {
                // -1 maps back to null, so a device with no pending wipe change round-trips
                // through XML with none.
                if  ( value == NullValueSerialized )
                {
                    wipeStatus = null;
                }
                else
                {
                    wipeStatus = (ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM)value;
                }
            }
        }

        /// <summary>
        /// Reset all changes that were made to the wipe status.
        /// </summary>
        public void ResetWipeStatus()
        {
            // Discards only the pending wipe status; the committed one stays and becomes what
            // WipeStatus returns.
            wipeStatus = null;
        }

        [XmlIgnore]
        public
        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM
        WipeStatusLastCommitted
        {
            get
            {
                return  wipeStatusLastCommitted;
            }
            set
            {
                wipeStatusLastCommitted = value;
            }
        }

        [XmlAttribute("wipeStatusLastCommitted")]
        public
        Int32
        WipeStatusLastCommittedSerialized
        {
            get
            {
                return  (Int32)wipeStatusLastCommitted;
            }
            set
            {
                wipeStatusLastCommitted = (ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM)value;
            }
        }

        /// <summary>
        /// Unlike the access and wipe states, this flag has no committed counterpart; while it is
        /// true, it alone makes HasModifications return true.
        /// </summary>
        [XmlAttribute("isWaitingForDeletion")]
        public
        Boolean
        IsWaitingForDeletion
        {
            get
            {
                return  isWaitingForDeletion;
            }
            set
            {
                isWaitingForDeletion = value;
            }
        }

        [XmlIgnore]
        public
        DateTime
        FirstSyncTime
        {
            get
            {
                // Converts the stored UTC time to local time on every read. There is no setter, so
                // only FirstSyncTimeUtc is serialized.
                return  firstSyncTimeUtc.ToLocalTime();
            }
        }

        [XmlAttribute("firstSyncTimeUtc")]
        public
        DateTime
        FirstSyncTimeUtc
        {
            get
            {
                return  firstSyncTimeUtc;
            }
            set
            {
                // Stamps the kind as UTC without converting the time, in the same way as the other
                // UTC timestamps.
                firstSyncTimeUtc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
        }

        [XmlIgnore]
        public
        DateTime
        LastSuccessSync
        {
            get
            {
                return  lastSuccessSyncUtc.ToLocalTime();
            }
        }

        [XmlAttribute("lastSuccessSyncUtc")]
        public
        DateTime
        LastSuccessSyncUtc
        {
            get
            {
                return  lastSuccessSyncUtc;
            }
            set
            {
                lastSuccessSyncUtc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
        }

        [XmlAttribute("numberOfFoldersSynced")]
        public
        Int32
        NumberOfFoldersSynced
        {
            get
            {
                return  numberOfFoldersSynced;
            }
            set
            {
                numberOfFoldersSynced = value;
            }
        }

        #endregion

        #region Additional properties for internal usage

        /// <summary>
        /// Grouped with the internal-usage members but public, because XmlSerializer only reads and
        /// writes public properties; it is serialized as the identity attribute.
        /// </summary>
        [XmlAttribute("identity")]
        public String
        Identity
        {
            get
            {
                return  identity;
            }
            set
            {
                identity = value;
            }
        }
        
        #endregion

        /// <summary>
        /// Check if there are changes to be committed.
        /// </summary>
        /// <returns>True if there are changes to commit; otherwise, false.</returns>
        public bool HasModifications()
        {
            // Any one of the three conditions is enough. The result is false only when both
            // pending fields are null and the deletion flag is off; changes to the plain string
            // and date properties are never counted.
            if (deviceAccessState.HasValue)
            {
                return true;
            }
            if (wipeStatus.HasValue)
            {
                return true;
            }
            if (isWaitingForDeletion)
            {
                return true;
            }
            return false;
        }

        #region Other methods

        /// <summary>
        /// Throws ArgumentException unless specifedValues equals one of validValues. Enum.Equals
        /// compares both type and value, so an equal number from another enum type does not match.
        /// </summary>
        private
        static
        void
        EnsurePropertyValueIsValid(
            Enum            specifedValues,
            params Enum[]   validValues
            )
        {
            String  messageToThrow;

            foreach  ( Enum validValue in validValues )
            {
                if  ( specifedValues.Equals(validValue) )
                {
                    return;
                }
            }

            // With one allowed value, the message template takes it directly. The callers here
            // pass two or three values, which take the else branch.
            if  ( validValues.Length == 1 )
            {
                messageToThrow = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorValidateEnumPropValueTemplate,
                    validValues[0]
                );
            }
            else
            {
                StringBuilder   lastValuesBuilder = new StringBuilder();
                // Joins every value except the last with commas, then AndTemplate pairs that list
                // with the last value. For OK, ACCOUNTWIPEPENDING and WIPEPENDING, the loop
                // appends the names of the first two separated by a comma, and AndTemplate adds
                // WIPEPENDING.
                for (Int32 i = 0; i < validValues.Length - 1; i++)
                {
                    if  ( i != 0 )
                    {
                        lastValuesBuilder.Append(", ");
                    }

                    lastValuesBuilder.Append(validValues[i]);
                }

                // The StringBuilder is passed as a format argument, so String.Format takes its
                // text through ToString.
                String
                andValues = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.AndTemplate,
                    lastValuesBuilder,
                    validValues[validValues.Length - 1]
                );
                messageToThrow = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorValidateEnumPropValueTemplate,
                    andValues
                );
            }
                
            throw  new ArgumentException(messageToThrow);
        }

        /// <summary>
        /// Get the string representation of this object.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // Null fields concatenate as empty text, so a device with neither field set prints as
            // " ()"; for example, model M and id 7 give "M (7)".
            return deviceModel + " (" + deviceId + ")";
        }

        #endregion
    }
}
