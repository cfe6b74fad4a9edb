using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents the action that modifies the Exchange mail parameters of a recipient.
    /// </summary>
    [ComVisible(true)]
    [Guid("5EB0C831-DC3D-4917-AE58-D4C0AE6589A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSetExchangeMailParametersAction : IAdmSetPropertiesAction
    {
        IAdmExchangeMailParameters MailParameters { get; set; }
    }
}
