/*
 * Gives COM clients, through a dual interface, read-only access to a string value constraint's six
 * text conditions; none has a setter, so this view cannot change them.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Read-only information about a string value constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmStringValueConstraintInfo : IAdmPropertyPatternConstraintInfo
	{
		string StartWith { get; }

		string NotStartWith { get; }

		string EndWith { get; }

		string NotEndWith { get; }

		string Contain { get; }

		string NotContain { get; }
	}
}
