using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Read-only information about a regular expression constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmRegexpConstraintInfo : IAdmPropertyPatternConstraintInfo
	{
		string CustomErrorMessage { get; }

		string RegularExpression { get; }
	}
}
