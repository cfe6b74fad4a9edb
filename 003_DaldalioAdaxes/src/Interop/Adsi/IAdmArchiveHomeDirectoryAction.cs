using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that archives a home directory.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmArchiveHomeDirectoryAction : IAdmAction
	{
		string ArchiveFilePath { get; set; }

		int CompressionLevel { get; set; }
	}
}
