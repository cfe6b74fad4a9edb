using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Read-only information about a value range constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmValueRangeConstraintInfo : IAdmPropertyPatternConstraintInfo
	{
		object Values
		{
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
		}

		bool AreValuesDenied { get; }
	}
}
