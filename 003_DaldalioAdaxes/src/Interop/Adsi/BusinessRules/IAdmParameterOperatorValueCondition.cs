/*
 * Dual COM interface for an IAdmCondition that holds two string identifiers, a comparison
 * operator, a value, a case-sensitivity flag and a mask.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

   
    
    [Guid("02CF3A70-A955-4B46-AF4C-E77029D7461E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmParameterOperatorValueCondition : IAdmCondition 
    {
        string HolderId 
        {
            get;
            set;
        }
        string ParameterId 
        {
            get;
            set;
        }
        ADM_COMPARISONOPERATOR_ENUM ComparisonOperator 
        {
            get;
            set;
        }
        /// <summary>
        /// Value and Mask are object, so they cross COM as VARIANTs and can carry any automation
        /// type; nothing in this declaration limits which type they hold.
        /// </summary>
        object Value 
        {
            get;
            set;
        }
        bool CaseSensitive 
        {
            get;
            set;
        }
        object Mask 
        {
            get;
            set;
        }
    }

}
