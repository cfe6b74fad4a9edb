/*
 * Shared base for Get commands that return mail-recipient property sets of type T, exposing the
 * first result through IGetMailParametersCommandBase.
 */
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class GetMailParametersCommandBase<T> : GetExchangeObjectCommand<T>, IGetMailParametersCommandBase
    where T : MailRecipientPropertySet, new()
{
    public MailRecipientPropertySet ResultPropertySet
    {
        get
        {
            ReadOnlyCollection<T> resultObjs = GetResultObjects();
            // Only the first result is exposed, and with no results the getter returns null.
            return resultObjs.Count != 0 ? resultObjs[0] : null;
        }
        // The value is cast to T, so a set of another recipient type throws InvalidCastException.
        set { SetResultObjects(new[] { (T)value }); }
    }
}
