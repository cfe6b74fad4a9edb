using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Read-only information about a value length constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmValueLengthConstraintInfo : IAdmPropertyPatternConstraintInfo
	{
		int MaxLength { get; }

		int MinLength { get; }
	}
}
