/*
 * Declares a business-rule condition, exposed as a dual COM interface, that compares the object
 * with one referenced object.
 */
namespace Daldalio.Adaxes.Interop.Adsi
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

    /// <summary>
    /// Checks whether the object is a specific object.
    /// </summary>
    [Guid("C6F02311-4108-4BFD-8711-C7FB4D7E1F2B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmSpecificObjectCondition : IAdmCondition
    {
        /// <summary>
        /// Sets the kind of comparison made against ObjectToCompareWith.
        /// </summary>
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        IAdmObjectReference ObjectToCompareWith { get; set; }
    }
}
