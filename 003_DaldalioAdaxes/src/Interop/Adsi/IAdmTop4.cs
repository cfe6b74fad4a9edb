using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// The IAdmTop4 interface is an auxiliary interface that allows running scripts.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("EA8D70C7-EF06-4303-B6ED-FF74D68218BC")]
    public interface IAdmTop4
    {
        /// <summary>
        /// Pings whether the IAdmTop4 interface is implemented in the component
        /// </summary>
        void PingIAdmTop4();

        /// <summary>
        /// Runs a script.
        /// </summary>
        /// <param name="typeArg">The type of the script.</param>
        /// <param name="scriptTextArg">The script text</param>
        /// <param name="scriptDescriptionArg">String representing the script description</param>
        /// <param name="principalArg">String representing the principal to be used to run the script</param>
        /// <param name="passwordArg">String representing the password of the principal</param>
        /// <param name="contextAction">The IAdmAction interface which knows the context where the script is run.</param>
        void RunScript(ADM_SCRIPTTYPE_ENUM typeArg, string scriptTextArg, string scriptDescriptionArg, string principalArg,
            string passwordArg, IAdmAction contextAction);
    }
}
