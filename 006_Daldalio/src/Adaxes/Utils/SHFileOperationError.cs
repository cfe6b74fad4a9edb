/*
 * Names the numeric error codes that the Win32 shell's SHFileOperation call returns, so a returned
 * integer can be cast to a readable member.
 */
namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Defines Win32 file operation errors returned by SHFileOperation
	/// </summary>
	enum SHFileOperationError :int
	{
		/// <summary>
		/// Codes are not contiguous (for example 7 and 9 to 11 have no member), so casting an
		/// unlisted integer gives a value with no name.
		/// </summary>
		DE_INVFUNCTION          = 1,
		DE_FILENOTFOUND         = 2,
		DE_PATHNOTFOUND         = 3,
		DE_NOHANDLES            = 4,
		DE_ACCESSDENIED         = 5,
		DE_INVHANDLE            = 6,
		DE_INSMEM               = 8,
		DE_INVFILEACCESS        = 12,	//accessibility error
		DE_DELCURDIR            = 16,
		DE_NOTSAMEDEVICE        = 17,
		DE_NODIRENTRY           = 18,
		DE_WRITEPROTECTED       = 19,
		DE_DRIVENOTREADY        = 21,
		DE_CRCDATAERROR         = 23,
		DE_SEEKERROR            = 25,
		DE_SECTORNOTFOUND       = 27,
		DE_WRITEFAULT           = 29,
		DE_READFAULT            = 30,
		DE_GENERALFAILURE       = 31,
		DE_SHARINGVIOLATION     = 32,
		DE_NOLOCNETPATH         = 53,
		DE_ACCESSDENIEDNET      = 65,
		DE_NETNAMENOTFOUND      = 67,
		DE_TOOMANYREDIRS        = 84,
		DE_INVALPASSWD          = 86,
		DE_NODISKSPACE          = 112,
		DE_SAMEFILE             = 113,
		DE_MANYSRC1DEST         = 114,
		DE_DIFFDIR              = 115,
		DE_ROOTDIR              = 116,
		DE_OPCANCELLED          = 117,	//user cancelled
		DE_DESTSUBTREE          = 118,
		DE_ACCESSDENIEDSRC      = 120,
		DE_PATHTOODEEP          = 121,
		DE_MANYDEST             = 122,
		DE_INVALIDFILES         = 124,
		DE_DESTSAMETREE         = 125,
		DE_FLDDESTISFILE        = 126,
		DE_FILEDESTISFLD        = 128,
		DE_FILENAMETOOLONG      = 129,
		DE_DEST_IS_CDROM        = 130,
		DE_DEST_IS_DVD          = 131,
		DE_DEST_IS_CDRECORD     = 132,
		DE_FILE_TOO_LARGE       = 133,
		DE_SRC_IS_CDROM         = 134,
		DE_SRC_IS_DVD           = 135,
		DE_SRC_IS_CDRECORD      = 136,
		DE_ERROR_MAX            = 183,

		/// <summary>
		/// 0x10000 is above every other member, so it can be OR-ed onto a code without overlap,
		/// e.g. 0x10000 | 5 gives 65541.
		/// </summary>
		ERRORONDEST             = 0x10000,

		/// <summary>
		/// Masking with 0x0F00 keeps bits 8 to 11, which no listed code uses because the largest,
		/// 183, is below 0x100.
		/// </summary>
		OPER_MASK               = 0x0F00
	}
}
