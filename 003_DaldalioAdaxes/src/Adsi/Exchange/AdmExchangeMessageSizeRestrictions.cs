/*
 * Holds the maximum receive and send message sizes as two byte-quantified-size parameters in an
 * inherited parameters container. The constructor registers each size under a fixed key. The
 * public properties cast the looked-up parameter back to ByteQuantifiedSizeValueParameter and read
 * or write it as the IAdmByteQuantifiedSize interface, while the Internal variants use the
 * concrete AdmByteQuantifiedSize. Each size also has a ModificationEnabled flag stored on its
 * parameter. There is no ResolveValueReferences override, so resolution is left to the base
 * container.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal
    class
    AdmExchangeMessageSizeRestrictions :
        AdmExchangeParametersContainer,
        IAdmExchangeMessageSizeRestrictions
    {
        #region Constants
        /// <summary>
        /// Keys shared by the constructor and every accessor; they must stay identical for the
        /// lookups to reach the registered parameters.
        /// </summary>
        private const string MaxReceiveSizeName = "MaxReceiveSize";
        private const string MaxSendSizeName    = "MaxSendSize";
        #endregion

        public
        AdmExchangeMessageSizeRestrictions()
        {
            ExchangeParameter parameter;
            // Both settings use the same parameter type, so all the value accessors cast to
            // ByteQuantifiedSizeValueParameter.
            parameter = new ByteQuantifiedSizeValueParameter("delivContLength");
            this.Parameters.Add(MaxReceiveSizeName, parameter);

            parameter = new ByteQuantifiedSizeValueParameter("submissionContLength");
            this.Parameters.Add(MaxSendSizeName, parameter);
        }

        #region IAdmExchangeMessageSizeRestrictions Members

        public
        IAdmByteQuantifiedSize
        MaxReceiveSize
        {
            get
            {
                return  ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxReceiveSizeName])).Value;
            }
            set
            {
                ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxReceiveSizeName])).Value = value; 
            }
        }

        public
        Boolean
        MaxReceiveSizeModificationEnabled
        {
            get
            {
                // ModificationEnabled is read from the parameter as stored, without a cast.
                return this.Parameters[MaxReceiveSizeName].ModificationEnabled;
            }
            set
            {
                this.Parameters[MaxReceiveSizeName].ModificationEnabled = value;
            }
        }

        public
        IAdmByteQuantifiedSize
        MaxSendSize
        {
            get
            {
                return  ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxSendSizeName])).Value;
            }
            set
            {
                ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxSendSizeName])).Value = value;
            }
        }

        public
        Boolean
        MaxSendSizeModificationEnabled
        {
            get
            {
                return this.Parameters[MaxSendSizeName].ModificationEnabled;
            }
            set
            {
                this.Parameters[MaxSendSizeName].ModificationEnabled = value;
            }
        }

        #endregion

        #region Additional properties for internal usage

        /// <summary>
        /// Exposes ValueInternal, the concrete AdmByteQuantifiedSize, instead of the interface that
        /// MaxReceiveSize returns.
        /// </summary>
        internal AdmByteQuantifiedSize
        MaxReceiveSizeInternal
        {
            get
            {
                return  ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxReceiveSizeName])).ValueInternal;
            }
            set
            {
                ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxReceiveSizeName])).ValueInternal = value; 
            }
        }

        internal AdmByteQuantifiedSize
        MaxSendSizeInternal
        {
            get
            {
                return  ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxSendSizeName])).ValueInternal; 
            }
            set
            {
                ((ByteQuantifiedSizeValueParameter)(this.Parameters[MaxSendSizeName])).ValueInternal = value;
            }
        }

        #endregion
    }
}
