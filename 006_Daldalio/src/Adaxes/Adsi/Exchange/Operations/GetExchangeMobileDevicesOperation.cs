using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets Exchange mobile devices.
    /// </summary>
    internal class GetExchangeMobileDevicesOperation : MailParametersOperationBase
    {
        /// <summary>
        /// Null until an Exchange interface has filled it in during execution.
        /// </summary>
        private AdmExchangeMobileDeviceCollection result;

        /// <param name="targetObject">Object for which mobile devices should be retrieved.</param>
        public GetExchangeMobileDevicesOperation(IAdmObject targetObject) : base(targetObject)
        {
        }

        /// <inheritdoc />
        public override string ToString()
        {
            string objectDisplayName = BuildTargetObjectDisplayName();
            string format = ActionNameTemplates.GetMobileDevicesPresentCapitalized;

            return string.Format(CultureInfo.CurrentCulture, format, objectDisplayName);
        }

        /// <summary>
        /// Contains operation result.
        /// </summary>
        public AdmExchangeMobileDeviceCollection Result
        {
            get { return result; }
            // Set by the Exchange interface that runs the operation.
            set { result = value; }
        }
    }
}
