using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents property pattern information.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "093B5868-2447-4E83-8B92-01FF4E2EC37E" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternInfo
	{
		/// <summary>
		/// Gets property pattern full name.
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// Gets property pattern description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets value indication whether this property pattern is enabled or not.
		/// </summary>
		bool Disabled { get; }

		/// <summary>
		/// Gets object type to which this pattern is applied.
		/// </summary>
		string ObjectType { get; }

		/// <summary>
		/// Gets additional object type to which this pattern is applied.
		/// </summary>
		string AdditionalObjectType { get; }

		/// <summary>
		/// Gets list of property pattern items which are presented in pattern.
		/// </summary>
		IAdmPropertyPatternItemInfo[ ] Items { get; }
	}
}
