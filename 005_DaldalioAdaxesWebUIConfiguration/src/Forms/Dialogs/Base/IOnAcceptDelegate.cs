/*
 * Declares a settable callback that takes a TData and returns a sequence of IErrorInfo items.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base
{
    interface IOnAcceptDelegate<TData>
    {
        Func<TData, IEnumerable<IErrorInfo>> AcceptDelegate { get; set; }
    }
}
