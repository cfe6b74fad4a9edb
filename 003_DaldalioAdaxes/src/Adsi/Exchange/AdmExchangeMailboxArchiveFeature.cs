/*
 * Models the archive-mailbox feature of an Exchange mailbox on top of the shared mailbox-feature
 * base. The constructor registers three named parameters in the inherited Parameters collection:
 * archive name, warning quota and quota. The public and internal properties then read and write
 * them by key through casts to their concrete parameter types. Archive state, database name and
 * size are plain fields, not parameters: LoadFromPropertyList fills them from an
 * ExchangeMailboxArchiveFeatureAdditionalData object and SaveToPropertyList copies them back into
 * one. EnableParameters only accepts archive enable parameters, which later steps cast to.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using AdmExchangeEnums = Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// The three private fields below are read-only through the interface and change only through
    /// the internal setters or LoadFromPropertyList.
    /// </summary>
    [Serializable]
    // ReSharper disable once InconsistentNaming
    internal class AdmExchangeMailboxArchiveFeature : AdmExchangeMailboxFeature,
        AdmExchangeEnums.IAdmExchangeMailboxArchiveFeature
    {
        /// <summary>
        /// Not registered in Parameters; it travels only through the additional-data object in
        /// LoadFromPropertyList and SaveToPropertyList.
        /// </summary>
        private AdmExchangeEnums.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM state;

        /// <summary>
        /// May stay null; DatabaseNameInternal turns null into an empty string for every reader.
        /// </summary>
        private string databaseName;
        /// <summary>
        /// Null until loaded or set, and the public Size getter then returns null as well.
        /// </summary>
        private AdmByteQuantifiedSize size;

        //------------------------------------------------------------------

        private const string ArchiveNameName = "ArchiveName";
        private const string ArchiveWarningQuotaName = "ArchiveWarningQuota";
        private const string ArchiveQuotaName = "ArchiveQuota";

        /// <summary>
        /// HRESULT thrown when EnableParameters gets an object of the wrong type; unchecked is
        /// needed because 0x80005008 is above int.MaxValue and must wrap to a negative int.
        /// </summary>
        private const int E_ADS_BAD_PARAMETER = unchecked((int) 0x80005008);

        //------------------------------------------------------------------

        public AdmExchangeMailboxArchiveFeature() : base(
            "adm-MsExchArchiveEnabled")
        {
            // Every property below indexes Parameters by these keys and casts to the parameter
            // type added here, so a change to a key or a parameter type here must be mirrored in
            // those casts.
            Parameters.Add(ArchiveNameName, new StringValueExchangeParameter("msExchArchiveName"));
            ExchangeParameter archiveWarningQuotaParameter =
                new ByteQuantifiedSizeValueParameter("msExchArchiveWarnQuota");
            Parameters.Add(ArchiveWarningQuotaName, archiveWarningQuotaParameter);
            ExchangeParameter archiveQuotaParameter =
                new ByteQuantifiedSizeValueParameter("msExchArchiveQuota");
            Parameters.Add(ArchiveQuotaName, archiveQuotaParameter);
        }

        //------------------------------------------------------------------
        #region IAdmExchangeMailboxArchiveFeature Members

        public string ArchiveName
        {
            get { return ((StringValueExchangeParameter) Parameters[ArchiveNameName]).Value; }
            set { ((StringValueExchangeParameter) Parameters[ArchiveNameName]).Value = value; }
        }

        /// <summary>
        /// ModificationEnabled marks whether a parameter carries a change;
        /// SynchronizeWithExchangeVersions checks the two quota flags before resetting them.
        /// </summary>
        public bool ArchiveNameModificationEnabled
        {
            get { return Parameters[ArchiveNameName].ModificationEnabled; }
            set { Parameters[ArchiveNameName].ModificationEnabled = value; }
        }

        public AdmExchangeEnums.IAdmByteQuantifiedSize ArchiveWarningQuota
        {
            get { return ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveWarningQuotaName]).Value; }
            set { ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveWarningQuotaName]).Value = value; }
        }

        public bool ArchiveWarningQuotaModificationEnabled
        {
            get { return Parameters[ArchiveWarningQuotaName].ModificationEnabled; }
            set { Parameters[ArchiveWarningQuotaName].ModificationEnabled = value; }
        }

        public AdmExchangeEnums.IAdmByteQuantifiedSize ArchiveQuota
        {
            get { return ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveQuotaName]).Value; }
            set { ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveQuotaName]).Value = value; }
        }

        public bool ArchiveQuotaModificationEnabled
        {
            get { return Parameters[ArchiveQuotaName].ModificationEnabled; }
            set { Parameters[ArchiveQuotaName].ModificationEnabled = value; }
        }

        // readonly properties

        public AdmExchangeEnums.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State
        {
            // Readonly
            get { return StateInternal; }
        }
        public string DatabaseName
        {
            // Readonly
            get { return DatabaseNameInternal; }
        }

        public AdmExchangeEnums.IAdmByteQuantifiedSize Size
        {
            // Returns a new AdmByteQuantifiedSize built from the stored one, so callers do not
            // receive the stored instance; a null size stays null.
            get { return size == null ? null : new AdmByteQuantifiedSize(size); }
        }

        #endregion

        //------------------------------------------------------------------
        #region Public Methods

        public override object EnableParameters
        {
            get { return base.EnableParameters; }
            set
            {
                // Null passes through to the base; any other type raises a COM exception with
                // E_ADS_BAD_PARAMETER, which is what lets LoadFromPropertyList cast a non-null
                // value without checking.
                if (value != null && !(value is AdmExchangeEnableArchiveMailboxParams))
                {
                    throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER, null).CreateException();
                }
                base.EnableParameters = value;
            }
        }

        public override AdmExchangeEnums.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return AdmExchangeEnums.ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE; }
        }

        internal override void LoadFromPropertyList(PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            // Runs after the base load and reads EnableParameters as it stands once that call
            // returns.
            base.LoadFromPropertyList(context, additionalData);

            if (EnableParameters != null)
            {
                AdmExchangeEnableArchiveMailboxParams archiveEnableParams =
                    (AdmExchangeEnableArchiveMailboxParams) EnableParameters;
                if (archiveEnableParams.DatabaseInternal != null)
                {
                    // Registers the database reference held by the enable parameters with the
                    // deserialization context; a null database is skipped.
                    context.DeserializedObjectReferences.Add(archiveEnableParams.DatabaseInternal);
                }
            }

            // Without additional data the three fields keep their current values; with it, the
            // object must be an ExchangeMailboxArchiveFeatureAdditionalData or the cast throws
            // InvalidCastException.
            if (additionalData != null)
            {
                // Get load data from external ExchangeMailboxArchiveFeatureAdditionalData object  
                ExchangeMailboxArchiveFeatureAdditionalData loadData =
                    (ExchangeMailboxArchiveFeatureAdditionalData) additionalData;
                state = loadData.State;
                databaseName = loadData.DatabaseName;
                size = loadData.Size;
            }
        }

        internal override void SaveToPropertyList(PropertyListSerializationContext context,
            bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            // Save result to external ExchangeMailboxArchiveFeatureAdditionalData object
            ExchangeMailboxArchiveFeatureAdditionalData AdminComputerArchive =
                (ExchangeMailboxArchiveFeatureAdditionalData) additionalData;
            AdminComputerArchive.State = state;
            AdminComputerArchive.DatabaseName = databaseName;
            AdminComputerArchive.Size = size;
        }

        internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
        {
            // Supplies the concrete additional-data type that both LoadFromPropertyList and
            // SaveToPropertyList cast to.
            return new ExchangeMailboxArchiveFeatureAdditionalData();
        }

        internal override void ResolveValueReferences(ResolveValueReferenceContext context, string targetObjectType,
            List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);

            // The as-cast turns a null EnableParameters into a skipped step instead of an
            // exception.
            AdmExchangeEnableArchiveMailboxParams enableParams = EnableParameters as AdmExchangeEnableArchiveMailboxParams;
            if (enableParams != null)
            {
                enableParams.ResolveContainedValueReferences(context, warnings);
            }

            // Only the archive name takes part in value-reference resolution here; neither quota
            // parameter is resolved by this method.
            Parameters[ArchiveNameName].ResolveContainedValueReferences(context, ExchangeParameterNames.ArchiveName,
                warnings);
        }

        internal override void SynchronizeWithExchangeVersions(AdmExchangeEnums.ADM_EXCHANGE_VERSION[] versionsArg, out bool newModificationsAddedArg,
            out bool unsupportedModificationsRemovedArg)
        {
            base.SynchronizeWithExchangeVersions(versionsArg, out newModificationsAddedArg, out unsupportedModificationsRemovedArg);

            // Each quota is checked on its own: when its modification is enabled and
            // ContainsVersionOnly reports that the list holds only ADM_EXCHANGE_ONLINE, the
            // parameter is reset and unsupportedModificationsRemovedArg is forced to true. For
            // example, versions {ONLINE} with only ArchiveQuota enabled resets just ArchiveQuota;
            // otherwise the out values set by the base stand.
            if (ArchiveWarningQuotaModificationEnabled && 
                AdmExchangeMailParameters.ContainsVersionOnly(versionsArg, AdmExchangeEnums.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
            {
                Parameters[ArchiveWarningQuotaName].Reset();
                unsupportedModificationsRemovedArg = true;
            }

            if (ArchiveQuotaModificationEnabled && 
                AdmExchangeMailParameters.ContainsVersionOnly(versionsArg, AdmExchangeEnums.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
            {
                Parameters[ArchiveQuotaName].Reset();
                unsupportedModificationsRemovedArg = true;
            }
        }

        #endregion
        //------------------------------------------------------------------
        #region Public Properties

        internal AdmByteQuantifiedSize ArchiveWarningQuotaInternal
        {
            // Internal accessors use ValueInternal with the concrete AdmByteQuantifiedSize type
            // rather than the interface-typed Value used by the public properties.
            get { return ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveWarningQuotaName]).ValueInternal; }
            set { ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveWarningQuotaName]).ValueInternal = value; }
        }

        internal AdmByteQuantifiedSize ArchiveQuotaInternal
        {
            get { return ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveQuotaName]).ValueInternal; }
            set { ((ByteQuantifiedSizeValueParameter) Parameters[ArchiveQuotaName]).ValueInternal = value; }
        }

        internal AdmExchangeEnums.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM StateInternal
        {
            get { return state; }
            set { state = value; }
        }

        internal string DatabaseNameInternal
        {
            // Null comes back as an empty string, so the public DatabaseName never returns null.
            get { return databaseName ?? string.Empty; }
            set { databaseName = value; }
        }

        internal AdmByteQuantifiedSize SizeInternal
        {
            get { return size; }
            set { size = value; }
        }

        #endregion
    }
}
