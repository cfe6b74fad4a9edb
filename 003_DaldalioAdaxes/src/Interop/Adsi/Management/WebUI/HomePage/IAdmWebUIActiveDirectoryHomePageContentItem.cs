using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the Active Directory items configurator component of the Web UI Configuration Settings object.
    /// </summary>
    [ComVisible(true)]
    [Guid("7BD7256A-F463-5B31-8078-11B5CD2BE772")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActiveDirectoryHomePageContentItem : IAdmWebUIHomePageContentItem
    {
        IAdmWebUIActiveDirectoryObjectItemsCollection Items { get; }

        int PageSize { get; set; }
    }
}
