namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Interop
{
    /// <summary>
    /// Values follow the Windows shell SHFileOperation return codes, so they are sparse and must
    /// not be renumbered; the int base type matches the int the native call returns.
    /// </summary>
    enum SHFileOperationError : int
    {
        /// <summary>
        /// Unknown - Using something new in your development?
        /// </summary>
        DE_INVFUNCTION = 0x000001,
        /// <summary>
        /// File not found - Wrong filename
        /// </summary>
        DE_FILENOTFOUND = 0x000002,
        /// <summary>
        /// Path not found - Wrong filename
        /// </summary>
        DE_PATHNOTFOUND = 0x000003,
        /// <summary>
        /// Out of handles application - Too many files opened
        /// </summary>
        DE_NOHANDLES = 0x000004,
        /// <summary>
        /// Access denied - Hard disk is write-protected ??
        /// </summary>
        DE_ACCESSDENIED = 0x000005,
        /// <summary>
        /// ???? - Wrong filename
        /// </summary>
        DE_INVHANDLE = 0x000006,
        /// <summary>
        /// Out of memory - Out of memory
        /// </summary>
        DE_INSMEM = 0x000008,
        /// <summary>
        /// Access code invalid - Using something new in your development?
        /// </summary>
        DE_INVFILEACCESS = 0x00000C,
        /// <summary>
        /// Attempt to delete current directory - Wrong filename
        /// </summary>
        DE_DELCURDIR = 0x000010,
        /// <summary>
        /// Network - Wrong or missing network drive
        /// </summary>
        DE_NOTSAMEDEVICE = 0x000011,
        /// <summary>
        /// No more files - Using something new in your development?
        /// </summary>
        DE_NODIRENTRY = 0x000012,
        /// <summary>
        /// Hard disk is write-protected? Or using something new in your development?
        /// </summary>
        DE_WRITEPROTECTED = 0x000013,
        /// <summary>
        /// Drive not ready - Drive is empty?
        /// </summary>
        DE_DRIVENOTREADY = 0x000015,
        /// <summary>
        /// CRC error - Using something new in your development?
        /// </summary>
        DE_CRCDATAERROR = 0x000017,
        /// <summary>
        /// Seek error - Floppy disk is not formatted?
        /// </summary>
        DE_SEEKERROR = 0x000019,
        /// <summary>
        /// Sector not found - Floppy disk is not formatted?
        /// </summary>
        DE_SECTORNOTFOUND = 0x00001B,
        /// <summary>
        /// Write fault - Floppy disk is not formatted?
        /// </summary>
        DE_WRITEFAULT = 0x00001D,
        /// <summary>
        /// Read fault - Floppy disk is not formatted?
        /// </summary>
        DE_READFAULT = 0x00001E,
        /// <summary>
        /// General failure - Hard disk is write-protected? Or using something new in your development?
        /// </summary>
        DE_GENERALFAILURE = 0x00001F,
        /// <summary>
        /// Sharing violation - Opened file is still open. Close all files
        /// </summary>
        DE_SHARINGVIOLATION = 0x000020,
        /// <summary>
        /// No network - Not connected to network?
        /// </summary>
        DE_NOLOCNETPATH = 0x000035,
        /// <summary>
        /// Access denied - Network is write-protected
        /// </summary>
        DE_ACCESSDENIEDNET = 0x000041,
        /// <summary>
        /// Network name not found - Wrong network drive or not logged on to network?
        /// </summary>
        DE_NETNAMENOTFOUND = 0x000043,
        /// <summary>
        /// Too many redirections - Network not responding?
        /// </summary>
        DE_TOOMANYREDIRS = 0x000054,
        /// <summary>
        /// Wrong password - Wrong password?
        /// </summary>
        DE_INVALPASSWD = 0x000056,
        /// <summary>
        /// Disk full - Insufficient disk space
        /// </summary>
        DE_NODISKSPACE = 0x000070,
        /// <summary>
        /// SAME FILE - Using something new in your development?
        /// </summary>
        DE_SAMEFILE = 0x000071,
        /// <summary>
        /// Many source 1 dest - Using something new in your development?
        /// </summary>
        DE_MANYSRC1DEST = 0x000072,
        /// <summary>
        /// Different dir - Wrong filename
        /// </summary>
        DE_DIFFDIR = 0x000073,
        /// <summary>
        /// Root dir - Wrong filename
        /// </summary>
        DE_ROOTDIR = 0x000074,
        /// <summary>
        /// OPER CANCELLED - Operaration stopped. You clicked [Cancel] button on [Read-only], [Destination existing file], ... dialog
        /// </summary>
        DE_OPCANCELLED = 0x000075,
        /// <summary>
        /// Dest subtree - Using something new in your development?
        /// </summary>
        DE_DESTSUBTREE = 0x000076,
        /// <summary>
        /// Access denied - Opened file is still open. Close all files
        /// </summary>
        DE_ACCESSDENIEDSRC = 0x000078,
        /// <summary>
        /// PATH TOO DEEP - Using something new in your development?
        /// </summary>
        DE_PATHTOODEEP = 0x000079,
        /// <summary>
        /// Many dest - Using something new in your development?
        /// </summary>
        DE_MANYDEST = 0x00007A,
        /// <summary>
        /// INVALID FILES - Using something new in your development?
        /// </summary>
        DE_INVALIDFILES = 0x00007C,
        /// <summary>
        /// Destiantion same tree - Using something new in your development?
        /// </summary>
        DE_DESTSAMETREE = 0x00007D,
        /// <summary>
        /// Destination is flder - Wrong filename
        /// </summary>
        DE_FLDDESTISFILE = 0x00007E,
        /// <summary>
        /// Destination is file - Wrong filename
        /// </summary>
        DE_FILEDESTISFLD = 0x000080,
        /// <summary>
        /// FILENAME EXCED RANGE - Filename too long
        /// </summary>
        DE_FILENAMETOOLONG = 0x000081,
        /// <summary>
        /// Dest is CDROM - Using something new in your development?
        /// </summary>
        DE_DEST_IS_CDROM = 0x000082,
        /// <summary>
        /// Dest is DVD - Using something new in your development?
        /// </summary>
        DE_DEST_IS_DVD = 0x000083,
        /// <summary>
        /// Dest is CD-R - Using something new in your development?
        /// </summary>
        DE_DEST_IS_CDRECORD = 0x000084,
        /// <summary>
        /// File too large - File size is too large for destination media or filesystem
        /// </summary>
        DE_FILE_TOO_LARGE = 0x000085,
        /// <summary>
        /// Src is CDROM - Using something new in your development?
        /// </summary>
        DE_SRC_IS_CDROM = 0x000086,
        /// <summary>
        /// Src is DVD - Using something new in your development?
        /// </summary>
        DE_SRC_IS_DVD = 0x000087,
        /// <summary>
        /// Src is CD-R - Using something new in your development?
        /// </summary>
        DE_SRC_IS_CDRECORD = 0x000088,
        /// <summary>
        /// Path too long - File path exceeds 8192 chars
        /// </summary>
        DE_ERROR_MAX = 0x0000B7,

        /// <summary>
        /// ??? - Using something new in your development?
        /// </summary>
        ERRORONDEST = 0x010000,
        /// <summary>
        /// ??? - Using something new in your development?
        /// </summary>
        OPER_MASK = 0x000F00,
    }
}
