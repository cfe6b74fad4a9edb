using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Directory
{
    /// <summary>
    /// None here means all directories. This differs from DirectoryTypes.None, which means none.
    /// </summary>
    [ComVisible( true )]
    public enum DirectoryType
    {
        None        = 0,    // used only in criteria. same as DirThreepType.All
        OnPremise   = 1,    // same as DirThreepType.OnPremise
        AzureAD     = 2     // same as DirThreepType.AzureAD
    }

    //
    // Necessary for updating to the new version 2022 R2 from 2022
    //
    [ComVisible( true )]
    [Flags]
    public enum DirectoryTypes
    {
        /// <summary>
        /// Flags: All = 3 = OnPremise | AzureAD. Single values match DirectoryType numerically, so
        /// a cast converts them. DirectoryType.None does not convert by cast, because it maps to
        /// All.
        /// </summary>
        None        = 0,
        OnPremise   = 0x0001,   // same as DirectoryType.OnPremise
        AzureAD     = 0x0002,   // same as DirectoryType.AzureAD
        All         = 0x0003    // same as DirectoryType.None
    }
}
