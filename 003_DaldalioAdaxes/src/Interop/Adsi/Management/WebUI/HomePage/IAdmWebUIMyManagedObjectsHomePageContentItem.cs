using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the 'My managed objects' component on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("FAFCED23-0682-5BF0-8BB6-E487068A4C2C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMyManagedObjectsHomePageContentItem : IAdmWebUIHomePageContentItem
    {
    }
}
