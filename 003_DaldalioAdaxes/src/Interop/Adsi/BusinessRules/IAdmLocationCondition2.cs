namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Adds a template of the container's DN (value references allowed).
    /// </summary>
    [Guid("7F763CAD-72B6-4131-81EB-DD1233C7B970")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmLocationCondition2 : IAdmLocationCondition
    {
        /// <summary>
        /// When set, it takes the place of Container.
        /// </summary>
        string ContainerDnTemplate { get; set; }

        /// <summary>
        /// Pings this object to make sure the RPC proxy is connected
        /// </summary>
        /// <remarks>Not to use directly</remarks>
        void PingIAdmLocationCondition2();
    }
}
