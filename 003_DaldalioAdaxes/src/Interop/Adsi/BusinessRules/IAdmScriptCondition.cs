/*
 * Dual COM interface for an IAdmCondition that holds a script and its description. It exposes
 * three read-only values and three methods that take BSTR arguments.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;



    [Guid("B8EAC688-920E-40C2-83BC-DF1C524B2745")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmScriptCondition : IAdmCondition 
    {
        string ScriptDescription
        {
            get;
			// The setters of ScriptDescription and Script marshal their argument as a BSTR.
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        string Script
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        string LocalDataStorageId
        {
            get;
        }
        string RunAsUsername
        {
            get;
        }
        bool PowerShellInstalled
        {
            get;
        }

        /// <summary>
        /// CanRunAs and RunAs take the same principal and password pair and return nothing, so any
        /// failure reaches a .NET caller only as a COMException raised from the returned HRESULT.
        /// </summary>
        void CanRunAs(
			[In, MarshalAs(UnmanagedType.BStr)]
			string principalArg,
			[In, MarshalAs(UnmanagedType.BStr)] 
			string passwordArg);


        void RunAs(
			[In, MarshalAs(UnmanagedType.BStr)]
            string principalArg,
			[In, MarshalAs(UnmanagedType.BStr)]
            string passwordArg);


        void CopyDataFromLocalStorageId(
			[In, MarshalAs(UnmanagedType.BStr)]
            string storageId);
    }
}
