using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The IAdmByteQuantifiedSize automation object designed to work with quotas.
    /// </summary>
    [ComVisible(true),
    Guid("07F973DD-35B7-4050-9893-0899EBD5F11A"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmByteQuantifiedSize 
    {
        /** @type Daldalio.Adaxes.Interop.Adsi.DataTypes.ADsLargeInteger; */
        IADsLargeInteger TotalSize { get; set; }

        /// <summary> Retrieves the current property value represented in bytes.</summary> 
        int GetBytes();
        /// <summary> Retrieves value of the current property in KBytes.</summary> 
        int GetKBytes();
        /// <summary> Retrieves value of the property in KBytes without overflow exception.</summary>    
        long GetKBytesSafe();
        /// <summary> Retrieves value of the current property in MBytes.</summary> 
        double GetMBytes();
        /// <summary> Retrieves value of the current property in GBytes.</summary> 
        double GetGBytes();
        /// <summary> Retrieves value of the current property in TBytes.</summary>
        double GetTBytes();

        /// <summary> Sets value of the current property in bytes.</summary> 
        void SetBytes(int valueArg);
        /// <summary> Sets value of the current property in KBytes.</summary> 
        void SetKBytes(int valueArg);
        /// <summary> Sets value of the current property in MBytes.</summary> 
        void SetMBytes(double valueArg);
        /// <summary> Sets value of the current property in GBytes.</summary>
        void SetGBytes(double valueArg);
        /// <summary> Sets value of the current property in TBytes.</summary>
        void SetTBytes(double valueArg);
    }
}
