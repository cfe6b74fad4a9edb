/*
 * Implements a group's Exchange mail operations by wrapping each write or parameter read in an
 * operation object and running it through ExecuteOperation, while read-only recipient details
 * (type, location, sync source, version) are answered directly by NonPipelinedObject. The flagless
 * GetMailParameters forwards to the flagged overload, which maps flags to a
 * GetExchangeParameterMode and calls FetchParameters. FetchParameters runs a get operation, takes
 * its result, and for mode All attaches this object as the result's loader, since the class also
 * implements IExchangeParametersLoader. The Ping methods have empty bodies.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using ADS = Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    public partial class AdmGroupPipelined : 
        IAdmExchangeMailParametersOps2, 
        IAdmExchangeMailOps2,
        IAdmExchangeAllowedOperationsInfo,
        IAdmExchangeRecipientVersion,
        IExchangeParametersLoader
    {

        /// <summary>
        /// Read-only recipient details are taken from the non-pipelined object, not routed through
        /// the operation pipeline.
        /// </summary>
        ADM_EXCHANGERECIPIENTTYPE_ENUM IAdmExchangeMailOps.RecipientType
        {
            get { return ((IAdmExchangeMailOps)NonPipelinedObject).RecipientType; }
        }

        /// <summary>
        /// Empty body, so calling it returns without touching the pipeline or the directory; the
        /// other Ping methods below behave the same way.
        /// </summary>
        void IAdmExchangeMailOps.Ping()
        { }

        void IAdmExchangeMailOps.MailEnable(string aliasArg, string mailAddressArg,
            string mailAddressTypeArg, string administrativeGroupPathArg)
        {
            // The four arguments reach the operation unchanged and in declared order; no null or
            // format checks happen here.
            var op = new ExchangeTaskPipelinedOperation(
                this,
                ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE,
                aliasArg, mailAddressArg, mailAddressTypeArg, administrativeGroupPathArg);
            // Mail enabling runs as a pipelined Exchange task, so it goes through the same
            // operation processing as other changes.
            ExecuteOperation( op, false );
        }

        void IAdmExchangeMailOps.MailDisable()
        {
            // Needs no arguments beyond the task type and, like mail enabling, never forces the
            // security compliance check.
            var op = new ExchangeTaskPipelinedOperation(
                this, ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE);
            ExecuteOperation(op, false);
        }

        [Obsolete("The operation is not supported anymore.")]
        void IAdmExchangeMailOps.RemoveExchangeAttributes()
        {
            // Unlike the other write operations, this call builds no operation for
            // ExecuteOperation and hands the pipelined object straight to the helper.
            AdmExchangeHelper.RemoveExchangeAttributes(this);
        }

        void IAdmExchangeMailParametersOps.PingIAdmExchangeMailParametersOps()
        { }

        IAdmExchangeMailParameters IAdmExchangeMailParametersOps.GetMailParameters()
        {
            // The version without flags always returns effective values, not direct ones.
            return
                ((IAdmExchangeMailParametersOps2)this).GetMailParameters(
                    ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_EFFECTIVE);
        }

        void IAdmExchangeMailParametersOps.SetMailParameters(
            IAdmExchangeMailParameters parametersArg,
            ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            // A null set is rejected before any operation is built, so nothing enters the
            // pipeline.
            if(parametersArg == null) {
                throw new ArgumentNullException("parametersArg");
            }

            var op = new SetExchangeMailParametersOperation(this, parametersArg);

            // The compliance check is forced only when the caller sets that flag; otherwise
            // ExecuteOperation gets false.
            bool forceSecurityComplianceCheck = 
                ((flagsArg & ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_SECURITY_COMPLIANCE_CHECK) != 0);
                
            ExecuteOperation(op, forceSecurityComplianceCheck);
        }

        void IAdmExchangeMailParametersOps2.PingIAdmExchangeMailParametersOps2()
        { }

        IAdmExchangeMailParameters IAdmExchangeMailParametersOps2.GetMailParameters(
            ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg)
        {
            // Example: flags of 0 leave mode at All; any value with the EFFECTIVE bit set, alone
            // or with other bits, gives Initial. No other bit is tested.
            var mode = GetExchangeParameterMode.All;
            if((flagsArg & ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_EFFECTIVE) != 0) {
                mode = GetExchangeParameterMode.Initial;
            }
            return FetchParameters(mode);
        }
        
        ADM_EXCHANGEOPS_ENUM[] IAdmExchangeAllowedOperationsInfo.GetAllowedExchangeOperations()
        {
            // Allowed operations need a bound, fully bound object; an unbound one throws before
            // any Exchange query.
            if (!this.ObjectInfo.Bound)
            {
                // The exception is built from the object's path, so it identifies which object was
                // not bound.
                throw new Adaxes.Adsi.Utils.UnboundObjectExceptionBuilder(this.ObjectInfo.Path).CreateException();
            }

            NonPipelinedObject.EnsureObjectIsNotFastBound();

        // The helper receives the pipelined object itself, not NonPipelinedObject.
        return AdmExchangeAllowedOperationsInfoHelper.GetAllowedExchangeOperations(this);
        }

        void IAdmExchangeAllowedOperationsInfo.PingIAdmExchangeAllowedOperationsInfo()
        { }

        /// <summary>
        /// Like RecipientType, this and the SyncSourceInfo and ExchangeVersion getters bypass the
        /// pipeline and read from the non-pipelined object.
        /// </summary>
        ADM_EXCHANGERECIPIENTLOCATION_ENUM IAdmExchangeMailOps2.RecipientLocation
        {
            get { return ((IAdmExchangeMailOps2)NonPipelinedObject).RecipientLocation; }
        }

        ExchangeRecipientSyncSourceOptions IAdmExchangeMailOps2.SyncSourceInfo
        {
            get { return ((IAdmExchangeMailOps2)NonPipelinedObject).SyncSourceInfo; }
        }

        void IAdmExchangeMailOps2.PingIAdmExchangeMailOps2()
        {}

        ADM_EXCHANGE_VERSION IAdmExchangeRecipientVersion.ExchangeVersion
        {
            get { return ((IAdmExchangeRecipientVersion)NonPipelinedObject).ExchangeVersion; }
        }

        void IAdmExchangeRecipientVersion.PingIAdmExchangeRecipientVersion()
        {
        }

        /// <summary>
        /// Both GetMailParameters overloads end here; the get operation runs without a forced
        /// compliance check, and the mode decides which values it gathers.
        /// </summary>
        public AdmExchangeMailParameters FetchParameters(GetExchangeParameterMode mode)
        {
            var op = new GetExchangeMailParametersOperation(mode, this);
            ExecuteOperation(op, false);

            // Read only after ExecuteOperation returns; if the operation throws, no result is read
            // or returned.
            var result = op.ResultMailParameters;
            // Only direct-value results get this object as their loader, so effective-value
            // results are never reloaded through it.
            if (mode == GetExchangeParameterMode.All)
            {
                result.Loader = this;
            }

            return result;
        }
    }
}
