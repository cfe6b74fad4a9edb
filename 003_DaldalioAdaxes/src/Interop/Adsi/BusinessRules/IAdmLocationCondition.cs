namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Checks whether the object is located in a container.
    /// </summary>
    [Guid("FB055E21-2EEC-4F60-BBB3-FF69FBB9AFAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmLocationCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        IADsContainer Container { get; set; }

        /// <summary>
        /// Whether only the container itself or its whole subtree counts.
        /// </summary>
        ADS_SCOPEENUM Scope { get; set; }
    }
}
