/*
 * Defines the kind of entity a list item holds and a flags set of font styles. Regular is 0 and
 * every other style is a single bit, so Bold | Italic is 2 | 4 = 6, and a value of 0 means no
 * style bit is set.
 */
using System;

using Ldap = Daldalio.Adaxes.Ldap;

using Newtonsoft.Json;

using Ax = Daldalio.Adaxes.Interop.Adsi;
using Ado = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Adl = Daldalio.Adaxes.Interop.Adsi.ListItems;
using Adu = Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
    public enum ListItemEntityType
    {
        DirectoryObject    = 0, 
        ApprovalRequest    = 1,
        LogRecord          = 2,
        Custom             = 3,
    }

    [Flags]
    public enum ListItemFontStyles
    {
        Regular  = 0,
        Bold     = 1 << 1,
        Italic   = 1 << 2,
        StrikedOut = 1 << 3
    }
}
