using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents a collection of active directory items on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("FD937E1E-B9D4-54E5-8AF0-1F5082853905")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActiveDirectoryObjectItemsCollection
    {
        void Add(IAdmWebUIActiveDirectoryObjectItem item);

        void Clear();

        int Count { get; }

        IAdmWebUIActiveDirectoryObjectItem Create();

        IAdmWebUIActiveDirectoryObjectItem GetItem(int index);
    }
}
