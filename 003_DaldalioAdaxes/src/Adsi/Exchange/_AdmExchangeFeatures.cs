/*
 * Holds two pieces of Exchange mailbox configuration. The first type is a value object for
 * calendar processing: five settings that are copied by its copy constructor and Clone, compared
 * by value, and written to and read from the attributes of a single XML element. The second type
 * is an abstract base for mailbox features built on ExchangeParametersContainer. Its constructor
 * registers a boolean parameter under the fixed key "Enabled", and it adds an opaque
 * enable-parameters object, a parameters-modification flag and a load error message, which travel
 * through the container's additional-data object on property-list load and save. Changing Enabled
 * always counts as a modification, while the other parameters count, serialize or survive resets
 * only when the parameters-modification flag is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    #region IMailboxCalendarSettings

    /// <summary>
    /// With the default constructor, all four flags are false and AutomateProcessing holds the
    /// enum's zero value. XmlSchemaProvider points serializers at the static GetSchema overload
    /// below for the type name.
    /// </summary>
    [Serializable]
    [Guid("58B6918E-70FE-49C7-B777-F28E90DC8F80")]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmExchangeMailboxCalendarSettings")]
    [XmlRoot("mailboxCalendarSettings", Namespace = XmlSerializationHelper.AdaxesNamespace)]
    [XmlSchemaProvider("GetSchema")]
    public class AdmExchangeMailboxCalendarSettings :
        IAdmExchangeMailboxCalendarSettings, ICloneable, IXmlSerializable
    {
        #region Private fields

        /// <summary>
        /// Written to XML as an int and read back with a cast, so a stored number that matches no
        /// named member is kept as it is.
        /// </summary>
        private ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM
            automateProcessing;
        private bool addNewRequestsTentatively;
        private bool processExternalMeetingMessages;
        private bool removeForwardedMeetingNotifications;
        private bool removeOldMeetingMessages;

        #endregion

        #region Constants

        private const string XsdType = "ExchangeMailboxCalendarSettings";
        private const string XmlVersion = "1.0";
        private const string XmlAttrAutomateProcessing = "automateProcessing";
        private const string XmlAttrAddNewRequestsTentatively = "addNewRequestsTentatively";
        private const string XmlAttrProcessExternalMeetingMessages = "processExternalMeetingMessages";
        private const string XmlAttrRemoveForwardedMeetingNotifications =
            "removeForwardedMeetingNotifications";
        private const string XmlAttrRemoveOldMeetingMessages = "removeOldMeetingMessages";

        #endregion

        #region Constructors

        public AdmExchangeMailboxCalendarSettings()
        {
        }

        /// <summary>
        /// Copies the five values through the interface, so any implementation can serve as the
        /// source; a null prototype throws ArgumentNullException. Clone relies on this constructor.
        /// </summary>
        public AdmExchangeMailboxCalendarSettings(
            IAdmExchangeMailboxCalendarSettings prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            automateProcessing = prototype.AutomateProcessing;
            addNewRequestsTentatively = prototype.AddNewRequestsTentatively;
            processExternalMeetingMessages =
                prototype.ProcessExternalMeetingMessages;
            removeForwardedMeetingNotifications =
                prototype.RemoveForwardedMeetingNotifications;
            removeOldMeetingMessages = prototype.RemoveOldMeetingMessages;
        }

        #endregion

        #region IAdmExchangeMailboxCalendarSettings Members

        public bool AddNewRequestsTentatively
        {
            get
            {
                return addNewRequestsTentatively;
            }
            set
            {
                addNewRequestsTentatively = value;
            }
        }

        public ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM AutomateProcessing
        {
            get
            {
                return automateProcessing;
            }
            set
            {
                automateProcessing = value;
            }
        }

        public bool ProcessExternalMeetingMessages
        {
            get
            {
                return processExternalMeetingMessages;
            }
            set
            {
                processExternalMeetingMessages = value;
            }
        }

        public bool RemoveForwardedMeetingNotifications
        {
            get
            {
                return removeForwardedMeetingNotifications;
            }
            set
            {
                removeForwardedMeetingNotifications = value;
            }
        }

        public bool RemoveOldMeetingMessages
        {
            get
            {
                return removeOldMeetingMessages;
            }
            set
            {
                removeOldMeetingMessages = value;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// All five fields are value types, so the new instance shares no state with this one.
        /// </summary>
        public object Clone()
        {
            return new AdmExchangeMailboxCalendarSettings(this);
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Adds the core schema to the caller's set and returns the qualified XSD type name, the
        /// same name WriteXml puts in xsi:type. A null set throws.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesNamespace);
        }

        /// <summary>
        /// Returns null; the schema comes from the static overload named by XmlSchemaProvider.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the five values from attributes of the current element, using the same attribute
        /// names WriteXml writes. The version attribute that WriteXml emits is not read here.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Attributes exist only on element nodes, so a reader positioned on text, whitespace
            // or an end tag is rejected before any field is changed.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            this.automateProcessing = (ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM)
                XmlSerializationHelper.ReadIntAttribute(reader, XmlAttrAutomateProcessing, null, false);
            this.addNewRequestsTentatively = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttrAddNewRequestsTentatively, null, false);
            this.processExternalMeetingMessages = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttrProcessExternalMeetingMessages, null, false);
            this.removeForwardedMeetingNotifications = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttrRemoveForwardedMeetingNotifications, null, false);
            this.removeOldMeetingMessages = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttrRemoveOldMeetingMessages, null, false);
        }

        /// <summary>
        /// Writes xsi:type and version first, then the five values as attributes; the enum is
        /// written as its int value so ReadXml can cast it back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(
                writer, new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesNamespace));

            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            XmlSerializationHelper.WriteIntAttribute(
                writer, XmlAttrAutomateProcessing, null, (int)this.automateProcessing);
            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttrAddNewRequestsTentatively, null, this.addNewRequestsTentatively);
            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttrProcessExternalMeetingMessages, null, this.processExternalMeetingMessages);
            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttrRemoveForwardedMeetingNotifications, null, this.removeForwardedMeetingNotifications);
            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttrRemoveOldMeetingMessages, null, this.removeOldMeetingMessages);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Accepts any IAdmExchangeMailboxCalendarSettings implementation, not only this class, and
        /// treats it as equal when all five values match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(obj, this))
            {
                return true;
            }

            IAdmExchangeMailboxCalendarSettings other = obj as IAdmExchangeMailboxCalendarSettings;
            if (other == null)
            {
                return false;
            }

            return this.automateProcessing == other.AutomateProcessing
                && this.addNewRequestsTentatively == other.AddNewRequestsTentatively
                && this.processExternalMeetingMessages == other.ProcessExternalMeetingMessages
                && this.removeForwardedMeetingNotifications == other.RemoveForwardedMeetingNotifications
                && this.removeOldMeetingMessages == other.RemoveOldMeetingMessages;
        }

        /// <summary>
        /// Chains multiply-by-397 and XOR over the same five fields Equals compares, so equal
        /// instances of this class hash alike. The multiplier spreads the fields apart: settings
        /// that differ only in which single flag is true usually get different hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((automateProcessing.GetHashCode() * 397 ^
                addNewRequestsTentatively.GetHashCode()) * 397 ^
                processExternalMeetingMessages.GetHashCode()) * 397 ^
                removeForwardedMeetingNotifications.GetHashCode()) * 397 ^
                removeOldMeetingMessages.GetHashCode());
        }

        #endregion
    }

    #endregion

    #region Exchange Mailbox Feature

    /// <summary>
    /// Derived features supply FeatureType and pass the property name for their enable parameter to
    /// the constructor.
    /// </summary>
    [Serializable]
    public abstract class AdmExchangeMailboxFeature :
        ExchangeParametersContainer, IAdmExchangeMailboxFeature
    {
        #region Constants

        private const string EnabledName = "Enabled";

        #endregion

        #region Constructor

        /// <summary>
        /// Enabled, EnabledModificationEnabled, ContainsModificationsCore,
        /// ResetPropertiesWithoutModifications and ShouldParameterBeSerialized all look up this
        /// parameter by the key "Enabled", so it must stay in Parameters under that key.
        /// </summary>
        protected AdmExchangeMailboxFeature(string enablePropertyName)
        {
            BooleanValueExchangeParameter enabledParameter =
                new BooleanValueExchangeParameter(enablePropertyName);
            Parameters.Add(EnabledName, enabledParameter);
        }

        #endregion

        #region IAdmExchangeMailboxFeature Members

        public abstract ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get;
        }

        /// <summary>
        /// The cast holds because the constructor stored a BooleanValueExchangeParameter under this
        /// key.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return ((BooleanValueExchangeParameter)Parameters[EnabledName]).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)Parameters[EnabledName]).Value = value;
            }
        }

        /// <summary>
        /// Marks whether a change to Enabled counts as a modification; ContainsModificationsCore
        /// checks this flag before anything else.
        /// </summary>
        public bool EnabledModificationEnabled
        {
            get
            {
                return Parameters[EnabledName].ModificationEnabled;
            }
            set
            {
                Parameters[EnabledName].ModificationEnabled = value;
            }
        }

        /// <summary>
        /// Opaque value carried through the additional data on load and save. Reset clears it, and
        /// so does ResetPropertiesWithoutModifications when the Enabled change is not flagged.
        /// </summary>
        public virtual object EnableParameters
        {
            get
            {
                return enableParameters;
            }
            set
            {
                enableParameters = value;
            }
        }

        private object enableParameters;

        /// <summary>
        /// Gates every parameter other than Enabled: it controls whether they count as
        /// modifications, whether they are saved in modifications-only mode, and whether
        /// ResetPropertiesWithoutModifications resets them.
        /// </summary>
        public bool ParametersModificationsEnabled
        {
            get
            {
                return parametersModificationsEnabled;
            }
            set
            {
                parametersModificationsEnabled = value;
            }
        }

        private bool parametersModificationsEnabled;

        /// <summary>
        /// Never returns null; an unset message reads as an empty string.
        /// </summary>
        public string LoadParametersErrorMessage
        {
            get
            {
                return loadParametersErrorMessage ?? String.Empty;
            }
        }

        private string loadParametersErrorMessage;

        /// <summary>
        /// Runs the base reset first, then clears the two feature-level values it adds.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            enableParameters = null;
            parametersModificationsEnabled = false;
        }

        #endregion

        #region Base class overrides

        // Mailbox feature doesn't have global IsModificationEnabled flag
        public override bool IsModificationEnabled
        {
            // Always true, so in ResetPropertiesWithoutModifications the check on this property
            // never triggers and only EnabledModificationEnabled decides. Setting it throws
            // NotSupportedException.
            get
            {
                return true;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        protected override bool IsModificationEnabledDefaultValue
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Example: if Enabled is flagged, the result is true whatever the parameters flag is. If
        /// Enabled is not flagged and the parameters flag is false, the result is false without
        /// asking the base. Only when Enabled is not flagged and the parameters flag is true does
        /// the base decide.
        /// </summary>
        protected override bool ContainsModificationsCore
        {
            get
            {
                if (Parameters[EnabledName].ModificationEnabled)
                {
                    return true;
                }

                if (!ParametersModificationsEnabled)
                {
                    return false;
                }

                return base.ContainsModificationsCore;
            }
        }

        /// <summary>
        /// The base loads first. A null additionalData leaves the three feature fields unchanged.
        /// The cast expects the type that CreateEmptyAdditionalData supplies, and any other type
        /// throws InvalidCastException.
        /// </summary>
        internal override void LoadFromPropertyList(PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            base.LoadFromPropertyList(context, additionalData);

            if (additionalData != null)
            {
                ExchangeMailboxFeatureAdditionalData exchangeFeatureAdditionalData =
                    (ExchangeMailboxFeatureAdditionalData)additionalData;
                parametersModificationsEnabled =
                    exchangeFeatureAdditionalData.ParametersModificationEnabled;
                enableParameters =
                    exchangeFeatureAdditionalData.EnabledFeatureParameters;
                loadParametersErrorMessage =
                    exchangeFeatureAdditionalData.LoadParametersErrorMessage;
            }
        }

        /// <summary>
        /// Unlike loading, this has no null guard: additionalData must be non-null and of the
        /// feature's additional-data type, because the three fields are written into it directly.
        /// </summary>
        internal override void SaveToPropertyList(PropertyListSerializationContext context,
            bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            ExchangeMailboxFeatureAdditionalData exchangeFeatureAdditionalData =
                (ExchangeMailboxFeatureAdditionalData)additionalData;
            exchangeFeatureAdditionalData.ParametersModificationEnabled =
                parametersModificationsEnabled;
            exchangeFeatureAdditionalData.EnabledFeatureParameters = enableParameters;
            exchangeFeatureAdditionalData.LoadParametersErrorMessage = loadParametersErrorMessage;
        }

        /// <summary>
        /// Example: with the parameters flag false, every parameter except Enabled is reset, while
        /// Enabled is left to the base handling and its own flag.
        /// </summary>
        internal override void ResetPropertiesWithoutModifications()
        {
            base.ResetPropertiesWithoutModifications();

            if (!IsModificationEnabled || !EnabledModificationEnabled)
            {
                enableParameters = null;
            }

            if (!ParametersModificationsEnabled)
            {
                foreach (KeyValuePair<string, ExchangeParameter> param in Parameters)
                {
                    // The ordinal comparison skips only the exact key "Enabled".
                    if (!StringComparer.Ordinal.Equals(EnabledName, param.Key))
                    {
                        param.Value.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// In modifications-only mode with the parameters flag false, only Enabled reaches the base
        /// check. Full saves, where saveModificationsOnly is false, defer to the base for every
        /// parameter.
        /// </summary>
        protected override bool ShouldParameterBeSerialized(string parameterName,
            bool saveModificationsOnly)
        {
            if (parameterName != EnabledName
                && saveModificationsOnly && !parametersModificationsEnabled)
            {
                return false;
            }

            return base.ShouldParameterBeSerialized(parameterName, saveModificationsOnly);
        }

        /// <summary>
        /// Supplies the concrete type that LoadFromPropertyList and SaveToPropertyList cast to.
        /// </summary>
        internal override ExchangeParameterContainerAdditionalData
            CreateEmptyAdditionalData()
        {
            return new ExchangeMailboxFeatureAdditionalData();
        }

        #endregion

        #region Value references

        /// <summary>
        /// As a no-op, the base resolution never runs for mailbox features, and warnings receives
        /// nothing.
        /// </summary>
        internal override void ResolveValueReferences(ResolveValueReferenceContext context,
            string targetObjectType, List<string> warnings)
        {
            // DON'T resolve, doesn't allow user to provide value references
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Exposes the raw field, which may be null, unlike LoadParametersErrorMessage; it also
        /// lets internal code set the message.
        /// </summary>
        internal string LoadParametersErrorMessageInternal
        {
            get
            {
                return loadParametersErrorMessage;
            }
            set
            {
                loadParametersErrorMessage = value;
            }
        }

        /// <summary>
        /// The default implementation changes nothing and reports false for both outputs; derived
        /// features can override it to adjust their parameters to the given Exchange versions.
        /// </summary>
        internal virtual void SynchronizeWithExchangeVersions(
            ADM_EXCHANGE_VERSION[] versionsArg,
            out bool newModificationsAddedArg, out bool unsupportedModificationsRemovedArg)
        {
            newModificationsAddedArg = false;
            unsupportedModificationsRemovedArg = false;
        }

        #endregion
    }

    #endregion
}
