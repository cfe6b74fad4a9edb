/*
 * Holds the settings of a mail-enabled contact as named entries in the inherited Parameters
 * collection. It adds two entries to the ones the base constructor registers: a MAPI rich text
 * format choice and an external e-mail address. Each setting is exposed as a pair of properties.
 * One casts the stored entry to its concrete parameter type to read or write the value. The other
 * reads or sets that entry's ModificationEnabled flag. Value references inside the external
 * address are resolved after the base class has resolved its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Class represents Exchange mail-enabled contact parameters.
    /// </summary>
    [Serializable]
    [Guid("F2DF7CAA-AB61-4AA4-92AC-ABD435FFB853"), ComVisible(true)]
    [ProgId("Adaxes.AdmExchangeMailContactParameters")]
    public class AdmExchangeMailContactParameters : AdmExchangeMailParameters, IAdmExchangeMailContactParameters
    {
        #region Static region
        /// <summary>
        /// Keys for the two entries added in the constructor. Add and every accessor use the same
        /// constant, so changing a value here changes only the key, not the lookups.
        /// </summary>
        private const string useMapiRichTextFormatName = "UseMapiRichTextFormat";
        private const string externalEmailAddressName = "ExternalEmailAddress";
        #endregion

        #region Constructors/destructors region
        /// <summary>
        /// Passes ADM_EXCHANGE_UNKNOWN as the version, so the same two entries are registered as
        /// with an explicit version.
        /// </summary>
        public AdmExchangeMailContactParameters()
            : this(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
        {
        }
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgNull">is null.</exception>
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgMoreThanOne">contains more than one element.</exception>
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgContainsIncorrectValues">contains incorrect values.</exception>
        public AdmExchangeMailContactParameters(ADM_EXCHANGE_VERSION exchangeVersionArg)
            : base(exchangeVersionArg)
        {
            // The base constructor has already run at this point, so these entries sit alongside
            // the base class's own. They are created here so that every accessor below can index
            // Parameters without checking for a missing key.
            ExchangeParameter uMapiRichTextFormatParameter = new UseMapiRichTextFormatParameter();
            Parameters.Add(useMapiRichTextFormatName, uMapiRichTextFormatParameter);

            // The accessors for ExternalEmailAddress and ExternalEmailAddressInternal cast this
            // entry back to ExternalAddressParameter, so the stored object must stay of that type.
            ExchangeParameter eMailAddressParameter = new ExternalAddressParameter();
            Parameters.Add(externalEmailAddressName, eMailAddressParameter);
        }
        #endregion

        #region Properties region
        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public IAdmExchangeProxyAddress ExternalEmailAddress
        {
            get
            {
                // The cast expects the ExternalAddressParameter added in the constructor; any
                // other type under this key would throw InvalidCastException.
                return ((ExternalAddressParameter)Parameters[externalEmailAddressName]).Value;
            }
            set
            {
                ((ExternalAddressParameter)Parameters[externalEmailAddressName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ExternalEmailAddressModificationEnabled
        {
            get
            {
                // ModificationEnabled lives on the base ExchangeParameter, so the flag accessors
                // need no cast.
                return Parameters[externalEmailAddressName].ModificationEnabled;
            }
            set
            {
                Parameters[externalEmailAddressName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM UseMapiRichTextFormat
        {
            get
            {
                // The cast expects the UseMapiRichTextFormatParameter added in the constructor.
                return ((UseMapiRichTextFormatParameter)Parameters[useMapiRichTextFormatName]).Value;
            }
            set
            {
                ((UseMapiRichTextFormatParameter)Parameters[useMapiRichTextFormatName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool UseMapiRichTextFormatModificationEnabled
        {
            get
            {
                return Parameters[useMapiRichTextFormatName].ModificationEnabled;
            }
            set
            {
                Parameters[useMapiRichTextFormatName].ModificationEnabled = value;
            }
        }

        /// <summary>
        /// Always reports the mail-enabled contact kind, whatever Exchange version was passed to
        /// the constructor.
        /// </summary>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            get
            {
                return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT;
            }
        }
        #endregion

        #region Internal overridden methods region

        /// <summary>
        /// The base parameters are resolved first; the external address follows. Warnings from both
        /// are appended to the same list.
        /// </summary>
        internal override void ResolveValueReferences(ResolveValueReferenceContext context, string targetObjectType, List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);

            // The name passed on is ExchangeParameterNames.ExternalEmailAddress, not the private
            // dictionary key.
            Parameters[externalEmailAddressName].ResolveContainedValueReferences(context, ExchangeParameterNames.ExternalEmailAddress, warnings);
        }
        #endregion

        #region Internal properties region
        /// <summary>
        /// Reads and writes the same entry as ExternalEmailAddress, but through ValueInternal and
        /// typed as the concrete AdmExchangeProxyAddress, for use inside the assembly.
        /// </summary>
        internal AdmExchangeProxyAddress ExternalEmailAddressInternal
        {
            get
            {
                return ((ExternalAddressParameter)Parameters[externalEmailAddressName]).ValueInternal;
            }
            set
            {
                ((ExternalAddressParameter)Parameters[externalEmailAddressName]).ValueInternal = value;
            }
        }
        #endregion
    }
}
