/*
 * Converts Exchange mail settings between interop Adm objects and the web DTO types. The
 * ConvertFrom methods read an Adm object and return a DTO. ModifyAdmMailParameters works in the
 * other direction and writes the given modifications into the Adm object it receives.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public interface IExchangeMailParametersConverter
    {
        ExchangeMailParameters ConvertFromAdmParameters(IAdmExchangeMailParameters admParameters);

        ExchangeMailboxUsageInfo ConvertFromMailboxUsageInfoAdmParameters(
            IAdmExchangeMailboxUsageInfo admUsageInfo);

        ExchangeMailboxAutoReplyConfiguration ConvertFromAutoReplyAdmParameters(
            IAdmExchangeMailboxAutoReplyConfiguration admAutoReplyConfiguration);

        /// <summary>
        /// Overload resolution follows the argument's static type: a plain array of references or a
        /// modification collection. Both return DirectoryObjectReference arrays.
        /// </summary>
        DirectoryObjectReference[] ConvertFromAdmObjectReferenceCollection(IAdmObjectReference[] collection);
        DirectoryObjectReference[] ConvertFromAdmObjectReferenceCollection(IAdmObjectReferenceModificationCollection collection);

        ExchangeCalendarPermission[] ConvertFromAdmCalendarPermissionsCollection(
            IAdmExchangeCalendarPermissionModificationCollection admCalendarPermissions);

        /// <summary>
        /// Returns nothing, so the caller sees the changes only through the admParameters object it
        /// passed in.
        /// </summary>
        void ModifyAdmMailParameters(
            IAdmExchangeMailParameters admParameters, ExchangeMailParameters modifications);

        ExchangeMailboxMobileDevice[] ConvertFromMobileDevicesAdmParameters(
            IAdmExchangeMobileDeviceCollection mobileDevices);
    }
}
