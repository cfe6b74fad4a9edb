using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Attribute operator value condition
    /// </summary>
    [ComVisible(true)]
    [Guid("38CFDEEE-F0EE-407f-AD7F-5CF1468A4F06")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttrOperatorValueCondition : IAdmCondition
    {
        /// <summary>
        /// The attribute name
        /// </summary>
        string AttributeName { get; set; }

        /// <summary>
        /// The comparison operator
        /// </summary>
        ADM_COMPARISONOPERATOR_ENUM ComparisonOperator { get; set; }

        /// <summary>
        /// The value
        /// </summary>
        IADsPropertyValue Value { get; set; }

        /// <summary>
        /// Case sensitivity flag
        /// </summary>
        bool CaseSensitive { get; set; }

        /// <summary>
        /// The type of the object being checked
        /// </summary>
        /// <example>
        /// "user"
        /// </example>
        string ObjectType { get; set; }

    }
}
