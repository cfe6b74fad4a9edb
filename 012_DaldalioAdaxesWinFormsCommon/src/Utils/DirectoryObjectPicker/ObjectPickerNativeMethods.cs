/*
 * Declares the Windows object picker interop that SelectDirectoryObjectDialog drives: the
 * DSObjectPicker COM class is created and cast to IDsObjectPicker, Initialize receives a
 * DSOP_INIT_INFO pointing at an unmanaged array of DSOP_SCOPE_INIT_INFO entries, and InvokeDialog
 * returns an IDataObject. The selection is then requested in the clipboard format registered for
 * CFSTR_DSOP_DS_SELECTION_LIST. It is read as DS_SELECTION items between GlobalLock and
 * GlobalUnlock, and the medium is then freed with ReleaseStgMedium.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;

/// <summary>
/// The Windows object picker (objsel.h): the DsObjectPicker COM class, its interface and the
/// structures it takes and returns.
/// </summary>
internal static class ObjectPickerNativeMethods
{
    /// <summary>
    /// Passed to RegisterClipboardFormat to get the format id under which GetData is asked for the
    /// selection list.
    /// </summary>
    public const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";

    /// <summary>
    /// Bit of DSOP_INIT_INFO.flOptions; every other option bit is left zero.
    /// </summary>
    public const uint DSOP_FLAG_MULTISELECT = 0x00000001;
    /// <summary>
    /// Bit of DSOP_SCOPE_INIT_INFO.flScope marking the scope the dialog opens in.
    /// </summary>
    public const uint DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x00000001;

    /// <summary>
    /// Scope types for flType; the dialog ORs uplevel and downlevel pairs into a single scope
    /// entry.
    /// </summary>
    public const uint DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x00000001;
    public const uint DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x00000002;
    public const uint DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN = 0x00000004;
    public const uint DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x00000008;
    public const uint DSOP_SCOPE_TYPE_GLOBAL_CATALOG = 0x00000010;
    public const uint DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN = 0x00000020;
    public const uint DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040;
    public const uint DSOP_SCOPE_TYPE_WORKGROUP = 0x00000080;
    public const uint DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100;
    public const uint DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200;

    /// <summary>
    /// Uplevel filter bits, ORed together into flBothModes.
    /// </summary>
    public const uint DSOP_FILTER_USERS = 0x00000002;
    public const uint DSOP_FILTER_BUILTIN_GROUPS = 0x00000004;
    public const uint DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x00000008;
    public const uint DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x00000020;
    public const uint DSOP_FILTER_GLOBAL_GROUPS_SE = 0x00000080;
    public const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x00000200;
    public const uint DSOP_FILTER_CONTACTS = 0x00000400;
    public const uint DSOP_FILTER_COMPUTERS = 0x00000800;

    /// <summary>
    /// Downlevel filter values all carry the top bit, so ORing several of them keeps it set, e.g.
    /// 0x80000001 | 0x80000008 = 0x80000009.
    /// </summary>
    public const uint DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001;
    public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002;
    public const uint DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004;
    public const uint DSOP_DOWNLEVEL_FILTER_COMPUTERS = 0x80000008;
    public const uint DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS = 0x80020000;

    /// <summary>
    /// InvokeDialog returns S_FALSE when the user cancels, which the dialog handles apart from
    /// failures.
    /// </summary>
    public const int S_OK = 0;
    public const int S_FALSE = 1;

    /// <summary>
    /// ComImport class: new on it creates the COM object, which is then cast to IDsObjectPicker.
    /// </summary>
    [ComImport, Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7")]
    public class DSObjectPicker
    {
    }

    [ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDsObjectPicker
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it.
        /// </summary>
        [PreserveSig]
        int Initialize(ref DSOP_INIT_INFO pInitInfo);

        [PreserveSig]
        int InvokeDialog(IntPtr hwndParent, out IDataObject lpDataObject);
    }

    /// <summary>
    /// IDataObject up to GetData, the one method the picker's result is read with.
    /// </summary>
    [ComImport, Guid("0000010E-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDataObject
    {
        [PreserveSig]
        int GetData(ref FORMATETC pformatetcIn, ref STGMEDIUM pmedium);
    }

    /// <summary>
    /// The layout must match the native structure because it is passed by reference;
    /// CharSet.Unicode marshals the string field as a wide string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DSOP_INIT_INFO
    {
        public uint cbSize;
        public string pwzTargetComputer;
        public uint cDsScopeInfos;
        /// <summary>
        /// Pointer to cDsScopeInfos consecutive DSOP_SCOPE_INIT_INFO entries in unmanaged memory.
        /// </summary>
        public IntPtr aDsScopeInfos;
        public uint flOptions;
        public uint cAttributesToFetch;
        public IntPtr apwzAttributeNames;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DSOP_SCOPE_INIT_INFO
    {
        public uint cbSize;
        public uint flType;
        public uint flScope;
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
        public uint flDownlevel;
        /// <summary>
        /// When Marshal.StructureToPtr writes these string fields it allocates unmanaged copies, so
        /// the caller must free them with Marshal.DestroyStructure.
        /// </summary>
        public string pwzDcName;
        public string pwzADsPath;
        public int hr;
    }

    /// <summary>
    /// No CharSet here: the strings arrive as raw pointers and are read with
    /// Marshal.PtrToStringUni.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DS_SELECTION
    {
        public IntPtr pwzName;
        public IntPtr pwzADsPath;
        public IntPtr pwzClass;
        public IntPtr pwzUPN;
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }

    /// <summary>
    /// Returns 0 on failure; the dialog casts the id to short for FORMATETC.cfFormat.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern uint RegisterClipboardFormat(string lpszFormat);

    /// <summary>
    /// Maps the HGLOBAL from the storage medium to a readable pointer; each lock needs a matching
    /// GlobalUnlock.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr GlobalLock(IntPtr hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GlobalUnlock(IntPtr hMem);

    /// <summary>
    /// Frees the storage the medium holds, here the HGLOBAL carrying the selection list.
    /// </summary>
    [DllImport("ole32.dll")]
    public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);
}
