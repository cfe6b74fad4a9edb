namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Adds a template of the user's DN (value references allowed).
    /// </summary>
    [Guid("51C7A123-7E25-442F-85CD-6250158C875B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmTrusteeUserCondition2 : IAdmTrusteeUserCondition
    {
        /// <summary>
        /// When set, it takes the place of User.
        /// </summary>
        string UserDnTemplate { get; set; }

        /// <summary>
        /// Pings this object to make sure the RPC proxy is connected
        /// </summary>
        /// <remarks>Not to use directly</remarks>
        void PingIAdmTrusteeUserCondition2();
    }
}
