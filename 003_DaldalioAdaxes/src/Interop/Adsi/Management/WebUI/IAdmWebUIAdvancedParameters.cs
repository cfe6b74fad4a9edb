/*
 * Looks up advanced parameters by name and stores them back as whole parameter objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface advanced parameters.
    /// </summary>
    [ComVisible(true)]
    [Guid("76B2AA58-FA9F-5F53-A828-6BA629F47EF3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAdvancedParameters
    {
        IAdmWebUIAdvancedParameter GetParameter(string nameArg);

        /// <summary>
        /// SetParameter has no name argument, so the only name it can go by is the parameter's own
        /// read-only Name.
        /// </summary>
        void SetParameter(IAdmWebUIAdvancedParameter parameterArg);
    }
}
