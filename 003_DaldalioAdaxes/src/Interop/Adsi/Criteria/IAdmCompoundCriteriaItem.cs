/*
 * Dual COM interface for a criteria item that groups child IAdmCriteriaItem objects under one
 * LogicalOperator. Because it is itself an IAdmCriteriaItem, compound items can nest inside each
 * other. Children are appended with AddItem and are read or removed by index, with ItemCount as
 * the upper bound.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Directory.Criteria;

    #region Распечатанные объявления интерфейсов


    [Guid("2A111157-9AFC-4D6F-9E9C-3DBC8D152926")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
	public interface IAdmCompoundCriteriaItem : IAdmCriteriaItem
	{
		LogicalOperator LogicalOperator
		{
			get;
			set;
		}

		Int32 ItemCount
		{
			get;
		}

		void AddItem(
			[In, MarshalAs(UnmanagedType.Interface)] 
            IAdmCriteriaItem itemArg);

		IAdmCriteriaItem GetItem(Int32 indexArg);

		void RemoveItem(Int32 indexArg);

		void RemoveAllItems();
	}


	#endregion
}
