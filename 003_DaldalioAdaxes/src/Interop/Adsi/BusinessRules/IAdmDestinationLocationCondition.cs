namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks where the command moves, copies or restores the object to.
    /// </summary>
    [Guid("EFB595CB-8FB9-4DF7-94D9-471FAA1C5D64")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmDestinationLocationCondition : IAdmCondition
    {
        ADM_LOCATIONOPERATOR_ENUM Operator { get; set; }

        /// <summary>
        /// The location the destination is compared with.
        /// </summary>
        IAdmObjectReference Location { get; set; }
    }
}
