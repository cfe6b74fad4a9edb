using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Sends e-mail messages on behalf of a directory object.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSendMail
    {
        /// <summary>
        /// Sends an e-mail message.
        /// </summary>
        /// <param name="subjectArg">The subject of the message.</param>
        /// <param name="bodyArg">The text of the message.</param>
        /// <param name="htmlFormatArg"><c>true</c> if the text is HTML.</param>
        /// <param name="toArg">The recipients' addresses; when null or empty, the message goes to the
        /// e-mail address of the object itself.</param>
        void SendMail(string subjectArg, string bodyArg, bool htmlFormatArg, string[] toArg = null);
    }
}
