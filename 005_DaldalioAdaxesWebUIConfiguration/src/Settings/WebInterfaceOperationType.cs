/*
 * Flags combine with |; for example Standard | CustomCommand is 0x05, and no member is 0.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    [Flags]
    enum WebInterfaceOperationType
    {
        Standard    = 0x01,
        Additional  = 0x02,
        CustomCommand= 0x04,
        GridView = 0x10,
    }
}
