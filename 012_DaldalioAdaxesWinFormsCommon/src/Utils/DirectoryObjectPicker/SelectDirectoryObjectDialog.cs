/*
 * Shows the Windows object picker as a CommonDialog and returns the objects the user chose. The
 * caller sets the allowed and default object types and locations and MultiSelect, then calls
 * ShowDialog, which runs RunDialog. RunDialog turns those properties into scope entries, copies
 * them into unmanaged memory, initializes and shows the picker, and reads the result into
 * DirectoryObject values. All unmanaged memory and the COM object are released in finally blocks,
 * whether the dialog ends with OK, cancel or an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using static Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker.ObjectPickerNativeMethods;
using IDataObject = Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker.ObjectPickerNativeMethods.IDataObject;

namespace Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;

/// <summary>
/// The Windows dialog for choosing users, groups, computers and other directory objects
/// (the DsObjectPicker COM object).
/// </summary>
public class SelectDirectoryObjectDialog : CommonDialog
{
    public SelectDirectoryObjectDialog()
    {
        // Reset gives every property its default, so a new dialog and a reset one start the same.
        Reset();
    }

    /// <summary>
    /// The kinds of objects the user may choose.
    /// </summary>
    public ObjectTypes AllowedObjectTypes { get; set; }

    /// <summary>
    /// The kinds of objects selected in the dialog's filter when it opens.
    /// </summary>
    public ObjectTypes DefaultObjectTypes { get; set; }

    /// <summary>
    /// The places the user may search.
    /// </summary>
    public Locations AllowedLocations { get; set; }

    /// <summary>
    /// The place the dialog starts in.
    /// </summary>
    public Locations DefaultLocations { get; set; }

    /// <summary>
    /// Whether more than one object may be chosen.
    /// </summary>
    public bool MultiSelect { get; set; }

    /// <summary>
    /// The objects chosen; empty until the dialog ends with OK.
    /// </summary>
    public DirectoryObject[] SelectedObjects { get; private set; }

    /// <summary>
    /// With DefaultLocations None no scope gets the starting flag, and SelectedObjects is set to an
    /// empty array rather than null.
    /// </summary>
    public override void Reset()
    {
        AllowedObjectTypes = ObjectTypes.All;
        DefaultObjectTypes = ObjectTypes.All;
        AllowedLocations = Locations.All;
        DefaultLocations = Locations.None;
        MultiSelect = false;
        SelectedObjects = new DirectoryObject[0];
    }

    /// <summary>
    /// Called by CommonDialog.ShowDialog with the owner's handle; true becomes DialogResult.OK and
    /// false becomes DialogResult.Cancel.
    /// </summary>
    protected override bool RunDialog(IntPtr hwndOwner)
    {
        var picker = (IDsObjectPicker)new DSObjectPicker();
        IntPtr scopes = IntPtr.Zero;
        // Built before the try so that the finally block knows how many entries to destroy.
        var scopeInfos = CreateScopeInfos();
        int scopeSize = Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
        try
        {
            // One contiguous block; entry i sits at scopes + i * scopeSize, e.g. with a scopeSize
            // of 48 the third entry starts 96 bytes in.
            scopes = Marshal.AllocHGlobal(scopeSize * scopeInfos.Count);
            for (int i = 0; i < scopeInfos.Count; i++)
            {
                // fDeleteOld is false because the block is freshly allocated and holds no strings
                // to free yet.
                Marshal.StructureToPtr(scopeInfos[i], new IntPtr(scopes.ToInt64() + i * scopeSize), false);
            }

            // cAttributesToFetch and apwzAttributeNames stay zero, so no extra attributes are
            // requested.
            var initInfo = new DSOP_INIT_INFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(DSOP_INIT_INFO)),
                pwzTargetComputer = null,
                cDsScopeInfos = (uint)scopeInfos.Count,
                aDsScopeInfos = scopes,
                flOptions = MultiSelect ? DSOP_FLAG_MULTISELECT : 0,
            };

            // An Initialize failure becomes an exception; SelectedObjects keeps its old value.
            int hr = picker.Initialize(ref initInfo);
            if (hr != S_OK)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            IDataObject dataObject;
            hr = picker.InvokeDialog(hwndOwner, out dataObject);
            // Cancel is checked before the general failure test, so S_FALSE ends the dialog
            // quietly instead of being treated as an error.
            if (hr == S_FALSE || dataObject == null)
            {
                // The user cancelled.
                return false;
            }
            if (hr != S_OK)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            // SelectedObjects is replaced only here, so a cancelled dialog leaves the previous
            // selection in place.
            SelectedObjects = ReadSelection(dataObject);
            return true;
        }
        finally
        {
            // scopes is still zero when AllocHGlobal threw; in that case there is nothing to
            // destroy or free.
            if (scopes != IntPtr.Zero)
            {
                for (int i = 0; i < scopeInfos.Count; i++)
                {
                    // Frees the string copies StructureToPtr made for each entry; this must happen
                    // before FreeHGlobal releases the block that holds their pointers.
                    Marshal.DestroyStructure(new IntPtr(scopes.ToInt64() + i * scopeSize), typeof(DSOP_SCOPE_INIT_INFO));
                }
                Marshal.FreeHGlobal(scopes);
            }
            // Releases the picker as soon as the dialog ends instead of leaving it to the
            // finalizer.
            Marshal.ReleaseComObject(picker);
        }
    }

    /// <summary>
    /// Emits one entry per allowed location, in a fixed order, all with the same filters. Example:
    /// AllowedLocations = JoinedDomain | Workgroup and DefaultLocations = Workgroup give two
    /// entries, and only the second has the starting-scope flag.
    /// </summary>
    private List<DSOP_SCOPE_INIT_INFO> CreateScopeInfos()
    {
        uint uplevelFilter = GetUplevelFilter(AllowedObjectTypes);
        uint downlevelFilter = GetDownlevelFilter(AllowedObjectTypes);
        var scopes = new List<DSOP_SCOPE_INIT_INFO>();

        // Local function that captures the two filters and the list it appends to.
        void Add(Locations location, uint scopeType)
        {
            if ((AllowedLocations & location) == 0)
            {
                return;
            }

            // flBothModes applies the uplevel filter to both mixed-mode and native-mode domains;
            // the mode-specific fields stay zero.
            scopes.Add(new DSOP_SCOPE_INIT_INFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO)),
                flType = scopeType,
                flScope = (DefaultLocations & location) != 0 ? DSOP_SCOPE_FLAG_STARTING_SCOPE : 0,
                flBothModes = uplevelFilter,
                flDownlevel = downlevelFilter,
            });
        }

        Add(Locations.LocalComputer, DSOP_SCOPE_TYPE_TARGET_COMPUTER);
        Add(Locations.JoinedDomain, DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN | DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN);
        Add(Locations.EnterpriseDomain, DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN);
        Add(Locations.GlobalCatalog, DSOP_SCOPE_TYPE_GLOBAL_CATALOG);
        Add(Locations.ExternalDomain, DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN | DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN);
        Add(Locations.Workgroup, DSOP_SCOPE_TYPE_WORKGROUP);
        Add(Locations.UserEntered, DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE | DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE);
        return scopes;
    }

    /// <summary>
    /// Groups adds all three group kinds. Example: Users | Groups gives 0x2 | 0x20 | 0x80 | 0x200 =
    /// 0x2A2.
    /// </summary>
    private static uint GetUplevelFilter(ObjectTypes types)
    {
        uint filter = 0;
        if ((types & ObjectTypes.Users) != 0) filter |= DSOP_FILTER_USERS;
        if ((types & ObjectTypes.Groups) != 0) filter |= DSOP_FILTER_UNIVERSAL_GROUPS_SE | DSOP_FILTER_GLOBAL_GROUPS_SE | DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE;
        if ((types & ObjectTypes.Computers) != 0) filter |= DSOP_FILTER_COMPUTERS;
        if ((types & ObjectTypes.Contacts) != 0) filter |= DSOP_FILTER_CONTACTS;
        if ((types & ObjectTypes.BuiltInGroups) != 0) filter |= DSOP_FILTER_BUILTIN_GROUPS;
        if ((types & ObjectTypes.WellKnownPrincipals) != 0) filter |= DSOP_FILTER_WELL_KNOWN_PRINCIPALS;
        return filter;
    }

    /// <summary>
    /// Has no contact bit, and Groups or BuiltInGroups both add local and global groups. Example:
    /// Users | Computers gives 0x80000009.
    /// </summary>
    private static uint GetDownlevelFilter(ObjectTypes types)
    {
        uint filter = 0;
        if ((types & ObjectTypes.Users) != 0) filter |= DSOP_DOWNLEVEL_FILTER_USERS;
        if ((types & (ObjectTypes.Groups | ObjectTypes.BuiltInGroups)) != 0) filter |= DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS | DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS;
        if ((types & ObjectTypes.Computers) != 0) filter |= DSOP_DOWNLEVEL_FILTER_COMPUTERS;
        if ((types & ObjectTypes.WellKnownPrincipals) != 0) filter |= DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS;
        return filter;
    }

    /// <summary>
    /// Reads the DS_SELECTION_LIST from the data object into managed DirectoryObject values.
    /// </summary>
    private static DirectoryObject[] ReadSelection(IDataObject dataObject)
    {
        // lindex -1 requests all the data, held in an HGLOBAL.
        var format = new FORMATETC
        {
            cfFormat = (short)RegisterClipboardFormat(CFSTR_DSOP_DS_SELECTION_LIST),
            ptd = IntPtr.Zero,
            dwAspect = DVASPECT.DVASPECT_CONTENT,
            lindex = -1,
            tymed = TYMED.TYMED_HGLOBAL,
        };
        var medium = new STGMEDIUM();

        // On failure this throws before the try, so ReleaseStgMedium is never called on an
        // unfilled medium.
        int hr = dataObject.GetData(ref format, ref medium);
        if (hr != S_OK)
        {
            Marshal.ThrowExceptionForHR(hr);
        }

        try
        {
            IntPtr list = GlobalLock(medium.hGlobal);
            try
            {
                // DS_SELECTION_LIST: cItems, cFetchedAttributes, then the DS_SELECTION array.
                int count = Marshal.ReadInt32(list);
                // Skips cItems and cFetchedAttributes, 8 bytes in total, to reach the first
                // DS_SELECTION.
                IntPtr item = new IntPtr(list.ToInt64() + 2 * sizeof(uint));
                int itemSize = Marshal.SizeOf(typeof(DS_SELECTION));
                // A count of 0 yields an empty array.
                var result = new DirectoryObject[count];
                for (int i = 0; i < count; i++)
                {
                    // Item i starts at list + 8 + i * itemSize; on 64-bit, five pointers plus a
                    // uint pad to 48 bytes.
                    var selection = (DS_SELECTION)Marshal.PtrToStructure(new IntPtr(item.ToInt64() + i * itemSize), typeof(DS_SELECTION));
                    // PtrToStringUni returns null for a null pointer, so an object without a UPN
                    // gets a null Upn and Username falls back to Name.
                    result[i] = new DirectoryObject(
                        Marshal.PtrToStringUni(selection.pwzName),
                        Marshal.PtrToStringUni(selection.pwzADsPath),
                        Marshal.PtrToStringUni(selection.pwzClass),
                        Marshal.PtrToStringUni(selection.pwzUPN));
                }
                // The strings are already copied into managed memory, so unlocking and releasing
                // the medium afterwards is fine.
                return result;
            }
            finally
            {
                // Unlocks before the medium is released in the outer finally.
                GlobalUnlock(medium.hGlobal);
            }
        }
        finally
        {
            ReleaseStgMedium(ref medium);
        }
    }
}
