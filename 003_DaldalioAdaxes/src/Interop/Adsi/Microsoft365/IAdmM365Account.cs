/*
 * Dual COM interface for the Microsoft 365 side of an account; its settings go out through
 * GetMicrosoft365Properties and come back through SetMicrosoft365Properties as the same interface
 * type.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("2FE680DE-D25F-4EFB-82E0-A6FFB21EA480"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365Account
    {
        string AssociatedTenantDN { get; }
        System.Guid M365ObjectId { get; }
        IAdmM365AccountProperties GetMicrosoft365Properties();
        void SetMicrosoft365Properties(IAdmM365AccountProperties propertiesArg);
        /// <summary>
        /// Returns the check result as a bool and sends extra text back through the out parameter
        /// warningArg.
        /// </summary>
        bool ValidateServices(string skuPartNumberArg, IAdmM365Service[] servicesArg, out string warningArg);
        void RevokeM365SignInSessions();
    }
}
