/*
 * Dual COM collection of IAdmBusinessUnitMembershipRule objects that can be enumerated and
 * indexed. New rules come from Create, which takes a rule kind, and are added to the collection
 * with Add.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
	using System; 
	using System.Collections;
	using System.Runtime.InteropServices;
	#region Распечатанные интерфейсы


	[Guid("EB5E8D2A-6442-46c7-AF65-481C1B853667")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmBusinessUnitMembershipRules : IEnumerable
	{
		int Count
		{
			get;
		}

		bool Sorted
		{
			get;
		}

		void Add(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmBusinessUnitMembershipRule rule);

		void Clear();

		IAdmBusinessUnitMembershipRule Create(
            ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM typeArg);

		IAdmBusinessUnitMembershipRule GetObject(int index);

		void Remove(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmBusinessUnitMembershipRule rule);

		/// <summary>
		/// SetItemsChanged and Sort take no arguments. The Sorted property reports the ordering
		/// state, and nothing else in the collection sets that state directly.
		/// </summary>
		void SetItemsChanged();

		void Sort();
	}

	#endregion

}
