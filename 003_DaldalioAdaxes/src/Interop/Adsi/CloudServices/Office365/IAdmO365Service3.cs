using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represent the service that could be assigned to a user account.
    /// </summary>
    [ComVisible(true)]
    [Guid("C1DA5566-2EAE-55B8-A352-93BDD4EF8E72")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Service3 : IAdmO365Service2
    {
        string CustomDisplayName { get; set; }

        string DefaultDisplayName { get; }

        bool IsUnavailable { get; }

        bool IsExchangeService(IList<string> ignoredServices);
    }
}
