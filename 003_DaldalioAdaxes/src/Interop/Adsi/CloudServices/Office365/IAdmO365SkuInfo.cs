using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents an Office 365 service package (in other words sku) that could be assigned to a user account.
    /// </summary>
    [ComVisible(true)]
    [Guid("6308D40C-DA60-509A-9FA7-208078B71387")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365SkuInfo
    {
        string SkuId { get; }

        string AccountSkuId { get; }

        string SkuPartNumber { get; }

        int TotalUnits { get; }

        int ConsumedUnits { get; }

        string DisplayName { get; }

        bool IsUnavailable { get; }
    }
}
